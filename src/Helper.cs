public class Helper
{
    public static string EscapLng(string text)
    {
        return text;
    }
}
