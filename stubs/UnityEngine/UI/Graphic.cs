// Stand-in for the Unity engine (not rebuilt here): UI graphics (Text, Image, RawImage) and the fixed text metric.
using System;
using System.Linq;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { fontSize = m_FontSize, generationExtents = extents };

        internal override string Show() => m_Text;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        /// <summary>
        /// Widths here use a fixed half font size per character, not a font's glyphs as in Unity:
        /// "abc" at size 14 gives 21.
        /// </summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings) =>
            (str ?? "").Split('\n').Max(line => line.Length) * settings.fontSize / 2f;

        /// <summary>
        /// Lines wrap after floor(width / (fontSize / 2)) characters and each line is round(1.2 ×
        /// fontSize) tall, with no font metrics.
        /// </summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float width = settings.generationExtents.x;
            double perLine = width > 0 ? Math.Max(1, Math.Floor(width / (settings.fontSize / 2f))) : double.PositiveInfinity;
            int lines = (str ?? "").Split('\n').Sum(line => Math.Max(1, (int)Math.Ceiling(line.Length / perLine)));
            return lines * (float)Math.Round(settings.fontSize * 1.2);
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        internal override string Show() =>
            $"sprite {(m_Sprite ? m_Sprite.name : "none")}, color {color}, {(enabled ? "enabled" : "disabled")}" +
            (m_FillAmount < 1 ? $", fill {m_FillAmount:0.##}" : "");
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }

        internal override string Show() => m_Texture ? $"{m_Texture.width}x{m_Texture.height}" : "none";
    }
}
