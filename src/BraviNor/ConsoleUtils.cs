/*
 * Records on the first run that the app has launched and reports that launch once to a remote
 * analytics endpoint. It also posts purchase receipts for registration or validation. Awake sets
 * IsFirstLaunch and writes the marker key, and Start reads the flag, so the report goes out only
 * in the session that created the key. Both purchase calls Base64-encode the UTF-8 receipt and
 * send it with the signature as form fields. GetHeaders supplies the headers for the WWW request
 * and SetHeaders supplies them for UnityWebRequest.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.Collections;

namespace BraviNor
{
	public class ConsoleUtils : Singleton<ConsoleUtils>
	{
		/// <summary>
		/// Only whether this key exists is checked; the stored value 1 is never read back.
		/// </summary>
		public const string FirstLaunchPrefsKey = "first_launch";
		public const string FirstLaunchDatePrefsKey = "first_launch_date";
		public int appId;

		const string FirstLaunchUrl = "https://games.example/services/analytics/reg_start.php?app={0}&platform={1}&locale={2}&ver={3}&build={4}&userid={5}";
		const string InAppPurchaseUrl = "https://games.example/services/analytics/reg_pay_v4.php?app={0}&platform={1}&locale={2}&ver={3}&build={4}&item={5}&sum={6}&userid={7}";
		const string PurchaseValidateUrl = "https://games.example/services/util/validate_pay_v4.php?app={0}&platform={1}";
	
		public bool IsFirstLaunch { get; private set; }
	
		void Awake()
		{
			if (PlayerPrefs.HasKey(FirstLaunchPrefsKey))
			{
				IsFirstLaunch = false;
			}
			else
			{
				// The flag stays true for the whole session even though the key is saved on the
				// next line, so later sessions see false.
				IsFirstLaunch = true;
				PlayerPrefs.SetInt (FirstLaunchPrefsKey, 1);
				PlayerPrefsUtils.SetDateTime (FirstLaunchDatePrefsKey, DateTime.Now);
			}
		}

		void Start()
		{
			if (IsFirstLaunch)
			{
				RegisterFirstLaunch ();
			}
		}
    
		public void RegisterFirstLaunch()
		{
			// The request is started and dropped, so its result is never checked. The locale and
			// version slots are filled with empty strings.
			new WWW(string.Format(FirstLaunchUrl, appId, BuildConfigurator.Instance.Common.PlatformId, "", "", BuildConfigurator.Instance.CurrentBuildType, PlayerProgressManager.inst.UserId), null, GetHeaders());
		}

		public void RegisterInApp(string item, int sum, string receipt, string signature)
		{
			string receiptBase64 = Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (receipt));
			Debug.Log ("BRAVINOR, Register payment");

			string url = string.Format(InAppPurchaseUrl, appId, BuildConfigurator.Instance.Common.PlatformId, "", "", BuildConfigurator.Instance.CurrentBuildType, item, sum, PlayerProgressManager.inst.UserId);
			Debug.Log ("BRAVINOR, URL = " + url);

			WWWForm form = new WWWForm ();
			form.AddField ("rec", receiptBase64);
			form.AddField ("sign", signature);

			// The request is sent without waiting, and its response and errors are ignored.
			var request = UnityWebRequest.Post (url, form);
			SetHeaders (request);
			request.SendWebRequest ();
		}

		/// <summary>
		/// Must run as a coroutine because it yields until the request ends. On a network error the
		/// callback is never invoked, so callers must not rely on it firing.
		/// </summary>
		public IEnumerator ValidatePurchase(string receipt, string signature, Action<bool> resultCallback)
		{
			string receiptBase64 = Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (receipt));
			Debug.Log ("BRAVINOR, Validate payment");

			string url = string.Format(PurchaseValidateUrl, appId, BuildConfigurator.Instance.Common.PlatformId);
			Debug.Log ("BRAVINOR, URL = " + url);

			WWWForm form = new WWWForm ();
			form.AddField ("rec", receiptBase64);
			form.AddField ("sign", signature);

			var www = UnityWebRequest.Post (url, form);
			SetHeaders (www);
			yield return www.SendWebRequest();

			if(string.IsNullOrEmpty(www.error))
			{
				Debug.Log ("BRAVINOR, Validate result = " + www.downloadHandler.text);
				if (null != resultCallback)
				{
					// Only an exact body of "1" counts as valid; a body such as "1\n" yields
					// false.
					resultCallback.Invoke (www.downloadHandler.text == "1");
				}
			}
			else
			{
				Debug.Log ("BRAVINOR, Validate error = " + www.error);
			}
		}
    
		/// <summary>
		/// These match the headers set by SetHeaders, so the WWW path and the UnityWebRequest path
		/// send the same values.
		/// </summary>
		Dictionary<string, string> GetHeaders()
		{
			return new Dictionary<string, string> {
				{ "Accept", "*/*" },
				{ "Accept-Encoding", "gzip, deflate" },
				{ "User-Agent", "runscope/0.1" },
			};
		}

		void SetHeaders(UnityWebRequest request)
		{
			request.SetRequestHeader ("Accept", "*/*");
			request.SetRequestHeader ("Accept-Encoding", "gzip, deflate");
			request.SetRequestHeader ("User-Agent", "runscope/0.1");
			// Turning off chunked transfer and the 100-continue handshake makes the form body go
			// out in a single request.
			request.chunkedTransfer = false;
			request.useHttpContinue = false;
		}
	}
}
