/*
 * Draws one level tile in the levels grid. Fill caches the level and pack, then picks the
 * background from completion and boss status, shows the right lock overlay when the level isn't
 * playable, and sets the label. ReFill repeats this with the cached data. PlayLevel starts the
 * level in GameView only when it is playable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelView : MonoBehaviour
{
    public Text label;
    public Image background;
    public Image levelClosedImage;
    public Image levelBossClosedImage;
    private LevelListItemInfo levelInfo;
    private PackInfo packInfo;

    public Sprite levelAvalibleSprite;
    public Sprite levelCompleatedSprite;
    public Sprite advancedLevelCompletedSprite;
    public Sprite bossLevelCompletedSprite;

    /// <summary>
    /// Set by every Fill from saved progress; LevelsMenuView reads it to find the next uncompleted
    /// tile.
    /// </summary>
    public bool compleated;

    public LevelListItemInfo GetLevelItemInfo()
    {
        return levelInfo;
    }

    public void ReFill()
    {
        Fill(levelInfo, packInfo);
    }

    public void Fill(LevelListItemInfo levelListItemInfo, PackInfo pack)
    {
        label.font = Singleton<ApplicationController>.inst.ActualFont;
        levelInfo = levelListItemInfo;
        packInfo = pack;
        // A level is playable when progress allows it or the build unlocks every level.
        var availible = Singleton<PlayerProgressManager>.inst.IsLevelAvalible(levelInfo.title, packInfo) || Singleton<BuildTypeSettings>.inst.LevelsUnlocked;
        compleated = Singleton<PlayerProgressManager>.inst.IsLevelCompleted(levelInfo.title);
        if (compleated)
        {
            if (levelInfo.boss)
            {
                background.sprite = bossLevelCompletedSprite;
            }
            else
            {
                // Completed regular levels use one sprite in the basic pack and another in any
                // other pack.
                background.sprite = pack.packId == Singleton<LevelSerialization>.inst.BasicPack.packId ? levelCompleatedSprite : advancedLevelCompletedSprite;
            }
        }
        else
        {
            if (levelInfo.boss)
            {
                // A boss not yet completed shows its treasure's sprite instead of a generic tile.
                background.sprite = Singleton<TreasuryController>.inst.FindTreasureForLevel(levelInfo.title).GetTreasureSprite(false);
            }
            else
            {
                background.sprite = levelAvalibleSprite;
            }
        }
        if (availible)
        {
            levelClosedImage.enabled = false;
            levelBossClosedImage.enabled = false;
        }
        else
        {
            // A locked level shows exactly one lock: the boss lock for bosses, the plain lock
            // otherwise.
            levelBossClosedImage.enabled = levelInfo.boss;
            levelClosedImage.enabled = !levelBossClosedImage.enabled;
        }

        if (levelInfo.boss)
        {
            label.enabled = false;
        }
        else
        {
            label.enabled = availible;
            // The label is the title minus its first two characters, so titles need at least two;
            // boss tiles and locked tiles show no label.
            label.text = levelListItemInfo.title.Remove(0, 2);
        }
    }

    public void PlayLevel()
    {
        // Availability is checked again on tap, so taps on locked tiles do nothing, not even a
        // click sound.
        if (Singleton<PlayerProgressManager>.inst.IsLevelAvalible(levelInfo.title, packInfo) || Singleton<BuildTypeSettings>.inst.LevelsUnlocked)
        {
            Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
            Singleton<GameView>.inst.StartGame(levelInfo);
        }
    }

    public void ResetState()
    {
    }
}
