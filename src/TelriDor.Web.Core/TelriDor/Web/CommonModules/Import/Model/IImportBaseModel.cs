/*
 * Import row model holding a row id, result text, error message and the bill type the row belongs
 * to.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Import.Model
{
    public interface IImportBaseModel
    {
        int RowId { get; set; }
        string Result { get; set; }
        string ErrMsg { get; set; }
        BillType BillType { get; set; }


    }
}
