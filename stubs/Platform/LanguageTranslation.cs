// Stand-in for the toolkit's language translation (Torrimex.Toolkit.LanguageTranslation.LT): looks up the text
// shown for a key. No language table ships, so the text is the key itself.
namespace Torrimex.Toolkit.LanguageTranslation
{
    /// <summary>
    /// Translates user interface text keys.
    /// </summary>
    public static class LT
    {
        /// <summary>
        /// The text for the key: with no language table, the key's own text.
        /// </summary>
        public static string Get(string key)
        {
            return key;
        }
    }
}
