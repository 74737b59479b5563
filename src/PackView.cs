/*
 * Draws one pack tile on the packs menu. FillPack stores the PackInfo and shows the completion
 * counter, localized name and locked or unlocked sprite. Start resizes and nudges the tile using
 * that stored pack, so FillPack must run first. ShowPack gates locked packs and opens the level
 * list for the pack.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackView : MonoBehaviour
{
    private PackInfo pack;
    public string packId;
    public Text packName;
    public Text counter;
    public Image lineImage;
    public Image background;
    public Sprite packLocked;
    public Sprite packUnlocked;

    void Start()
    {
        // Scales the tile to 1/3.2 of the menu background height, e.g. menu 1600 and tile 250 give
        // 1600 / 250 / 3.2 = 2.
        var factor = Singleton<PacksMenuView>.inst.background.GetHeight() / background.rectTransform.GetHeight() / 3.2f;
        background.rectTransform.sizeDelta *= factor;
        if (pack.packId != Singleton<LevelSerialization>.inst.AdvancedPack.packId) {
            // Tiles other than the advanced pack move toward the vertical middle by new height /
            // 20 / factor^5, e.g. 500 / 20 / 32 ≈ 0.78 with factor 2.
            if (background.rectTransform.anchoredPosition.y > 0)
                background.rectTransform.anchoredPosition -= new Vector2(0, background.rectTransform.GetHeight()/20 / Mathf.Pow(factor, 5));
            else
                background.rectTransform.anchoredPosition += new Vector2(0, background.rectTransform.GetHeight()/20 / Mathf.Pow(factor, 5));
        }
    }

    public void FillPack(PackInfo pi)
    {
        pack = pi;
        var count = Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(pi).Count;
        counter.font = Singleton<ApplicationController>.inst.ActualFont;
        counter.text = string.Format("{0}/{1}", count, pack.levels.Count);
        packName.font = counter.font = Singleton<ApplicationController>.inst.ActualFont;
        // The name comes from this component's packId field, not from pi.packId.
        packName.text = Singleton<LevelSerialization>.inst.GetPackName(packId);
        if (Singleton<LevelSerialization>.inst.IsPackLocked(packId))
        {
            background.sprite = packLocked;
        } else
        {
            background.sprite = packUnlocked;
        }
    }

    public void ShowPack()
    {
        if(Singleton<LevelSerialization>.inst.IsPackLocked(packId))
        {
            if(pack.packId == Singleton<LevelSerialization>.inst.AdvancedPack.packId)
            {
                Singleton<PackAvaliblePopUp>.inst.ShowLocked(pack);
                return;
            } else if(pack.packId == Singleton<LevelSerialization>.inst.MasterPack.packId)
            {
                // The master pack opens once PlayVideosCount reaches the build's required count,
                // which records the unlock and falls through. Locked packs other than advanced and
                // master open without a gate.
                if (Singleton<PlayerProgressManager>.inst.PlayVideosCount < Singleton<BuildTypeSettings>.inst.UnlockMasterPackAdCount) {
                    Singleton<PackAvaliblePopUp>.inst.ShowLocked(pack);
                    return;   
                } else {
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                }
            }
        }
        // currentPack must be set before ShowView, since LevelsMenuView.Show falls back to the
        // packs menu when it is null.
        if(Singleton<LevelsMenuView>.inst.currentPack == null || Singleton<LevelsMenuView>.inst.currentPack.packId != pack.packId )
        {
            Singleton<LevelsMenuView>.inst.InitByPack(pack);
        }
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ViewManager>.inst.ShowView(Singleton<LevelsMenuView>.inst);
    }
}
