/*
 * Displays a treasure's localized name, description and sprite. Rubbing is enabled on the popup
 * only for one configured treasure. When CircleView is active, Back hands control to it instead of
 * hiding this popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureInfoPopup : Singleton<TreasureInfoPopup>, IPopup
{
    const int JA_NEW_LINE = 19;
    public Text treasureNameText;
    public Image treasureImage;
    public Text descriptionText;

    public void Popup(Treasure treasure)
    {
        treasureNameText.font = ApplicationController.inst.ActualFont;
        treasureNameText.text = Localization.GetText(treasure.titleId);
        descriptionText.font = ApplicationController.inst.ActualFont;
        string description = Localization.GetText(treasure.descriptionId);
        if (ApplicationController.inst.IsJaLocale)
        {
            // For Japanese, a newline is inserted every 19 positions, and each inserted character
            // shifts the later text. For a 40-character description, the first line has 19
            // characters and each later line has 18.
            for (int i = JA_NEW_LINE; i < description.Length; i += JA_NEW_LINE)
            {
                description = description.Insert(i, "\n");
            }
        }
        descriptionText.text = description;
        treasureImage.sprite = treasure.GetTreasureSprite();

        // Needs a RubDetector on the same object, because GetComponent returns null otherwise. The
        // detector is enabled only when the treasure id equals CircleLaunchTreasureId.
        gameObject.GetComponent<RubDetector>().enabled = treasure.treasuryId == BuildTypeSettings.inst.CircleLaunchTreasureId;
        ViewManager.inst.ShowPopup(this);
    }

    public void Close()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    #region IPopup implementation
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
        if (CircleView.inst.isActive()) {
            CircleView.inst.Back ();
        }
        else {
            ViewManager.inst.HidePopup(this);
        }
    }
    #endregion
}
