// Stand-in for the AndroidNativePopups plug-in (not the plug-in itself): an alert is printed with its
// buttons, and their callbacks are kept until the start program's "dialog N" presses one.
using System;

namespace TheNextFlow.UnityPlugins
{
    public static class AndroidNativePopups
    {
        // The open alert's callbacks in button order; null when none is open.
        public static Action[] callbacks;

        public static void OpenAlertDialog(string title, string message, string ok, Action onOk)
        {
            Open(title, message, new[] { ok }, new[] { onOk });
        }

        public static void OpenAlertDialog(string title, string message, string positive, string negative, string neutral,
                                           Action onPositive, Action onNegative, Action onNeutral)
        {
            Open(title, message, new[] { positive, negative, neutral }, new[] { onPositive, onNegative, onNeutral });
        }

        private static void Open(string title, string message, string[] buttons, Action[] actions)
        {
            Console.WriteLine("alert: " + title + " / " + message + " [" + string.Join("] [", buttons) + "]");
            callbacks = actions;
        }
    }
}
