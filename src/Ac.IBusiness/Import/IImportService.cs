/*
 * Contract that runs an Excel import of the given type and returns the imported rows in ObjResult.
 */
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using System.Collections.Generic;

namespace Ac.IBusiness.Import
{
    public interface IImportService
    {
        ObjResult<List<ImportExportBase>> Import(ExcelImportType importType);
    }
}
