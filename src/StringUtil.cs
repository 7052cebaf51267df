/// <summary>
/// Formats a key by removing dashes and inserting one after each four characters, up to three; e.g.
/// "ABCDEFGHIJ" becomes "ABCD-EFGH-IJ".
/// </summary>
public static class StringUtil {

    public static string FormatKey(string input)
    {
        string n = input;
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

        return n;
    }
}
