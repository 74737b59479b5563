// Stand-in for the UnityEngine engine's UI controls: Selectable, Button, InputField, ScrollRect (not the engine itself).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public partial class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
        public Graphic targetGraphic;

        // Without a target graphic set, the Image on the same object (the engine sets it so when the control is made).
        public Image image
        {
            get { return (targetGraphic != null ? targetGraphic : GetComponent<Graphic>()) as Image; }
            set { targetGraphic = value; }
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public partial class InputField : Selectable
    {
        public string text = "";
        public Text textComponent;
    }

    public partial class ScrollRect : MonoBehaviour
    {
        private float vertical = 1f;

        public RectTransform content;

        // 1 shows the content's top, 0 its bottom: the content moves up by the part that does not fit its parent.
        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set
            {
                vertical = value;
                RectTransform view = content != null ? content.parent as RectTransform : null;
                if (view == null)
                    return;
                float hidden = Mathf.Max(0f, content.rect.height - view.rect.height);
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1f - value) * hidden);
            }
        }
    }
}
