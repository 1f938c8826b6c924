/*
 * Explicit codes 0 to 4 tag picture upload and delete actions in logs.
 */
namespace TelriDor.Web.Core.PictureManager
{
    public enum LogAction
    {
        UploadToDB = 0,

        UploadToFolder = 1,

        UploadToCloud = 2,

        DeleteFromBatch = 3,

        DeleteFromBase = 4
    }
}
