/*
 * Contract for a base-info Excel importer: LoadVerify turns a DataTable and its column definitions
 * into hash objects, SaveExcelData saves them and returns per-row results, and AfterLoad runs
 * post-import handling.
 */
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public interface  IExcelTransfer
    {

        List<ResultData> SaveExcelData(List<IHashObject> excelData);
        List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns);

        /// <summary>
        /// 导入后处理
        /// </summary>
        void AfterLoad();
    }
}
