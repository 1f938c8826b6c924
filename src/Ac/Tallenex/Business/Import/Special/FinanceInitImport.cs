/*
 * Imports financial opening data from the sheet. It rejects the whole sheet when the currency
 * column is filled on some rows but not on others. Otherwise it imports each UserCode and currency
 * group through its own ImportFinanceInitService and records the outcome on that group's rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ac.Model.System.Excel;
using Ac.Business.Import.Special;
using Ac.IBusiness.Import;
using Ac.Model.Enum;
using Ac.Model.System.Excel.Entity;

namespace Tallenex.Business.Import.Special
{
    /// <summary>
    /// 财务初始化导入
    /// </summary>
    public class FinanceInitImport : Ac.Business.Import.Base.BaseImport
    {
        public FinanceInitImport()
        {
            // importType is passed to every service's Initialization call.
            importType = ExcelImportType.FinanceInit;
        }

        public override ObjResult<List<ImportExportBase>> ExecuteImport()
        {
            List<Ac_Bas_Finance_Init_Import_Dto> list = GetExcelDataList<Ac_Bas_Finance_Init_Import_Dto>();

            //校验外币是同时选择，一列都要填写，要么就全都为空。
            if (list.Count(p => p.CidName != "") > 0)
            {
                // Filled and empty currency cells are mixed, so the error goes on the first row
                // only and nothing is imported.
                if (list.Count(p => p.CidName == "") > 0)
                {
                    list[0].Code = -1;
                    list[0].Message = "币种列要么每一行都要填写，要么就全都为空";
                    return new ObjResult<List<ImportExportBase>>(new List<ImportExportBase>());
                }
            }

            // Each group gets a fresh service, so a failure in one group does not stop the others.
            foreach (var grpItem in list.GroupBy(p => new { k1 = p.UserCode, k2 = p.CidName }))
            {
                string msg = string.Empty;
                var listItem = grpItem.ToList();

                try
                {
                    ImportBase importService = new ImportFinanceInitService();
                    importService.Initialization(listItem, importType);

                    msg = importService.SimpleVerification();
                    // An empty message means success, and Import runs only after verification
                    // passes.
                    if (msg.IsNullOrEmpty())
                    {
                        msg = importService.Import();
                        if (msg.IsNullOrEmpty())
                        {
                            listItem.ForEach(x => x.Message = "导入成功");
                            // continue skips ErrorMessageSet for groups that imported.
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception becomes the group's error text instead of ending the loop.
                    msg = ex.Message;
                }
                ErrorMessageSet(listItem, msg);
            }

            // The returned list is empty; the results are carried on each row's Code and Message.
            return new ObjResult<List<ImportExportBase>>(new List<ImportExportBase>());
        }
    }
}
