namespace Galbenia.Web.Themes
{
    /// <summary>
    /// The program's skin provider, if it sets one.
    /// </summary>
    public static class ThemeManager
    {
        public static ISkinProvider ISkinProvider { get; set; }
    }
}
