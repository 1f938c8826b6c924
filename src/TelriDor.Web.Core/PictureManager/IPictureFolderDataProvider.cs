/*
 * Queries picture folders by a QueryFolderDto and returns the rows as a DataTable.
 */
using System.Data;

namespace TelriDor.Web.Core.PictureManager
{
    public interface IPictureFolderDataProvider
    {
        DataTable Query(QueryFolderDto dto);
    }
}
