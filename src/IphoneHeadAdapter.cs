using System.Runtime.InteropServices;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class IphoneHeadAdapter : MonoBehaviour {

#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport ("__Internal")]
	public static extern float getIphoneHeadLen();
#endif

	// Use this for initialization
	void Awake () {
	if (Application.platform != RuntimePlatform.IPhonePlayer) {
	return;
	}
	RectTransform rt = this.transform as RectTransform;
	if (!rt) {
	return;
	}
	#if UNITY_IPHONE && !UNITY_EDITOR
	rt.anchoredPosition += Vector2.down * getIphoneHeadLen();
	#endif
	}
}
