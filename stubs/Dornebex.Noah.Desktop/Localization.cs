// Plain stand-in for the desktop host: only the members that the plug-in calls.
namespace Dornebex.Noah.Desktop.Localization
{
    public static class TranslationManager
    {
        /// <summary>
        /// The stand-in holds no translations: every key is given back as its own text.
        /// </summary>
        public static string GetString(string key, object[] args = null, string module = null)
        {
            return key;
        }
    }
}
