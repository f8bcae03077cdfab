using System.Text;

public class Helper
{
    /// <summary>
    /// The language text as written carries its escapes: a written \n is a new line, \t a tab and
    /// \\ a backslash. Anything else stays as it is.
    /// </summary>
    public static string EscapLng(string text)
    {
        if (text.IndexOf('\\') < 0)
            return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            char next = i + 1 < text.Length ? text[i + 1] : '\0';
            if (c == '\\' && (next == 'n' || next == 't' || next == '\\'))
            {
                c = next == 'n' ? '\n' : next == 't' ? '\t' : '\\';
                i++;
            }
            sb.Append(c);
        }
        return sb.ToString();
    }
}
