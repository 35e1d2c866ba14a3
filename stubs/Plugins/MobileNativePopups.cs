// Stand-in for TheNextFlow's MobileNativePopups: prints the alert on one line, then acts as if its button was pressed.
using System;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        public static void OpenAlertDialog(string title, string message, string accept, Action onAccept)
        {
            Console.WriteLine("[alert] " + title + " | " + message.Replace("\r", "").Replace('\n', ' ') + " | " + accept);
            onAccept?.Invoke();
        }
    }
}
