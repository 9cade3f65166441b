/*
 * Holds fixed text colours as shared read-only values. Each is built once from three RGB floats,
 * so its alpha is left at Unity's default of one.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// フォントカラー定義
    /// </summary>
    public static class FontColor
    {
        public static readonly Color black = new Color(0.20392157f, 0.17254902f, 0.17254902f);
        public static readonly Color red = new Color(1f, 0.05882353f, 0f);
        public static readonly Color green = new Color(0f, 0.6f, 0.26666668f);
        public static readonly Color gray = new Color(0.49803922f, 0.49803922f, 0.45882353f);
    }
}
