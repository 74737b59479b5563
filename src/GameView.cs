/*
 * Runs one play session of a level: it loads either a saved unfinished game or a fresh level file,
 * hands it to the board, and drives the header, hint button, pause, finish and back navigation
 * around it. StartGame is the entry point; it records currentLevel, and InternalStartGame then
 * shows this view, builds the board and resets the per-session flags GameInProgress and
 * userMakedFirstTurn, which GamePause and Hide later read or clear. Hints work as a toggle:
 * OnHintPress flips hintMode and swaps the button sprites, DisableHint reuses it to switch the
 * mode off, and HintsCountTextUpdate refreshes the counter. Several progress and popup flags
 * persist through PlayerPrefs keys built from the level file name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameView : Singleton<GameView>, IView
{
    public GameBoard board;
    public GamePausePanel pausePanel;
    public FinishPanel finishPanel;
    public LevelListItemInfo currentLevel;
    public LevelInfo currentLevelInfo;
    public Text headerText;
    public Text hintText;
    public Text hintsCountText;
    public Sprite hintSprite;
    public Sprite hintSpritePressed;
    public Sprite buySprite;
    public Sprite buySpritePressed;
    public EducationPanel educationPanel;

    public RectTransform background;
    public GameObject backgroundTop;
    public Image backgroundTopBoss;

    public Button hintBtn;
    public Button storeBtn;

    /// <summary>
    /// Set true when a level starts; FinishGame and Hide clear it.
    /// </summary>
    public Boolean GameInProgress = false;
    /// <summary>
    /// GamePause saves the unfinished game only while this is true; every start and reset clears
    /// it.
    /// </summary>
    public Boolean userMakedFirstTurn = false;
    private String ads_level_title;

    /// <summary>
    /// True while the hint toggle is on. OnHintPress flips it, while HintBtnStateCheck and Hide
    /// force it off directly.
    /// </summary>
    public bool hintMode = false;

    /// <summary>
    /// Prepares the finish panel once and gives the hint label the application font and its
    /// localized text.
    /// </summary>
    public void Awake()
    {
        finishPanel.Initialize();
        hintText.font = Singleton<ApplicationController>.inst.ActualFont;
        hintText.text = Localization.GetText("game_hintMode");
    }

    /// <summary>
    /// Tries the saved unfinished game for this file name first and falls back to the level file.
    /// Only on that fresh path does a boss level get its boss hint allowance written to
    /// PlayerPrefs, so resuming a boss level keeps the hints already spent.
    /// </summary>
    public void StartGame(LevelListItemInfo level)
    {
        currentLevel = level;
        LevelInfo levelInfo = null;

        levelInfo = Singleton<PlayerProgressManager>.inst.LoadUncompletedGame(level.fileName);
        if (levelInfo == null)
        {
            levelInfo = Singleton<LevelSerialization>.inst.LoadFromFile(level.fileName);

            if (currentLevel.boss)
            {
                PlayerPrefs.SetInt("boss_hints_left_" + currentLevel.fileName, BuildConfigurator.Instance.Hints.BossHints);
            }
        }

        InternalStartGame(levelInfo);
        SetupHeader();
        educationPanel.CheckAndShow(level.title);
        Jallaren.Instance.LoadVideos();
    }

    /// <summary>
    /// Sets boss mode, closes the pause and finish panels, shows this view and builds the board
    /// from the given LevelInfo. currentLevel is looked up by file name only when it is still null.
    /// </summary>
    private void InternalStartGame(LevelInfo level)
    {
        Singleton<PlayerProgressManager>.inst.IsBossMode = currentLevel.boss;

        Singleton<ViewManager>.inst.HidePopup(pausePanel);
        currentLevelInfo = level;

        // This runs before the null lookup below, so a null currentLevel here leaves the counter
        // untouched through HintsCountTextUpdate's early return.
        HintsCountTextUpdate();

        Singleton<ViewManager>.inst.ShowView(this);
        board.InitBoard(level);
        finishPanel.Close();
        if (currentLevel == null)
        {
            currentLevel = Singleton<LevelSerialization>.inst.FindLevelListItemInfoByName(level.fileName);
        }
        GameInProgress = true;
        userMakedFirstTurn = false;

        finishPanel.PrepareCongratText(currentLevel);

        // The boss intro popup appears only for a boss level that has no saved level_progress_ key
        // and is not yet recorded as completed.
        if (currentLevel.boss && !PlayerPrefs.HasKey("level_progress_" + currentLevel.fileName) && !Singleton<PlayerProgressManager>.inst.IsLevelCompleted(currentLevel.title))
        {
            Singleton<BossStartPopup>.inst.Popup(currentLevel);
        }
    }

    /// <summary>
    /// Deletes the saved unfinished game first, so StartGame finds none and loads the level file
    /// afresh. For a boss level this also refills the boss hint allowance.
    /// </summary>
    public void ResetLevel()
    {
        Singleton<PlayerProgressManager>.inst.RemoveUncompletedGame(currentLevel.fileName);
        userMakedFirstTurn = false;
        StartGame(currentLevel);
    }

    /// <summary>
    /// Two cases return to the pack menu and try the master pack popup instead of loading another
    /// level: the last advanced-pack level while the master pack is locked, and any
    /// master-demo-pack level. Because &amp;&amp; binds tighter than ||, the demo-pack test stands
    /// on its own. When FindNextLevelTo returns null, the player is sent to the level list.
    /// </summary>
    public void StartNextGame()
    {
        if (currentLevel.pack == Singleton<LevelSerialization>.inst.AdvancedPack
            && Singleton<LevelSerialization>.inst.AdvancedPack.levels.Last() == currentLevel
            && Singleton<LevelSerialization>.inst.IsPackLocked(Singleton<LevelSerialization>.inst.MasterPack.packId)
            || (currentLevel.pack == Singleton<LevelSerialization>.inst.MasterDemoPack))
        {
            Singleton<ViewManager>.inst.ShowView(Singleton<PacksMenuView>.inst);
            Singleton<MasterPackPopup>.inst.TryPopup();
            return;
        }

        LevelListItemInfo nextLevelListItem = Singleton<LevelSerialization>.inst.FindNextLevelTo(currentLevel, false);

        if (nextLevelListItem == null)
        {
            pausePanel.GoToLevelListView();
            return;
        }

        StartGame(nextLevelListItem);
    }


    /// <summary>
    /// False only on the last level of the master pack. Every other level reports true, including
    /// the last level of any other pack.
    /// </summary>
    public bool CanStartNextGame()
    {
        return (currentLevel.pack != Singleton<LevelSerialization>.inst.MasterPack
                || Singleton<LevelSerialization>.inst.MasterPack.levels.Last() != currentLevel);
    }

    /// <summary>
    /// The pack's available levels are refreshed only when SaveLevelCompleted returns true. The
    /// next-pack popup needs the completed count to equal unlockRuleLevels exactly, and the
    /// advanced_pack_popup_shown key must be absent. With a rule of 10 it shows on the tenth
    /// completion and not on the eleventh. Granny progress for the pack is advanced last.
    /// </summary>
    public void FinishGame()
    {
        if (Singleton<PlayerProgressManager>.inst.SaveLevelCompleted(currentLevel.title))
        {
            Singleton<PlayerProgressManager>.inst.RefreshAvailableLevels(currentLevel.pack);
        }

        Singleton<LevelsMenuView>.inst.RefillLevel(currentLevel);
        GameInProgress = false;

        Singleton<AudioController>.inst.PlaySound(SoundType.LevelCompleted);

        if (currentLevel.pack.nextPackInfo != null
            && Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(currentLevel.pack).Count == currentLevel.pack.nextPackInfo.unlockRuleLevels
            && !PlayerPrefs.HasKey("advanced_pack_popup_shown"))
        {
            Singleton<PackAvaliblePopUp>.inst.Show(currentLevel.pack.nextPackInfo);
        }

        finishPanel.ShowFinish(currentLevel);

        Singleton<GrannyController>.inst.UpdateGrannyProgress(currentLevel.pack.packId);
    }

    /// <summary>
    /// Shows the pause popup and turns hint mode off. The unfinished game is saved only while
    /// userMakedFirstTurn is true, so pausing before the first move stores nothing.
    /// </summary>
    public void GamePause(bool sound)
    {
        if (sound)
        {
            Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        }
        Singleton<ViewManager>.inst.ShowPopup(pausePanel);
        DisableHint();

        if (userMakedFirstTurn)
        {
            Singleton<PlayerProgressManager>.inst.SaveCurrentUncompletedGame();
        }
    }

    /// <summary>
    /// Levels of the master demo pack return to the pack menu. Other packs first rebuild the level
    /// list for the current pack, then show it.
    /// </summary>
    public void DropToLevels()
    {
        DisableHint();
        if (currentLevel.pack == Singleton<LevelSerialization>.inst.MasterDemoPack)
            Singleton<ViewManager>.inst.ShowView(Singleton<PacksMenuView>.inst);
        else
        {
            Singleton<LevelsMenuView>.inst.InitByPack(currentLevel.pack);
            Singleton<ViewManager>.inst.ShowView(Singleton<LevelsMenuView>.inst);
        }
    }

    /// <summary>
    /// Writes the plain count first. Only when hints remain, or the level is a boss level, does it
    /// restore the normal hint button and, with unlimited hints, replace the count with ∞. With
    /// zero hints on a normal level, the button sprites stay as they were.
    /// </summary>
    public void HintsCountTextUpdate()
    {
        if (currentLevel == null)
            return;
        var hintsAvalible = Singleton<PlayerProgressManager>.inst.GetHintsAvalibleGameMode();
        hintsCountText.text = hintsAvalible.ToString();
        if (Singleton<PlayerProgressManager>.inst.GetHintsAvalibleGameMode() != 0 ||
            currentLevel.boss)
        {
            SetHintButtonToNormal();
            if (Singleton<PlayerProgressManager>.inst.IsUnlimitedHints)
            {
                hintsCountText.text = "∞";
            }
            else
            {
                hintsCountText.text = Singleton<PlayerProgressManager>.inst.GetHintsAvalibleGameMode().ToString();
            }
        }
    }

    /// <summary>
    /// The header shows the pack name alone for the master demo pack and a localized boss title for
    /// boss levels. Otherwise it shows the pack name plus the title with its first two characters
    /// removed, so such titles must be at least two characters long or String.Remove throws.
    /// </summary>
    public void SetupHeader()
    {
        headerText.font = Singleton<ApplicationController>.inst.ActualFont;
        String packName = Singleton<LevelSerialization>.inst.GetPackName(currentLevel.GetPack().packId);
        if (currentLevel.GetPack() == Singleton<LevelSerialization>.inst.MasterDemoPack)
            headerText.text = packName; 
        else  if (currentLevel.boss)
        {
            headerText.text = Singleton<Localization>.inst["game_level_boss"];
        }
        else
        {
            headerText.text = String.Format("{0} {1}", packName, currentLevel.title.Remove(0, 2));
        }
        backgroundTop.SetActive(!currentLevel.boss);
        // Enabled exactly when the normal top background is inactive, so one of the two
        // backgrounds shows at a time.
        backgroundTopBoss.enabled = !backgroundTop.activeSelf;
    }

    /// <summary>
    /// With no hints on a normal level, builds with unlimited hints add the start allowance and
    /// return without toggling; other builds show the ad tip and fall through. The toggle runs when
    /// hints remain, when hint mode is already on (so it can always be switched off), or when hints
    /// are unlimited. The text pulse tween starts only if hintText is not already tweening and then
    /// loops; hintText's visibility follows hintMode.
    /// </summary>
    public void OnHintPress()
    {
        if (Singleton<PlayerProgressManager>.inst.GetHintsAvalibleGameMode() == 0 && !currentLevel.boss)
        {
            if (Singleton<BuildTypeSettings>.inst.UnlimitedHints)
            {
                Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(BuildConfigurator.Instance.Hints.StartHints);
                HintsCountTextUpdate();
                Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
                return;
            }
            Singleton<PopUp>.inst.PopupInfo(Localization.GetText("util_showAdTip"));
        }
        if (Singleton<PlayerProgressManager>.inst.GetHintsAvalibleGameMode() > 0 || hintMode 
            || Singleton<PlayerProgressManager>.inst.IsUnlimitedHints)
        {
            SetHintButtonToNormal();
            hintMode = !hintMode;
            hintText.enabled = hintMode;
            if(!LeanTween.isTweening(hintText.gameObject))
                LeanTween.textAlpha(hintText.rectTransform, 0.3f, 0.7f).setLoopPingPong();

            if (hintMode)
            {
                // Entering hint mode keeps the current sprite as the disabled sprite and shows the
                // pressed one. Leaving relies on SetHintButtonToNormal above having reset both.
                hintBtn.spriteState = new SpriteState { pressedSprite = hintBtn.spriteState.pressedSprite, disabledSprite = hintBtn.image.sprite };
                hintBtn.image.sprite = hintSpritePressed;
            }
        }
    }

    public void OnShopViweShow()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ShopView>.inst.TryToShow();
    }

    /// <summary>
    /// Playback starts only after the ad tip popup is confirmed. The completion callback adds the
    /// configured VideoHints, refreshes the counter and reports how many were given. Skipping only
    /// shows a message.
    /// </summary>
    public void OnGetVideosHitPress()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        System.Action complete = () =>
        {
            int countVideoHints = BuildConfigurator.Instance.Hints.VideoHints;
            Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(countVideoHints);
            HintsCountTextUpdate();
            Singleton<PopUp>.inst.PopupInfo(String.Format(Singleton<Localization>.inst["util_finishAd"], countVideoHints));
        };
        System.Action skip = () =>
        {
            Singleton<PopUp>.inst.PopupInfo(Singleton<Localization>.inst["util_skipAd"]);
        };
        Singleton<PopUp>.inst.Popup(Singleton<Localization>.inst["util_showAdTip"], () =>
        {
            Jallaren.Instance.PlayVideos(complete, skip);
        });
    }

    /// <summary>
    /// Switches hint mode off through the same toggle, including its sprite reset; it does nothing
    /// when the mode is already off.
    /// </summary>
    public void DisableHint()
    {
        if (hintMode)
        {
            OnHintPress();
        }
    }


    /// <summary>
    /// Shows the buy sprites and hides the button's first child, which SetHintButtonToNormal shows
    /// again. The button needs at least one child, or GetChild throws.
    /// </summary>
    private void SetHintButtonToShop()
    {
        hintBtn.image.sprite = buySprite;
        SpriteState st = new SpriteState();
        st.disabledSprite = buySpritePressed;
        st.highlightedSprite = buySprite;
        st.pressedSprite = buySpritePressed;
        hintBtn.spriteState = st;

        hintBtn.transform.GetChild(0).gameObject.SetActive(false);
    }

    private void SetHintButtonToNormal()
    {
        hintBtn.image.sprite = hintSprite;
        SpriteState st = new SpriteState();
        st.disabledSprite = hintSpritePressed;
        st.highlightedSprite = hintSprite;
        st.pressedSprite = hintSpritePressed;
        hintBtn.spriteState = st;

        hintBtn.transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// Forces hint mode off without going through OnHintPress, so no sound, ad or hint-count logic
    /// runs.
    /// </summary>
    public void HintBtnStateCheck()
    {
        SetHintButtonToNormal();

        hintMode = false;
        hintText.enabled = hintMode;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // The store button is hidden on Android and shown on every other platform.
        storeBtn.gameObject.SetActive(Application.platform != RuntimePlatform.Android);
    }

    /// <summary>
    /// Hiding also ends the session flag and hint mode, so a later Show starts clean.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        GameInProgress = false;
        hintMode = false;
    }

    public bool isActive()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Sends back to whichever overlay is open, checked in the order pause, finish, education. With
    /// none open, it pauses without the click sound.
    /// </summary>
    public void Back()
    {
        if (pausePanel.isActive())
        {
            pausePanel.Back();
        }
        else if (finishPanel.isActive())
        {
            finishPanel.Back();
        }
        else if (educationPanel.isActive())
        {
            educationPanel.Back();
        }
        else
        {
            GamePause(false);
        }
    }
}
