/*
 * Draws formatted debug labels through IMGUI with one shared style; calls are compiled away unless
 * TB_DEBUG or TB_RELEASE is defined, and nothing is drawn while _active is false.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>デバッグ用IMGUI表示</summary>
public static class CustomIMGUI
{
    /// <summary>標準フォントサイズ</summary>
    public const int DEFAULT_FONT_SIZE = 12;

    /// <summary>表示するかどうか</summary>
    public static bool _active = false;

    /// <summary>GUI用スタイル</summary>
    public static GUIStyle _guiStyle = new GUIStyle();

    /// <summary>ラベル表示</summary>
    [Conditional("TB_DEBUG")]
    [Conditional("TB_RELEASE")]
    public static void Label(float x, float y, int fontSize, string fmt, params string[] msgs)
    {
        if (!_active)
        {
            return;
        }
        _guiStyle.fontSize = fontSize;
        _guiStyle.normal.textColor = Color.white;
        string text = string.Format(fmt, (object[])msgs);
        // Width is estimated as fontSize per character, e.g. size 12 with "abc" gives a 36 by 12
        // rect.
        GUI.Label(new Rect(x, y, (float)(fontSize * text.Length), (float)fontSize), text, _guiStyle);
    }
}
