using System.Collections.Concurrent;

namespace Galbenia.Web.Themes
{
    /// <summary>
    /// The program's skin provider, if it sets one, and the skins it registers by name.
    /// </summary>
    public static class ThemeManager
    {
        public static ISkinProvider ISkinProvider { get; set; }

        /// <summary>
        /// Skin name to its folder (under the content root, or inside the skin's assembly).
        /// </summary>
        public static ConcurrentDictionary<string, string> ThemePaths { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Skin name to the assembly that carries its files, for skins registered from an assembly.
        /// </summary>
        public static ConcurrentDictionary<string, string> ThemeAssemblies { get; } = new ConcurrentDictionary<string, string>();

        public static void RegisterFloderTheme(string themeName, string folder)
        {
            ThemePaths[themeName] = folder;
            ThemeAssemblies.TryRemove(themeName, out string assembly);
        }

        public static void RegisterAssemblyTheme(string themeName, string path, string assemblyFile)
        {
            ThemePaths[themeName] = path;
            ThemeAssemblies[themeName] = assemblyFile;
        }
    }
}
