// Stand-in for Acr.UserDialogs, which NuGet does not serve here: each call writes one line to
// standard output, so that a run shows what a user would see.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Console.WriteLine("[loading] " + title);
        }

        public void HideLoading()
        {
            Console.WriteLine("[loading done]");
        }

        public void ShowError(string text, int timeoutMillis)
        {
            Console.WriteLine("[error] " + text);
        }

        public void ShowSuccess(string text, int timeoutMillis)
        {
            Console.WriteLine("[success] " + text);
        }
    }
}
