/*
 * Shows the credits screen. On Awake it fills each label from localization keys, gives the heading
 * labels the application's current font, shows the configured contact address in capitals and
 * shows a treasure button only until it has been used. Button handlers send mail, unlock the
 * treasure or return to the settings menu through ViewManager, and Show, Hide and isActive let
 * ViewManager switch the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthorsView : Singleton<AuthorsView>, IView
{
	public Text creditsHeader;

	public Text programmingText;

	public Text programmingDmitry;

	public Text programmingValentin;

	public Text artText;

	public Text atrRoman;

	public Text musicText;

	public Text musicDanoizz;

	public Text musicSjuhen;

	public Text specialThanks;

	public Text specialThanksNastya;

	public Text specialThanksOlga;

	public Text contactUsText;

	public Text mail;

	public Button grannyButton;

	private void Awake()
	{
		// Only the heading labels take ActualFont; the name labels keep the font set on them in
		// the scene.
		creditsHeader.font = Singleton<ApplicationController>.inst.ActualFont;
		creditsHeader.text = Localization.GetText("credits_credits");
		programmingText.font = Singleton<ApplicationController>.inst.ActualFont;
		programmingText.text = Localization.GetText("credits_programming");
		programmingDmitry.text = Localization.GetText("credits_programming_dev1");
		programmingValentin.text = Localization.GetText("credits_programming_dev2");
		artText.font = Singleton<ApplicationController>.inst.ActualFont;
		artText.text = Localization.GetText("credits_art");
		atrRoman.text = Localization.GetText("credits_art_artist1");
		musicText.font = Singleton<ApplicationController>.inst.ActualFont;
		musicText.text = Localization.GetText("credits_music");
		musicDanoizz.text = Localization.GetText("credits_music_composer1");
		musicSjuhen.text = Localization.GetText("credits_music_composer2");
		specialThanks.font = Singleton<ApplicationController>.inst.ActualFont;
		specialThanks.text = Localization.GetText("credits_specialThanks");
		specialThanksNastya.text = Localization.GetText("credits_specialThanks_person1");
		specialThanksOlga.text = Localization.GetText("credits_specialThanks_person2");
		contactUsText.font = Singleton<ApplicationController>.inst.ActualFont;
		contactUsText.text = Localization.GetText("credits_contactUs");
		mail.text = BuildConfigurator.Instance.Common.ContactMail.ToUpper();
		// GetInt returns 0 for a missing key, so the button shows on a fresh install and
		// disappears once UnlockGranny has stored 1; ConnectUsView reads the same key.
		grannyButton.gameObject.SetActive(PlayerPrefs.GetInt("granny_unlocked") == 0);
	}

	public void MailTo()
	{
		string subject = Localization.GetText("mail_subject");
		// EscapeDataString percent-encodes the subject so spaces and reserved characters survive
		// in the query, e.g. a space becomes %20; the address itself is not escaped.
		Application.OpenURL("mailto:" + BuildConfigurator.Instance.Common.ContactMail + "?subject=" + System.Uri.EscapeDataString(subject));
	}

	public void UnlockGranny()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.TreasureOpen);
		// Hiding the button at once stops a second tap from reporting the same treasure event
		// again.
		grannyButton.gameObject.SetActive(false);
		PlayerPrefs.SetInt("granny_unlocked", 1);
		Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.Grandma);
	}

	public void ToSettings()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		Back();
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public bool isActive()
	{
		return base.gameObject.activeSelf;
	}

	public void Back()
	{
		Singleton<ViewManager>.inst.ShowView(Singleton<SettingsMenuView>.inst);
	}
}
