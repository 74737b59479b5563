/*
 * Base class for on/off switches. Subclasses supply how the state is read, written and observed,
 * and this class draws a foreground knob at x -10 when on or -90 when off, keeping its y. A click
 * only writes the negated state; the knob moves later, when the subclass's change event calls
 * OnStateChanged, which animates over 0.15 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ToggleButton : MonoBehaviour, IEventSystemHandler
{
    private const float buttonSwitchSpeed = 0.15f;
    public Image foreground;
    public Text onText;
    public Text offText;
    public Image background;
    private const float posOff = -90f;
    private const float posOn = -10f;

    public abstract bool GetState();

    protected abstract void SetState(bool value);

    protected abstract void SubscribeStateChangedEvent();

    public void OnMouseClick()
    {
        // The second argument is whether this toggle is a SoundButton.
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick, this is SoundButton);
        SetState(!GetState());
    }

    private void Start()
    {
        // The knob is placed without animation first, before the labels are localized and the
        // change event is subscribed.
        SetVisualState(false);
        if (background == null)
        {
            background = GetComponent<Image>();
        }

        onText.font = Singleton<ApplicationController>.inst.ActualFont;
        onText.text = Localization.GetText("util_on");
        onText.color = Color.white;

        offText.font = Singleton<ApplicationController>.inst.ActualFont;
        offText.text = Localization.GetText("util_off");

        SubscribeStateChangedEvent();
    }

    protected void OnStateChanged()
    {
        SetVisualState(true);
    }

    private void SetVisualState(bool animate = true)
    {
        Vector2 newPos;
        if (GetState())
        {
            newPos = new Vector2(posOn, foreground.rectTransform.anchoredPosition.y);
        }
        else
        {
            newPos = new Vector2(posOff, foreground.rectTransform.anchoredPosition.y);
        }
        if (animate)
        {
            LeanTween.move(foreground.rectTransform, newPos, buttonSwitchSpeed);
        }
        else
        {
            foreground.rectTransform.anchoredPosition = newPos;
        }
    }
}
