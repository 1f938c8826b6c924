/*
 * Both values are read once from app settings when the class is first used, falling back to 3000
 * and the default prefix.
 */
using Galbenia.Configuration;

namespace TelriDor.Web.Core.PictureManager
{
    internal static class PictureManagerSettings
    {
        internal static int TableMaxCount = AppSettings.GetInt("TelriDor.Picture.TableMaxCount", 3000);
        internal static string TableDefaultName = AppSettings.GetString("TelriDor.Picture.TableDefaultName", "Dynamic_PictureWithDB");

    }
}
