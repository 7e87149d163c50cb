// Stands in for TextMeshPro (namespace TMPro): text objects keep text, colour, size, style, font and gradient; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only two members; the real flags enum also has Italic, Underline and more.
    /// </summary>
    public enum FontStyles { Normal = 0, Bold = 1 }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_ColorGradient : ScriptableObject
    {
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_fontMaterial;
        [SerializeField] protected TMP_ColorGradient m_fontColorGradientPreset;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        /// <summary>
        /// Returns the stored material, possibly null; TextMeshPro instead hands back a per-object
        /// instance of the font material.
        /// </summary>
        public virtual Material fontMaterial { get { return m_fontMaterial; } set { m_fontMaterial = value; } }
        public TMP_ColorGradient colorGradientPreset { get { return m_fontColorGradientPreset; } set { m_fontColorGradientPreset = value; } }

        /// <summary>No glyphs are measured: an estimate of half the font size per character of the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_text.Split('\n')) if (line.Length > longest) longest = line.Length;
                return longest * m_fontSize * 0.5f;
            }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
