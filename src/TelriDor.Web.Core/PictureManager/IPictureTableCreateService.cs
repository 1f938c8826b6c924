/*
 * Internal service that picks table names for an upload count and creates a named table for a
 * given insert count.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.PictureManager
{
    interface IPictureTableCreateService
    {
        List<PictureTableEntity> GetTableName(int uploadCount);

        PictureTableEntity CreateTable(string tbName, int insertCount);
    }
}
