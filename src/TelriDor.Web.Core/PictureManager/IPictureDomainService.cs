/*
 * Internal service that saves picture entities, returning them wrapped in a result, and loads a
 * folder's pictures as a DataTable.
 */
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Core.PictureManager
{
    interface IPictureDomainService
    {
        ResultOutput<List<PictureEntity>> Save(IList<PictureEntity> entity);

        DataTable GetPictures(int FolderID);
    }
}
