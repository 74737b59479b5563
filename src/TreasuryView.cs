/*
 * Shows the treasure collection. Each tint image covers a locked treasure, and clicking a treasure
 * opens its info popup or a localized hint on how to get it. The circle screen opens as a popup
 * over this view. Show first unlocks or reports treasures whose conditions are met, then redraws
 * the tints before activating, and BuildTypeSettings.TreasuriesUnlocked treats every treasure as
 * unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasuryView : Singleton<TreasuryView>, IView
{
    public GameObject imagesContainer;
    public Image[] treasureImageTints;
    public Text treasuryHeader;
    public GameObject circleContainer;

    void Awake()
    {
        treasuryHeader.font = Singleton<ApplicationController>.inst.ActualFont;
        treasuryHeader.text = Singleton<Localization>.inst["treasury_treasury"];
    }

    void Start()
    {
        // Width over height: 768 by 1024 gives 0.75 and scales the images by 0.75, while 1080 by
        // 1920 gives 0.5625 and keeps scale 1.
        float currAspect = (float)Screen.width/Screen.height;
        //ipad 4:3
        if (currAspect > 0.7f)
        {
            imagesContainer.transform.localScale = new Vector3(currAspect, currAspect, 1);
        }

        RefillImages();
    }

    public void RefillImages()
    {
        for (int i = 0; i < treasureImageTints.Length; i++)
        {
            // Tint i belongs to treasure "tr" + (i + 1), so index 0 covers "tr1". A tint shows
            // only while its treasure is locked and the build does not unlock all, and every such
            // treasure must exist.
            treasureImageTints[i].gameObject.SetActive(!Singleton<BuildTypeSettings>.inst.TreasuriesUnlocked && !Singleton<TreasuryController>.inst.FindTreasureById("tr" + (i + 1)).Unlocked);
        }
    }

    public void ClickTreasure(string treasureId)
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);

        Treasure treas = Singleton<TreasuryController>.inst.FindTreasureById(treasureId);

        if (treas.Unlocked || Singleton<BuildTypeSettings>.inst.TreasuriesUnlocked)
        {
            Singleton<TreasureInfoPopup>.inst.Popup(Singleton<TreasuryController>.inst.FindTreasureById(treasureId));
        }
        else
        {
            string text = Singleton<Localization>.inst["treasure_howGet"];

            // Treasures without a level title use their own howGet text. For "tr15" to "tr17", a
            // second Replace fills a %s inside that text with the matching video treasure count.
            if (string.IsNullOrEmpty(treas.levelTitle))
            {
                text = text.Replace("%s", Singleton<Localization>.inst["treasure_howGet_" + treas.treasuryId]);

                if (treasureId == "tr15")
                {
                    text = text.Replace("%s", Singleton<BuildTypeSettings>.inst.VideoTreasureCount1.ToString());
                }
                else if (treasureId == "tr16")
                {
                    text = text.Replace("%s", Singleton<BuildTypeSettings>.inst.VideoTreasureCount2.ToString());
                }
                else if (treasureId == "tr17")
                {
                    text = text.Replace("%s", Singleton<BuildTypeSettings>.inst.VideoTreasureCount3.ToString());
                }

            }
            else
            {
                // Level treasures fill the template with the level text, whose own %s becomes the
                // level number and pack name.
                text = text.Replace("%s", Singleton<Localization>.inst["treasure_howGet_level"].Replace("%s", GetLevelNameAndNumber(treas.levelTitle)));
            }

			Singleton<PopUp>.inst.PopupInfo(text);
        }
    }

    string GetLevelNameAndNumber(string levelTitle)
    {
        // The title must contain '-': "2-14" gives pack "2" and number "14", so the result is "14
        // (" plus the name of "pack2" plus ")".
        string packNumber = levelTitle.Substring(0, levelTitle.IndexOf("-"));
        string number = levelTitle.Substring(levelTitle.IndexOf("-") +1, levelTitle.Length - levelTitle.IndexOf("-") - 1);
        return number + " (" + Singleton<LevelSerialization>.inst.GetPackName("pack" + packNumber) + ")";
    }

    public void ToMain()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void OpenCircle()
    {
        if (Singleton<TreasureInfoPopup>.inst.isActive())
        {
            Singleton<TreasureInfoPopup>.inst.Back();
        }

        circleContainer.SetActive(true);
        Singleton<ViewManager>.inst.ShowPopup(Singleton<CircleView>.inst);
        // The treasury object is deactivated directly, not through ViewManager, so ViewManager's
        // current view stays this one while the circle is shown.
        Singleton<TreasuryView>.inst.gameObject.SetActive(false);
    }

    public void Show()
    {      
        // Unlimited hints unlock "tr16" directly, while the checks below only report events to
        // TreasuryController.
        if (Singleton<PlayerProgressManager>.inst.IsUnlimitedHints)
        {
            Treasure t = Singleton<TreasuryController>.inst.FindTreasureById("tr16");
            if (t != null && !t.Unlocked)
            {
                t.Unlock();
            }
        }

        // Each check compares the played-video count with its VideoTreasureCount setting and
        // reports its event only while the matching treasure is still locked.
        if (Singleton<PlayerProgressManager>.inst.PlayVideosCount >= Singleton<BuildTypeSettings>.inst.VideoTreasureCount1 
            && !Singleton<TreasuryController>.inst.FindTreasureById("tr15").Unlocked)
        {
            Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.RateGame);
        }

        if (Singleton<PlayerProgressManager>.inst.PlayVideosCount >= Singleton<BuildTypeSettings>.inst.VideoTreasureCount2 
            && !Singleton<TreasuryController>.inst.FindTreasureById("tr16").Unlocked)
        {
            Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.VideoViewsCompleted);
        }

        if (Singleton<PlayerProgressManager>.inst.PlayVideosCount >= Singleton<BuildTypeSettings>.inst.VideoTreasureCount3 
            && !Singleton<TreasuryController>.inst.FindTreasureById("tr17").Unlocked)
        {
            Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.CircleScores);
        }

        RefillImages();
        
        // A PlayerPrefs flag records that the treasury has been opened.
        PlayerPrefs.SetInt("treasury_opened", 1);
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
        // With the circle open, Back closes the circle instead of leaving the treasury.
        if (Singleton<CircleView>.inst.isActive())
        {
            Singleton<CircleView>.inst.Back();
            return;
        }
        Singleton<ViewManager>.inst.Back();
    }
}
