/*
 * Folder maintenance for pictures. Edit and Add return the entity inside a ResultOutput, both
 * deletes take a DelFolderDto and return a ResultInfo, and GetFolder returns the folders as a
 * DataTable.
 */
namespace TelriDor.Web.Core.PictureManager
{
    public interface IPictureFolderMangaer
    {
        ResultOutput<PictureFolderEntity> Edit(PictureFolderEntity entity);

        ResultOutput<PictureFolderEntity> Add(PictureFolderEntity entity);

        ResultInfo DelFolderByKey(DelFolderDto folderKey);

        ResultInfo DelFolderByID(DelFolderDto folderId);

        System.Data.DataTable GetFolder();
    }
}
