/*
 * Final input filter that strips dashes and puts one after each group of four characters, at most
 * three dashes, and always accepts the result; it follows the same steps as StringUtil.FormatKey.
 */
using AdvancedInputFieldPlugin;

public class KeyPostProcessingFilter : PostProcessingFilter
{
    public override bool ProcessText(string text, out string filteredText)
    {
		string n = text;
        n = n.Replace("-", string.Empty);
        if (n.Length > 3)
        {
            n = n.Insert(4, "-");
        }
        if (n.Length > 8)
        {
            n = n.Insert(9, "-");
        }
        if (n.Length > 13)
        {
            n = n.Insert(14, "-");
        }

		filteredText = n;
        return true;
    }
}
