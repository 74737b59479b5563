/*
 * Test screen whose buttons open popups with fixed inputs, so each popup can be checked without
 * reaching it in play. Back leaves through ViewManager's previous view.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestWindowView : Singleton<TestWindowView>, IView
{
    public Button offerBtn, obossBtn, packUnavailBtn, packAvailBtn, gameCompleteBtn;

    void Awake()
    {

    }

	void Start () {
	}

    public void OpenOfferPopup()
    {
		// Opens the offer popup for the first v140 offer pack.
		Singleton<OfferPopup>.inst.TryPopup(InAppController.InAppItem.OfferPack1v140);
    }

    public void OpenBossPopup()
    {
        // Looks up the level named "N31" and passes the result straight to the boss popup.
        Singleton<BossStartPopup>.inst.Popup(Singleton<LevelSerialization>.inst.FindLevelListItemInfoByName("N31"));
    }

    public void OpenFinishGamePopup()
    {
        Singleton<FinishGamePopup>.inst.ShowPopupTest();
    }

    public void OpenPackAvailablePopup()
    {
        // Both pack popups use AdvancedPack, and the other handler shows its locked variant.
        Singleton<PackAvaliblePopUp>.inst.Show(Singleton<LevelSerialization>.inst.AdvancedPack);
    }

    public void OpenPackUnavailablePopup()
    {
        Singleton<PackAvaliblePopUp>.inst.ShowLocked(Singleton<LevelSerialization>.inst.AdvancedPack);
    }

	public void ShowBanner() {
	}

	public void HideBanner() {
	}

    public void ShowFS()
    {
    }

    public void ShowVideo()
    {
    }

    public void ToMainMenu()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool isActive()
    {
        return gameObject.activeSelf;
    }

    public void Back()
    {
        Singleton<ViewManager>.inst.Back();
    }
}
