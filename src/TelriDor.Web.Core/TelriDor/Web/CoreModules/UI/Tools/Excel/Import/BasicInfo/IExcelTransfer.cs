/*
 * LoadVerify turns a DataTable and column list into hash objects, the same list type SaveExcelData
 * accepts and answers with ResultData entries; AfterLoad takes nothing.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo {

    public interface IExcelTransfer {

        /// <summary>
        /// 保存导入数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        List<ResultData> SaveExcelData(List<IHashObject> excelData);

        List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns);

        void AfterLoad();
    }
}
