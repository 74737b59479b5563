/*
 * Shows the pre-boss popup. Awake fills its header, message, attention and button labels with
 * localized text in the app font. Popup shows the treasure tied to the level, then asks
 * ViewManager to display the popup. Play only closes it. Skip plays a click, calls
 * Jallaren.Instance.PlayVideos(null, null) and goes through Back, which closes the popup and
 * starts GameView's next game.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class BossStartPopup : Singleton<BossStartPopup>, IPopup
{
    public Text skipText;
    public Text playText;
    public Text headerText;
    public Text headerMessageText;
    public Text treasureNameText;
    public Image treasureImage;

    public Text attentionText;

    private LevelListItemInfo level;

    void Awake()
    {
        headerText.font = Singleton<ApplicationController>.inst.ActualFont;
        headerText.text = Localization.GetText("game_boss_boss");
        headerMessageText.font = Singleton<ApplicationController>.inst.ActualFont;
        headerMessageText.text = Localization.GetText("game_boss_message");

        attentionText.font = Singleton<ApplicationController>.inst.ActualFont;
        attentionText.text = Localization.GetText("game_boss_attention");

        skipText.font = Singleton<ApplicationController>.inst.ActualFont;
        skipText.text = Localization.GetText("game_boss_skip");
        playText.font = Singleton<ApplicationController>.inst.ActualFont;
        playText.text = Localization.GetText("game_boss_play");
    }

    public void Popup(LevelListItemInfo level)
    {
        this.level = level;
        // When no treasure matches the level title, the name text and image keep whatever an
        // earlier call of Popup put there.
        var treasure = Singleton<TreasuryController>.inst.FindTreasureForLevel(level.title);
        if(treasure != null)
        {
            treasureNameText.font = Singleton<ApplicationController>.inst.ActualFont;
            treasureNameText.text = Localization.GetText(treasure.titleId);
            treasureImage.sprite = treasure.GetTreasureSprite(false);
        }
        Singleton<ViewManager>.inst.ShowPopup(this);
    }

    public void Skip()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Jallaren.Instance.PlayVideos(null, null);
        Back();
    }

    public void Play() {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        // Closes the popup only; unlike Skip or Back, no next game is started.
        Singleton<ViewManager>.inst.HidePopup(this);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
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
        Singleton<ViewManager>.inst.HidePopup(this);
        Singleton<GameView>.inst.StartNextGame();
    }
}
