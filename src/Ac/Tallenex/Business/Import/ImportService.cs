/*
 * Picks an import handler from the numeric value of the requested import type and runs it: 1 to
 * 200 use NormalImport, 201 to 400 use BillImport, 401 uses FinanceInitImport, and any other value
 * throws. The handler's ExecuteImport result is returned as is.
 */
using Tallenex.Model;
using System;
using System.Collections.Generic;
using Tallenex.Business.Import.Special;
using Ac.IBusiness.Import;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Business.Import.Base;

namespace Tallenex.Business.Import
{
    /// <summary>
    /// 导入 模板
    /// </summary>
    public class ImportService : IImportService
    {
        public ObjResult<List<ImportExportBase>> Import(ExcelImportType importType)
        {
            int i = (int)importType;
            BaseImport service;
            if (1 <= i && i <= 200)
            {
                service = new NormalImport(importType);
            }
            else if (201 <= i && i <= 400)
            {
                service = new BillImport(importType);
            }
            else if (i == 401)
            {
                service = new FinanceInitImport();
            }
            else { throw new Exception($"未匹配到导入类型 {importType.ToString()}"); }
            return service.ExecuteImport();
        }
    }
}
