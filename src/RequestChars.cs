using UnityEngine;

/// <summary>
/// Request font characters to make it support multi-lauguages
/// </summary>

public class RequestChars : MonoBehaviour
{
    public Font font;
    public FontStyle style;
    public string text = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789%^&*\\/+-*(){}[]#@%=¡°.,;:!?‘\"\'“”<>，。；：！？‘’“”《》?？・~~【】()―[] ~ · … 、 。 – 〈 〉 『 』 · 「 」 ＠　＃ ＄ ％＾．＿";

    public int size = 21;

    // Use this for initialization
    void Start()
    {
        // Asks the font to rasterise these characters at this size and style up front so labels
        // can use them without a later texture rebuild.
        if (font != null)
        {
            font.RequestCharactersInTexture(text, size, style);
        }
    }
}
