/*
 * Front door for picture handling: upload, delete by id list, queries returning DataTables, and
 * batch delete or relation setting driven by a PictureDto. DeletePicture differs from the rest
 * because it takes ids as strings, a storeType int and a flag for deleting the picture relation.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.PictureManager
{
    public interface IPictureManager
    {
        ResultOutput<PictureResultSet> UpLoad(List<PictureDto> dtos);

        ResultOutput<List<PictureResult>> DelFilesById(int[] Id);

        System.Data.DataTable GetImgList(int baseID, string type);

        System.Data.DataTable GetPictures(PictureDto dto);

        ResultOutput BatchDeletePicture(PictureDto dto);

        ResultOutput DeletePicture(string picid, string folderid, int storeType, int baseID, bool DeletePictureRelation);

        ResultOutput BatchSetPictureRelative(PictureDto dto);
    }
}
