// Stand-in for UniClipboard: the clipboard is a text kept in memory.
public static class UniClipboard
{
    static string text = "";
    public static void SetText(string str) => text = str ?? "";
}
