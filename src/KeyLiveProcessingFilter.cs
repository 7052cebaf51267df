/*
 * Live input filter that reformats a key while it is typed by delegating to StringUtil.FormatKey,
 * and maps caret positions between the raw and the dashed text.
 */
using UnityEngine;
using UnityEngine.UI;
using AdvancedInputFieldPlugin;

/// <summary>
/// Key live processing filter.
/// </summary>
public class KeyLiveProcessingFilter : LiveProcessingFilter
{

    public override string ProcessText(string text, int caretPosition)
    {
        return StringUtil.FormatKey(text);
    }

    public override int DetermineCaret(string text, string processedText, int processedCaretPosition)
    {
        int discount = 0;

        // Counts the dashes before the processed caret and subtracts them; e.g. caret 6 in
        // "ABCD-EF" has one dash before it, giving raw caret 5.
        for (int i = 0; i < processedCaretPosition; i++)
        {
            char processedLetter = processedText.ToCharArray()[i];
            if (processedLetter == '-')
            {
                discount++;
            }
        }

        return processedCaretPosition - discount;
    }

    public override int DetermineProcessedCaret(string text, int caretPosition, string processedText)
    {
        // Formats only the text before the caret, so its formatted length is the caret position in
        // the dashed text.
        string textBeforeCaret = text.Substring(0, caretPosition);
        string processedBeforeCaret = ProcessText(textBeforeCaret, caretPosition);
        return processedBeforeCaret.Length;
    }
}
