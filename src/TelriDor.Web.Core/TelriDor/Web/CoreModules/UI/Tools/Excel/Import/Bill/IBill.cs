/*
 * Bill import contract with two ways in: a PreCheckAndDataTableToBillList overload fills the bill
 * list from a DataTable, and HashObjectListToBillList fills it from hash objects. ImportBill then
 * imports, and GetBillList and GetResultList expose the bills and the ResultData entries.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill {
    public interface IBill {
        ConfigInfo configInfo { get; set; }

        List<object> GetBillList();

        List<ResultData> GetResultList();

        /// <summary>
        /// This overload takes a plain column list; the other overload takes an XMLConfig plus
        /// material and procedure flags instead.
        /// </summary>
        void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns);

        /// <summary>
        /// 前置检查EXCEL表头，并转换为BillList
        /// </summary>
        /// <param name="excelData">前端上传的表头数据</param>
        /// <param name="config">是前端页面内容</param>
        /// <param name="IsMaterial">是否包含物料字段</param>
        void PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure);

        void HashObjectListToBillList(List<HashObject> billListData);

        /// <summary>
        /// 导入单据信息
        /// </summary>
        void ImportBill();
    }
}
