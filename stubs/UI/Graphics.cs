// Stand-in for the UnityEngine engine's UI graphics: Graphic, Image, Text and their helpers (not the engine itself).
// Nothing is drawn: the components keep their state, and Text estimates its best-fit size from its rect and text.
using System;
using System.Linq;

namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        private Material material_;
        private static Material defaultMaterial_;
        private CanvasRenderer canvasRenderer_;

        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public CanvasRenderer canvasRenderer { get { return canvasRenderer_ ?? (canvasRenderer_ = new CanvasRenderer()); } }

        public Material material
        {
            get { return material_ ?? defaultMaterial_ ?? (defaultMaterial_ = new Material((Shader)null)); }
            set { material_ = value; }
        }

        // Fades the rendered alpha (kept apart from color.a, as the engine does) over duration seconds.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            float from = r.GetAlpha();
            LTDescr t = LeanTween.Add(LTDescr.Kind.CrossFade, this, gameObject, duration, e => r.SetAlpha(from + (alpha - from) * e));
            if (duration <= 0f)
            {
                r.SetAlpha(alpha);
                t.done = true;
            }
        }
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public partial class Text : MaskableGraphic
    {
        private TextGenerator generator;

        public string text = "";
        public Font font;
        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;

        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator { owner = this }); } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { generationExtents = extents, fontSize = fontSize, resizeTextMinSize = resizeTextMinSize, resizeTextMaxSize = resizeTextMaxSize };
        }

        // A character is taken as 0.55 of the font size wide and a line as 1.15 of it high.
        internal int BestFitSize()
        {
            Vector2 size = rectTransform.rect.size;
            string[] lines = (text ?? "").Split('\n');
            for (int f = resizeTextMaxSize; f > resizeTextMinSize; f--)
            {
                int perLine = Math.Max(1, (int)(size.x / (f * 0.55f)));
                int count = lines.Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
                if (count * f * 1.15f <= size.y)
                    return f;
            }
            return resizeTextMinSize;
        }
    }

    // What the last layout of a Text gave, in canvas-scaled pixels.
    public partial class TextGenerator
    {
        internal Text owner;

        public int fontSizeUsedForBestFit
        {
            get
            {
                Canvas canvas = owner.GetComponentInParent<Canvas>();
                float scale = canvas != null ? canvas.scaleFactor : 1f;
                return (int)((owner.resizeTextForBestFit ? owner.BestFitSize() : owner.fontSize) * scale);
            }
        }
    }

    public partial struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public int fontSize;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
    }

    public partial class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
}

namespace UnityEngine
{
    public partial class CanvasRenderer
    {
        private float alpha = 1f;

        public float GetAlpha() { return alpha; }

        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }

    public partial class Canvas : MonoBehaviour
    {
        public float scaleFactor = 1f;

        // Layout is computed when read here, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public partial class CanvasGroup : MonoBehaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    // Screen points are the world UI positions' x and y: the host lays the canvas out in screen pixels.
    public static partial class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
