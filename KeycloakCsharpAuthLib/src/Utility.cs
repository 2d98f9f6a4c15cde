using System.Diagnostics;

namespace KeycloakCsharpAuthLib
{
    public static class Utility
    {
        /// <summary>
        /// Opens the address in the user's default browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
