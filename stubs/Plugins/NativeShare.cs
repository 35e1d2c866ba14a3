// Stand-in for the NativeShare plugin: prints the text that the phone's share sheet would send.
using System;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Console.WriteLine("[share] " + body.Replace("\r", "").Replace('\n', ' '));
    }
}
