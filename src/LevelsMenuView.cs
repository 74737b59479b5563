/*
 * Runs the level-selection screen for one pack. InitByPack or Show needs currentPack set. Refill
 * then updates the header counter, scrolls to the player's progress, sets the store button,
 * rebuilds the tiles and may show the granny. Fill takes LevelView tiles from the object pool and
 * places them along the path from GetLevelPosition. It records each tile's local position in
 * levelsPos, which stays index-aligned with levels. ClearList returns tiles to the pool before
 * each rebuild, and a progress reset rebuilds through the private ReFill.
 */
using System.Linq;

using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class LevelsMenuView : Singleton<LevelsMenuView>, IView
{
    public Image contentHolder;
    public Text headerText;
    public ScrollRect scrollRect;
    public Button storeBtn;
    public Button offerBtn;

    private float width = 10f;
    private float height = 10f;

    /// <summary>
    /// Tile height is tile width divided by this; a 200-wide tile at 1.14 is about 175 tall.
    /// </summary>
    public float koef = 1.14f;

    private List<LevelView> levels = new List<LevelView>();
    private List<Vector2> levelsPos = new List<Vector2>();
    public Vector2 startPosition;

    public PackInfo currentPack;

    void Awake()
    {
        // Removing before adding keeps a single subscription even if Awake runs again.
        Singleton<PlayerProgressManager>.inst.OnProgressResetted -= ReFill;
        Singleton<PlayerProgressManager>.inst.OnProgressResetted += ReFill;
    }

    /// <summary>
    /// Full refresh used by Show; the private ReFill below only rebuilds tiles. Does nothing until
    /// a pack is chosen.
    /// </summary>
    public void Refill()
    {
        if (currentPack == null)
        {
            return;
        }
        SetupHeader();
        SetScrollAtStart();
        storeBtn.gameObject.SetActive(!Singleton<PlayerProgressManager>.inst.IsUnlimitedHints);
        storeBtn.gameObject.SetActive(Application.platform != RuntimePlatform.Android);
        ReFill();
        if(PlayerPrefs.GetInt("granny_unlocked", 0) > 0)
        {
            Singleton<GrannyController>.inst.ShowGranny(currentPack.packId);
        }
    }

    void ReFill()
    {
        if(currentPack != null)
            Fill(currentPack.levels);
    }

    public void SetScrollAtStart()
    {
        if (scrollRect == null)
            return;

        // Forcing a canvas update lets the ScrollRect use the current content size when the
        // position is set.
        Canvas.ForceUpdateCanvases();
        scrollRect.verticalNormalizedPosition = 0f;
        // Position 0 is the bottom, where the first levels sit; completed fraction minus 0.02
        // scrolls near the current level, e.g. 6 of 24 gives 0.25 - 0.02 = 0.23, clamped to 0..1.
        var value = Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(currentPack).Count / (float)currentPack.levels.Count - 0.02f;
        value = Mathf.Clamp01(value);
        scrollRect.verticalNormalizedPosition = value;
        Canvas.ForceUpdateCanvases();
    }

    void Fill(List<LevelListItemInfo> levelsModel)
    {
        ClearList();    

        // Tile width is a fifth of this view's own Image width, e.g. 1000 gives 200.
        width = Singleton<LevelsMenuView>.inst.GetComponent<Image>().rectTransform.rect.width / 5;
        height = width / koef;
        // Content height is one tile height per three levels plus three more, e.g. 24 levels give
        // 8 + 3 = 11 heights.
        contentHolder.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (height * Mathf.Floor(levelsModel.Count / 3f)) + 3f * height);
        // The path starts 0.6 widths in from the left edge and floor(count/3) + 1.5 heights below
        // the top, near the bottom of the content.
        startPosition = new Vector2(contentHolder.rectTransform.rect.xMin+0.6f*width, contentHolder.rectTransform.rect.yMax - Mathf.Floor(levelsModel.Count / 3f) * height - 1.5f * height);
        Vector2 size = new Vector2(width, height);

        for (int i = 0; i < levelsModel.Count; i++)
        {
            GameObject go = ObjectsPool.inst.GetObjectFromPool("Levels", Vector3.zero, Quaternion.identity);
            var lv = go.GetComponent<LevelView>();
            lv.Fill(levelsModel[i], currentPack);
            levels.Add(lv);
            var rt = lv.background.rectTransform;
            rt.SetParent(contentHolder.gameObject.transform);
            var img = go.GetComponent<Image>();
            img.rectTransform.sizeDelta = size;
            img.rectTransform.localScale = Vector3.one;
            img.rectTransform.anchoredPosition = GetLevelPosition(i, width * img.rectTransform.localScale.x, height * img.rectTransform.localScale.y);
            levelsPos.Add(go.transform.localPosition);
        }
    }

    public void FillHeaders()
    {
        levels.ForEach(p => { p.ReFill(); });
    }

    public void RefillLevel(LevelListItemInfo currentLevel)
    {
        var level = levels.FirstOrDefault(p => p.GetLevelItemInfo().title == currentLevel.title);
        if (level != null)
        {
            level.ReFill();
        }
        // After a level ends, its tile, the first uncompleted tile numbered above it and the one
        // after that are redrawn, e.g. finishing 5 with 6 uncompleted redraws 5, 6 and 7;
        // compleated comes from the last fill.
        level = levels.FirstOrDefault(p => p.GetLevelItemInfo().GetLevelNum() >= currentLevel.GetLevelNum() + 1 && !p.compleated);
        if (level != null)
        {
            level.ReFill();

            level = levels.FirstOrDefault(p => p.GetLevelItemInfo().GetLevelNum() == level.GetLevelItemInfo().GetLevelNum() + 1);
            if (level != null)
            {
                level.ReFill();
            }
        }
    }

    /// <summary>
    /// The layout repeats every 12 indices, each block 4 heights above the last. Indices 0 to 5 run
    /// left to right in steps of 0.75 widths with heights -0.5, 0, 0.5, 0, 0.5 and 1. Indices 6 to
    /// 11 run right to left at 2 and 2.5 heights, alternating.
    /// </summary>
    Vector2 GetLevelPosition(int levelIndex, float width, float height)
    {
        var delta_width = width * 0.75f;
        var position = levelIndex % 6;
        var pos_y = levelIndex % 12;
        var offset_y = Mathf.Floor(levelIndex / 12f) * 4f * height;
        if (pos_y < 3)
            return new Vector2(startPosition.x + position * delta_width, startPosition.y + (pos_y + 2) * height / 2 - 1.5f * height + offset_y);
        else
            if (pos_y > 2 && pos_y < 6)
            return new Vector2(startPosition.x + position * delta_width, startPosition.y + pos_y * height / 2 - 1.5f * height + offset_y);
        else
            return new Vector2(startPosition.x + (5f * delta_width) - (position * delta_width), startPosition.y + (levelIndex % 2) * height / 2 + 2 * height + offset_y);
    }

    public Vector2 GetLevelImagePosition(int levelNum)
    {
        // Indices past the end give the last tile's position; Last() throws when no tile has been
        // placed yet.
        if (levelNum >= levelsPos.Count)
            return levelsPos.Last();
        else
            return levelsPos[levelNum];
    }

    private void ClearList()
    {
        foreach (var lv in levels)
        {
            ObjectsPool.inst.ReturnObjectToPool(lv.gameObject);
        }
        levels.Clear();
        levelsPos.Clear();
    }
    void SetupHeader()
    {
        string packName = Singleton<LevelSerialization>.inst.GetPackName(currentPack.packId);
        headerText.font = Singleton<ApplicationController>.inst.ActualFont;
        headerText.text = packName + " " + Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(currentPack).Count+"/"+currentPack.levels.Count;
    }

    public void ToPacks()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void ToShop()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ShopView>.inst.TryToShow();
    }

    public void OpenOffer()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<OfferPopup>.inst.TryPopup(InAppController.InAppItem.NoItem);
    }

    public void InitByPack(PackInfo pack)
    {
        currentPack = pack;
        Fill(currentPack.levels);
        SetupHeader();
    }

    void ShowReviewRequestIfNeded()
    {
        if (Singleton<ApplicationController>.inst.IsGameRated)
            return;

        if (Application.platform == RuntimePlatform.Android)
            return;

        // The rate prompt is shown only off Android, when the game is unrated and basic-pack
        // completions exceed the server's RateLevels.
        if (Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelSerialization>.inst.BasicPack).Count > Singleton<ServerConfig>.inst.Config.RateLevels)
        {
            Singleton<PopUp>.inst.Popup(Localization.GetText("common_rate_msg"), () => {
                Singleton<ApplicationController>.inst.RateGameLogic(null);
                Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.RateGame);
            }, () => {}, Localization.GetText("common_rate_rate"));
            // The game is marked rated as soon as the prompt is shown, whatever the answer, so the
            // prompt appears once.
            Singleton<ApplicationController>.inst.SetGameRated();
        }
    }

    public void Show() {
        ShowReviewRequestIfNeded();
        // Without a pack this view stays hidden and the packs menu is shown instead.
        if (currentPack == null) {
            Singleton<ViewManager>.inst.ShowView(Singleton<PacksMenuView>.inst);
            return;
        }
        this.gameObject.SetActive(true);
        Refill ();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public bool isActive()
    {
        return this.gameObject.activeSelf;
    }
    public void Back()
    {
        Singleton<ViewManager>.inst.ShowView(Singleton<PacksMenuView>.inst);
    }
}
