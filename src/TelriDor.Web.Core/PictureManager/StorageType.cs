/*
 * Three picture storage targets numbered 0 to 2; default(StorageType) is PicToDatabase.
 */
namespace TelriDor.Web.Core.PictureManager
{
    public enum StorageType
    {
        PicToDatabase = 0,

        PicToServerFile = 1,

        PicToBravaDor = 2
    }
}
