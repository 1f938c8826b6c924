/*
 * Imports product code assignments from Excel in a single batch rather than row by row.
 * SaveExcelData copies each error-free row into an in-memory table keyed by its zero-based
 * position and records a provisional result for every row. It then sends the whole table to the
 * Gp_ImportPBUsercode stored procedure together with the info model and update type. Rows the
 * procedure reports back with a non-empty message are matched to their results by that position
 * and marked failed.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 系统商品编码导入操作
    /// </summary>
    public class PtypeUserCodeExcelImport : BaseExcelTransfer, IExcelTransfer
    {

        /// <summary>
        /// 基本信息模型 0-1-2-3
        /// </summary>
        protected int infoModel { get; set; }
        /// <summary>
        /// 更新方式
        /// </summary>
        protected int updatetype { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PtypeUserCodeExcelImport(String connectionString, int infoModel, int updatetype = 0)
            : base(connectionString, "-1")
        {
            this.infoModel = infoModel;
            this.updatetype = updatetype;
        }
        /// <summary>
        /// 中间验证完成后
        /// </summary>
        public void AfterLoad()
        {

        }


        /// <summary>
        /// 加载验证
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }

        /// <summary>
        /// 保存EXCEL的数据
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var result = new List<ResultData>();
            // These column names and their order form the table the procedure receives as @table;
            // Num carries each row's index so that returned errors can be mapped back.
            DataTable dt = new DataTable();
            dt.Columns.Add("Num", typeof(int));
            dt.Columns.Add("pinfoname", typeof(string));
            dt.Columns.Add("binfoname", typeof(string));
            dt.Columns.Add("pusercode", typeof(string));
            dt.Columns.Add("pbfullname", typeof(string));
            dt.Columns.Add("pbtype", typeof(string));
            dt.Columns.Add("pbstandard", typeof(string));
            var rowid = 0;
            foreach (var item in excelData)
            {
                var errMsg = item.GetValue<String>("ErrMsg", string.Empty);
                if (string.IsNullOrEmpty(errMsg))
                {
                    DataRow dr = dt.NewRow();
                    dr["Num"] = rowid;
                    // Spreadsheet keys are renamed here: PUserCode goes to pinfoname, BUserCode to
                    // binfoname and SetUserCode to pusercode.
                    dr["pinfoname"] = item.GetValue<String>("PUserCode", "");
                    dr["binfoname"] = item.GetValue<String>("BUserCode", "");
                    dr["pusercode"] = item.GetValue<String>("SetUserCode", "");
                    dr["pbfullname"] = item.GetValue<String>("pbfullname", "");
                    dr["pbtype"] = item.GetValue<String>("pbtype", "");
                    dr["pbstandard"] = item.GetValue<String>("pbstandard", "");
                    dt.Rows.Add(dr);
                }
                // Each row first gets ReturnID 0, or -2 with its existing message; pre-flagged
                // rows never enter the table.
                result.Add(new ResultData() { RowID = rowid, ReturnID = string.IsNullOrEmpty(errMsg) ? 0 : -2, ErrMsg = errMsg });
                rowid++;
            }
        
            using (IDbContext = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                // The procedure is called even when the table has no rows.
                parameters.Add("@table", dt);
                parameters.Add("@infotype", infoModel);
                parameters.Add("@updatetype", updatetype);
                var dtError = IDbContext.QueryDataTable("Gp_ImportPBUsercode", parameters, commandType: CommandType.StoredProcedure);
                //如果有错误的话
                if (dtError != null && dtError.Rows.Count > 0)
                {
                    // Only returned rows with a non-empty mes count as failures; for example, if
                    // rows 0 and 2 were sent and the procedure returns num 2 with a message,
                    // result entry 2 becomes -2 with that text while entry 0 stays 0.
                    foreach (DataRow dr in dtError.Select("mes <> ''"))
                    {
                        var rowid1 = Convert.ToInt32(dr["num"]);
                        var failed = result.Find(v => v.RowID == rowid1);
                        failed.ErrMsg = dr["mes"].ToString();
                        failed.ReturnID = -2;
                    }
                }
                return result;
            }
        }
    }
}
