/*
 * Runs the end-of-level popup. Initialize must run first: it records where the two side panels
 * rest and moves them outward, so that ShowFinish can slide them back in. ShowFinish then shows
 * the buttons, resizes for rotated boards and, on boss levels, animates the treasure reward
 * through the ShowPrize → AnimFallDown → AnimChest → AnimEnd chain of timed calls. It also sends a
 * level event and uses counters kept on this component to decide when to ask for a rating or
 * trigger video playback. Close puts the panels back outward and hides the texts, so the next
 * ShowFinish can repeat the slide-in.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FinishPanel : MonoBehaviour,IOverlay,IPopup
{
	public Text headerText;
	public Text congratulationsText;

	public RectTransform LeftPanel;
	public RectTransform RightPanel;

	public Button NextGameBtn;
	public Button MenuBtn;

	public Image TreasuryPanel;
	public Image prizeImage;
	public RectTransform prizeShine;
	public RectTransform treasuryShine;
	public GameObject blocker;

	/// <summary>
	/// Resting anchored positions, captured in Initialize; ResetPanels and the slide-in tween in
	/// ShowFinish both measure from them.
	/// </summary>
	private Vector2 originalPositionLeftPanel = new Vector2();
	private Vector2 originalPositionRightPanel = new Vector2();

	private bool panelsInited = false;
	/// <summary>
	/// LeftPanel size magnitude right after the multiplier scaling in InitPanels. ResizeIfRotated
	/// compares against it to tell whether the ROT_MULT enlargement is currently applied. It is
	/// only set when the multiplier is not 1.
	/// </summary>
	private float initSizeDeltaMagn;
	private const float ROT_MULT = 1.1f;
	
	/// <summary>
	/// Finishes counted by this component since it was created; ShowFinish resets each one to 0
	/// when it reaches its threshold.
	/// </summary>
	private int finishCount = 0;
	private int finishRateCount = 0;
	private const int NORMAL_LEVEL_COUNT_AD_1 = 6;
	private const int NORMAL_LEVEL_COUNT_AD_2 = 4;
	private const int NORMAL_LEVEL_COUNT_AD_3 = 3;
	private const int NORMAL_LEVEL_COUNT_AD_4 = 2;
	private const int ADVANCE_LEVEL_COUNT_AD_1 = 4;
	private const int ADVANCE_LEVEL_COUNT_AD_2 = 3;
	private const int ADVANCE_LEVEL_COUNT_AD_3 = 2;
	private const int MASTER_LEVEL_COUNT_AD = 2;
	private const int NORMAL_RATE_INTERVAL = 10;
	private const int ADVANCE_RATE_INTERVAL = 8;
	private const int MASTER_RATE_INTERVAL = 5;
	
	/// <summary>
	/// Inclusive level-number ranges; a level outside every range keeps the default ad threshold of
	/// 6.
	/// </summary>
	readonly KeyValuePair<int, int> normalLevelRange1 = new KeyValuePair<int, int>(1, 30);
	readonly KeyValuePair<int, int> normalLevelRange2 = new KeyValuePair<int, int>(31, 60);
	readonly KeyValuePair<int, int> normalLevelRange3 = new KeyValuePair<int, int>(61, 100);
	readonly KeyValuePair<int, int> normalLevelRange4 = new KeyValuePair<int, int>(101, 151);

	readonly KeyValuePair<int, int> advanceLevelRange1 = new KeyValuePair<int, int>(1, 30);
	readonly KeyValuePair<int, int> advanceLevelRange2 = new KeyValuePair<int, int>(31, 60);
	readonly KeyValuePair<int, int> advanceLevelRange3 = new KeyValuePair<int, int>(61, 120);
	
	private const float SHOWING_SPEED = 0.65f;
	private const float APPEAR_SPEED = 0.2f;
	private const float FALLING_SPEED = 1.2f;
	private const float CHEST_SPEED = 0.20f;

	public GameObject tutorial;
	public Image tutArrow;

	/// <summary>
	/// Must run before the first ShowFinish, since the resting positions it captures are what
	/// ResetPanels offsets from.
	/// </summary>
	public void Initialize()
	{
		headerText.font = Singleton<ApplicationController>.inst.ActualFont;
		headerText.text = Localization.GetText("game_levelCompleted");

		congratulationsText.font = Singleton<ApplicationController>.inst.ActualFont;
		originalPositionLeftPanel  = LeftPanel.anchoredPosition;
		originalPositionRightPanel = RightPanel.anchoredPosition;
		ResetPanels();
	}

	/// <summary>
	/// Runs once, guarded by panelsInited, so repeated ShowFinish calls don't compound the
	/// multiplier. After scaling, each button is shifted down by its new height / 2.5.
	/// </summary>
	public void InitPanels()
	{
		if (Singleton<GameBoard>.inst.sizeMultipler != 1)
		{
			LeftPanel.sizeDelta *= Singleton<GameBoard>.inst.sizeMultipler;
			initSizeDeltaMagn = LeftPanel.sizeDelta.magnitude;
			RightPanel.sizeDelta *= Singleton<GameBoard>.inst.sizeMultipler;

			NextGameBtn.image.rectTransform.sizeDelta *= Singleton<GameBoard>.inst.sizeMultipler;
			MenuBtn.image.rectTransform.sizeDelta     *= Singleton<GameBoard>.inst.sizeMultipler;

			NextGameBtn.image.rectTransform.anchoredPosition -= new Vector2(0, NextGameBtn.image.rectTransform.GetHeight() / 2.5f);
			MenuBtn.image.rectTransform.anchoredPosition     -= new Vector2(0, MenuBtn.image.rectTransform.GetHeight() / 2.5f);
		}

		panelsInited = true;
	}

	/// <summary>
	/// A scheduled treasure popup takes priority: it is shown instead of navigating, and no click
	/// sound plays.
	/// </summary>
	public void OnMenuClick()
	{
		if (CheckTreasurePopupScheduled()) {
			return;
		}
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		Back();
	}

	public void OnNextClick()
	{
		if (CheckTreasurePopupScheduled()) {
			return;
		}
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		StartNextLevel();
	}

	private void StartNextLevel()
	{
		if (CheckTreasurePopupScheduled()) {
			return;
		}
		Singleton<GameView>.inst.StartNextGame();
	}

	/// <summary>
	/// Returns true after showing the popup, so callers stop their own navigation.
	/// </summary>
	public bool CheckTreasurePopupScheduled() {
		if (Singleton<TreasuryController>.inst.treasure14PopupScheduled) {
			Singleton<TreasuryController>.inst.ShowTreasurePopup14();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Steps: show the popup, init panels once, hide Next when no next game can start, enable the
	/// blocker, resize for rotation, then slide both panels in over 0.65 s. Texts appear only after
	/// the slide ends.
	/// </summary>
	public void ShowFinish(LevelListItemInfo currentLevel)
	{
		Singleton<ViewManager>.inst.ShowPopup(this);

		if (!panelsInited)
		{
			InitPanels(); 
		}

		NextGameBtn.gameObject.SetActive(Singleton<GameView>.inst.CanStartNextGame());

		blocker.SetActive(true);
		
		ResizeIfRotated();

		LeanTween.move(LeftPanel,  originalPositionLeftPanel,  SHOWING_SPEED).setEase(LeanTweenType.easeOutCubic);
		LeanTween.move(RightPanel, originalPositionRightPanel, SHOWING_SPEED).setEase(LeanTweenType.easeOutCubic);
		LeanTween.delayedCall(SHOWING_SPEED, () => {
			congratulationsText.enabled = true;
			headerText.enabled = true;
			PlayerPrefs.Save();
		});

		// The treasury panel is hidden for every level and re-shown only on boss levels, starting
		// one panel height below y = 0 and rising to y = -50.
		Image treasureImgPanel = null;
		if (currentLevel.boss)
		{
			treasureImgPanel = TreasuryPanel;
		}
		TreasuryPanel.gameObject.SetActive(false);

		if (treasureImgPanel != null)
		{
			treasureImgPanel.gameObject.SetActive(true);
			treasureImgPanel.rectTransform.anchoredPosition = new Vector2(0, -treasureImgPanel.rectTransform.GetHeight());
			LeanTween.move(treasureImgPanel.rectTransform,  new Vector2(0, -50), SHOWING_SPEED).setEase(LeanTweenType.easeOutCubic);
		}

		if (currentLevel.boss)
		{
			// An unlocked-now treasure starts the prize animation 0.75 s later. AnimEnd then calls
			// ShowGameFinishedPopup. In this path the offer popup is not requested at all.
			Treasure treasure = Singleton<TreasuryController>.inst.FindTreasureForLevel(Singleton<GameView>.inst.currentLevel.title);
			if (treasure != null && !treasure.Unlocked)
			{
				treasure.Unlock();
				LeanTween.delayedCall(0.75f, () => ShowPrize(treasure));
			}
			else {
				if (!ShowGameFinishedPopup()) {
					Singleton<OfferPopup>.inst.ShowPopupWithCheck(); 
				}
			}
		}
		else {
			if (!ShowGameFinishedPopup()) {
				Singleton<OfferPopup>.inst.ShowPopupWithCheck(); 
			}
		}
		
		
		string levelLetter = currentLevel.GetLevelLetter();
		int levelNum = currentLevel.GetLevelNum();

		// Letters other than N, A and M fall through with difficulty 1.
		int difficulty = 1;
		switch (levelLetter)
		{
			case "N":
				difficulty = 1;
				break;
			
			case "A":
				difficulty = 2;
				break;
			
			case "M":
				difficulty = 3;
				break;
		}

		Jallaren.Instance.Send56aEvent("level",
			new KeyValuePair<string, string>("levelid", levelNum.ToString()),
			new KeyValuePair<string, string>("difficulty", difficulty.ToString()));



		// Ad-free players skip both counters, so they also never get the rate prompt from here.
		if (Singleton<PlayerProgressManager>.inst.IsRemovedAds) return;

		finishCount++;
		int LEVEL_COUNT_AD = 6;
		int rateInterval = NORMAL_RATE_INTERVAL;
		// Ad threshold by difficulty and range. Example: N45 falls in 31–60, so LEVEL_COUNT_AD =
		// 4; M levels always use 2 with a rate interval of 5.
		switch (levelLetter)
		{
			case "N":
				if (normalLevelRange1.Key <= levelNum && levelNum <= normalLevelRange1.Value)
				{
					LEVEL_COUNT_AD = NORMAL_LEVEL_COUNT_AD_1;
				}
				else if (normalLevelRange2.Key <= levelNum && levelNum <= normalLevelRange2.Value)
				{
					LEVEL_COUNT_AD = NORMAL_LEVEL_COUNT_AD_2;
				}
				else if (normalLevelRange3.Key <= levelNum && levelNum <= normalLevelRange3.Value)
				{
					LEVEL_COUNT_AD = NORMAL_LEVEL_COUNT_AD_3;
				}
				else if (normalLevelRange4.Key <= levelNum && levelNum <= normalLevelRange4.Value)
				{
					LEVEL_COUNT_AD = NORMAL_LEVEL_COUNT_AD_4;
				}
				rateInterval = NORMAL_RATE_INTERVAL;
				break;
			
			case "A":
				if (advanceLevelRange1.Key <= levelNum && levelNum <= advanceLevelRange1.Value)
				{
					LEVEL_COUNT_AD = ADVANCE_LEVEL_COUNT_AD_1;
				}
				else if (advanceLevelRange2.Key <= levelNum && levelNum <= advanceLevelRange2.Value)
				{
					LEVEL_COUNT_AD = ADVANCE_LEVEL_COUNT_AD_2;
				}
				else if (advanceLevelRange3.Key <= levelNum && levelNum <= advanceLevelRange3.Value)
				{
					LEVEL_COUNT_AD = ADVANCE_LEVEL_COUNT_AD_3;
				}
				rateInterval = ADVANCE_RATE_INTERVAL;
				break;
			
			case "M":
				LEVEL_COUNT_AD = MASTER_LEVEL_COUNT_AD;
				rateInterval = MASTER_RATE_INTERVAL;
				break;
		}
		
		finishRateCount++;
		if (finishRateCount >= rateInterval)
		{
			RateGame();
			finishRateCount = 0;
		}
		
		
		if (finishCount >= LEVEL_COUNT_AD)
		{
			if (!Jallaren.Instance.IsVideoReady())
				Jallaren.Instance.PlayVideos(null,null);
			finishCount = 0;
		}
	}

	/// <summary>
	/// Does nothing on Android. If the game is already rated, RateGameLogic runs without a reward
	/// callback. Otherwise the callback grants RateHints hints, refreshes the hint counter and
	/// shows a result message, and the game is marked rated right away.
	/// </summary>
	private void RateGame()
	{
		if (Application.platform == RuntimePlatform.Android) return;
		if (Singleton<ApplicationController>.inst.IsGameRated)
		{
			Singleton<ApplicationController>.inst.RateGameLogic();
			return;
		}

		Singleton<ApplicationController>.inst.RateGameLogic(() =>
		{
			int hints = BuildConfigurator.Instance.Hints.RateHints;
			Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(hints);
			Singleton<GameView>.inst.HintsCountTextUpdate();
			Singleton<PopUp>.inst.PopupInfo(string.Format(Singleton<Localization>.inst["common_rate_result"], hints));
		});
		Singleton<ApplicationController>.inst.SetGameRated();
	}

	/// <summary>
	/// Toggles a 1.1× enlargement of the panels by board rotation. Rotations that are multiples of
	/// 30 but not of 60 (30, 90, 150…) enlarge; others (0, 60…) undo it. Comparing rounded
	/// magnitudes with initSizeDeltaMagn keeps each direction from applying twice. The buttons are
	/// not resized here, so their up and down shifts of height / 3.5 cancel exactly.
	/// </summary>
	private void ResizeIfRotated()
	{
		if (Singleton<GameBoard>.inst.sizeMultipler != 1)
		{
			int degree = Singleton<GameView>.inst.currentLevelInfo.rotation;
			if (degree % 30 == 0 && degree % 60 != 0)
			{
				if (Mathf.RoundToInt(initSizeDeltaMagn) == Mathf.RoundToInt(LeftPanel.sizeDelta.magnitude))
				{
					LeftPanel.sizeDelta   *= ROT_MULT;
					RightPanel.sizeDelta  *= ROT_MULT;

					NextGameBtn.image.rectTransform.anchoredPosition += new Vector2(0, NextGameBtn.image.rectTransform.GetHeight() / 3.5f);
					MenuBtn.image.rectTransform.anchoredPosition     += new Vector2(0, MenuBtn.image.rectTransform.GetHeight() / 3.5f);
				}
			}
			else {
				if (Mathf.RoundToInt(initSizeDeltaMagn) != Mathf.RoundToInt(LeftPanel.sizeDelta.magnitude))
				{
					LeftPanel.sizeDelta   /= ROT_MULT;
					RightPanel.sizeDelta  /= ROT_MULT;

					NextGameBtn.image.rectTransform.anchoredPosition -= new Vector2(0, NextGameBtn.image.rectTransform.GetHeight() / 3.5f);
					MenuBtn.image.rectTransform.anchoredPosition     -= new Vector2(0, MenuBtn.image.rectTransform.GetHeight() / 3.5f);
				}
			}
		}
	}

	/// <summary>
	/// Pops the prize to 1.1× over 0.2 s and back over 0.2 s, with the shine spinning. AnimFallDown
	/// starts 0.6 s after the shrink begins.
	/// </summary>
	private void ShowPrize(Treasure treasure)
	{
		prizeImage.gameObject.SetActive(true);
		prizeShine.gameObject.SetActive(true);
		treasuryShine.gameObject.SetActive(true);

		prizeImage.sprite = treasure.GetTreasureSprite(true);


		Singleton<AudioController>.inst.PlaySound(SoundType.PastBoss);

		LeanTween.scale(prizeImage.gameObject, new Vector3(ROT_MULT, ROT_MULT, ROT_MULT), APPEAR_SPEED);
		LeanTween.scale(prizeShine.gameObject, new Vector3(ROT_MULT, ROT_MULT, ROT_MULT), APPEAR_SPEED);
		LeanTween.rotateAround(prizeShine.gameObject, Vector3.forward, 25f, 5f);

		LeanTween.delayedCall(APPEAR_SPEED, () => {
			LeanTween.scale(prizeImage.gameObject, Vector3.one, APPEAR_SPEED);
			LeanTween.scale(prizeShine.gameObject, Vector3.one, APPEAR_SPEED);

			LeanTween.delayedCall(0.6f, AnimFallDown);
		});
	}

	/// <summary>
	/// Moves prize and shine to the treasury panel's local position while shrinking them to 0.2×.
	/// AnimChest starts after the 1.2 s fall. With the 0.75 s delay from ShowFinish, AnimChest
	/// begins about 2.75 s after the popup opens.
	/// </summary>
	private void AnimFallDown()
	{
		Vector2 targetPos = TreasuryPanel.rectTransform.localPosition;
		LeanTween.move(prizeImage.rectTransform, targetPos, FALLING_SPEED).setEase(LeanTweenType.easeInBack);
		LeanTween.move(prizeShine, targetPos, FALLING_SPEED).setEase(LeanTweenType.easeInBack);
		LeanTween.scale(prizeImage.gameObject, new Vector3(0.2f, 0.2f, 0.2f), FALLING_SPEED).setEase(LeanTweenType.easeInCubic);
		LeanTween.scale(prizeShine.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 0.6f).setEase(LeanTweenType.easeInCubic);

		LeanTween.delayedCall(FALLING_SPEED, AnimChest);
	}

	/// <summary>
	/// Bumps the chest and its shine to 1.1× and back, 0.1 s each way, then calls AnimEnd.
	/// </summary>
	private void AnimChest()
	{
		LeanTween.scale(TreasuryPanel.gameObject, new Vector3(ROT_MULT, ROT_MULT, ROT_MULT), CHEST_SPEED / 2f);
		LeanTween.scale(treasuryShine.gameObject, new Vector3(ROT_MULT, ROT_MULT, ROT_MULT), CHEST_SPEED / 2f);

		LeanTween.delayedCall(CHEST_SPEED / 2f, () => {
			LeanTween.scale(TreasuryPanel.gameObject, Vector3.one, CHEST_SPEED / 2f);
			LeanTween.scale(treasuryShine.gameObject, Vector3.one, CHEST_SPEED / 2f);

			LeanTween.delayedCall(CHEST_SPEED / 2f, AnimEnd);
		});
	}

	/// <summary>
	/// Starts the looping shine rotation, then puts the prize and shine back at zero position and
	/// zero scale and hides them. The next ShowPrize therefore grows them from nothing.
	/// </summary>
	private void AnimEnd()
	{
		LeanTween.rotateAround(treasuryShine.gameObject, Vector3.forward, 360f, 80f).setLoopPingPong();

		prizeImage.rectTransform.localPosition = Vector2.zero;
		prizeImage.rectTransform.localScale = Vector2.zero;
		prizeImage.gameObject.SetActive(false);

		prizeShine.localPosition = Vector2.zero;
		prizeShine.localScale = Vector2.zero;
		prizeShine.gameObject.SetActive(false);

		ShowGameFinishedPopup();
		ShowTreasureTutorial();
	}

	public void ShowTreasureTutorial()
	{
		if (PlayerPrefs.HasKey("treasury_opened")) return;

		tutorial.SetActive(true);

		// The arrow bobs 40 units down and back, repeating without end until the tutorial object
		// is hidden.
		LeanTween.moveLocalY(tutArrow.gameObject, tutArrow.rectTransform.anchoredPosition.y - 40, 1).setRepeat(-1).setLoopPingPong();
	}

	public void CloseTreasureTutorial()
	{
		tutorial.SetActive(false);
	}

	/// <summary>
	/// Texts are re-enabled only by the delayed call in ShowFinish. The shine is zero-scaled so the
	/// next boss finish starts it hidden.
	/// </summary>
	public void Close()
	{
		congratulationsText.enabled = false;
		headerText.enabled = false;

		ResetPanels();

		treasuryShine.localScale = Vector2.zero;
		treasuryShine.gameObject.SetActive(false);

		blocker.SetActive(false);
		Singleton<ViewManager>.inst.HidePopup(this);
	}

	private void ToMainMenu()
	{
		Singleton<ViewManager>.inst.ShowView(Singleton<MainMenu>.inst);
		Singleton<ViewManager>.inst.HidePopup(this);
	}

	/// <summary>
	/// Popup callback; starts whatever level FindNextLevelTo returns, searching from the first
	/// level of BasicPack.
	/// </summary>
	private void OpenUnfinishedLevel()
	{
		Singleton<GameView>.inst.StartGame(Singleton<LevelSerialization>.inst.FindNextLevelTo(Singleton<LevelSerialization>.inst.BasicPack.levels[0], true));
	}

	public void ShowTreasury()
	{
		CloseTreasureTutorial();

		Singleton<AudioController>.inst.PlaySound(SoundType.TreasureOpen);
		Singleton<ViewManager>.inst.ShowView(Singleton<TreasuryView>.inst);
	}

	/// <summary>
	/// Returns false, showing nothing, while MasterLastLevel is uncompleted or its completion key
	/// already exists. Otherwise it returns true even when neither popup branch applies, and
	/// callers then skip the offer popup.
	/// </summary>
	private bool ShowGameFinishedPopup()
	{
		if (PlayerPrefs.HasKey("game_completed_lev_" + Singleton<BuildTypeSettings>.inst.MasterLastLevel)) return false;
		if (!Singleton<PlayerProgressManager>.inst.IsLevelCompleted(Singleton<BuildTypeSettings>.inst.MasterLastLevel)) return false;
		if(Singleton<PlayerProgressManager>.inst.AllLevelsCompleted)
			LeanTween.delayedCall(1f, Singleton<FinishGamePopup>.inst.ShowPopup);
		else if(Singleton<GameView>.inst.currentLevel.title == Singleton<BuildTypeSettings>.inst.MasterLastLevel)
			Singleton<PopUp>.inst.Popup(Localization.GetText("common_levels_left"), OpenUnfinishedLevel,
				ToMainMenu, Localization.GetText("util_show"), Localization.GetText("util_mainmenu"));
		return true;
	}

	/// <summary>
	/// Boss levels always get the boss phrase. Otherwise BASE_PHRASES_PERCENT (30) goes to base
	/// phrases and the remaining 70 % goes to easy or hard phrases.
	/// </summary>
	public void PrepareCongratText(LevelListItemInfo currentLevel)
	{
		if (currentLevel.boss)
		{
			congratulationsText.text = Localization.GetText("game_afterBossCongrats");
			return;
		}

		List<string> baseCongratsList = Localization.GetStringsList ("game_baseCongrats");
		List<string> easyCongratsList = Localization.GetStringsList("game_easyCongrats");
		List<string> hardCongratsList = Localization.GetStringsList("game_hardCongrats");

		int basePhrasesPercent = BASE_PHRASES_PERCENT;

		int easyPhrasesPercent = 0;
		int hardPhrasesPercent = 0;

		if (currentLevel.GetPack() == Singleton<LevelSerialization>.inst.BasicPack)
		{
			int levNum = currentLevel.GetLevelNum();

			// Example: BasicPack level 20 gives hard = 70, so rand 0–29 picks base and 30–99 picks
			// hard. Level 5 gives easy = 70. Levels 11–15 get neither.
			if (levNum > HARD_LEVELS)
			{
				hardPhrasesPercent = 100 - basePhrasesPercent;
			}
			else if (levNum <= EASY_LEVELS)
			{
				easyPhrasesPercent = 100 - basePhrasesPercent;
			}
		}
		else
		{
			hardPhrasesPercent = 100 - basePhrasesPercent;
		}


		// Recomputed so levels 11–15, with easy and hard both 0, pick base phrases 100 % of the
		// time.
		basePhrasesPercent = 100 - easyPhrasesPercent - hardPhrasesPercent;

		int rand = Random.Range(0, 100);
		if (rand < basePhrasesPercent)
		{
			congratulationsText.text = baseCongratsList[Random.Range(0, baseCongratsList.Count)];
		}
		else if (rand < (basePhrasesPercent + easyPhrasesPercent))
		{
			congratulationsText.text = easyCongratsList[Random.Range(0, easyCongratsList.Count)];
		}
		else
		{
			congratulationsText.text = hardCongratsList[Random.Range(0, hardCongratsList.Count)];
		}
	}

	private static int BASE_PHRASES_PERCENT = 30;
	private static int EASY_LEVELS = 10;
	private static int HARD_LEVELS = 15;

	/// <summary>
	/// Moves each panel half its width outward from its resting x, keeping y. Example: resting x =
	/// 0 and width 400 put Left at -200 and Right at 200.
	/// </summary>
	private void ResetPanels()
	{
		LeftPanel.anchoredPosition  = new Vector3(originalPositionLeftPanel.x  - LeftPanel.GetWidth() / 2f,  LeftPanel.anchoredPosition.y);
		RightPanel.anchoredPosition = new Vector3(originalPositionRightPanel.x + RightPanel.GetWidth() / 2f, RightPanel.anchoredPosition.y);
	}

	#region IOverlay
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

	/// <summary>
	/// Ignored while the treasure tutorial is open. Otherwise it reuses the pause panel's
	/// level-list navigation, which also plays the click sound.
	/// </summary>
	public void Back()
	{
		if (tutorial.activeSelf) return;

		Singleton<GameView>.inst.pausePanel.GoToLevelListView();
	}

	#endregion
}
