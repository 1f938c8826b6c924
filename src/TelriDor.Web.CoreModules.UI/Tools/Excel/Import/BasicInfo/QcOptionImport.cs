/*
 * Imports quality-check option rows. SaveExcelData copies each sheet row, including any pre-check
 * error text, into a DataTable numbered by position. It passes that table, the info, drop and
 * import mode options and the operator id to GP_QcOption_Import inside one transaction. The
 * per-row results come back from the procedure, and any exception rolls the transaction back and
 * is rethrown.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class QcOptionImport : BaseExcelTransfer, IExcelTransfer
    {
        private readonly int infomode;
        private readonly string _configModule;
        private int importmode;
        private int dropmode;
        public QcOptionImport(string connectionString, int importmode, int dropmode, int infomode)
            : base(connectionString, "-1")
        {
            this.infomode = infomode;
            this._configModule = configModule;
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        public void AfterLoad()
        {

        }

        public List<IHashObject> LoadVerify(DataTable excelData, List<Excel.Column> columns)
        {
            var dbContext = this.DataPreCheck(excelData, columns);
            return ExcelDataConvert.DataTabelToList(excelData);
        }

        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            string[] columnNames = new string[] {
                "rowid", "PtypeInfo", "PQSComment", "QcItemInfo", "Remarks", "error"
            };

            DataTable table = new DataTable();
            foreach (var columnname in columnNames)
            {
                DataColumn column = new DataColumn(columnname);
                table.Columns.Add(column);
            }
            for (int i = 0; i < excelData.Count; i++)
            {
                var hashobj = excelData[i];
                DataRow row = table.NewRow();
                // rowid is the zero-based position of the row in excelData.
                row["rowid"] = i;
                row["PtypeInfo"] = hashobj.GetValue<string>("PtypeInfo", "");
                row["PQSComment"] = hashobj.GetValue<string>("PQSComment", "");
                row["QcItemInfo"] = hashobj.GetValue<string>("QcItemInfo", "");
                row["Remarks"] = hashobj.GetValue<string>("Remarks", "");
                // Rows that failed the pre-check are still sent, with their message in the error
                // column instead of being filtered out here.
                row["error"] = hashobj.GetValue<string>("ErrMsg", "");
                table.Rows.Add(row);
            }

            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                // Commit runs only after the procedure returns, so a failure leaves none of the
                // import applied.
                this.IDbContext.BeginTransaction();
                try
                {
                    #region 存储过程验证检测
                    // 设置存储过程验证执行参数
                    var parm = new SqlDbParameters();
                    parm.Add("@infomode", infomode); //型号启用选项
                    parm.Add("@dropmode", dropmode); //问题点启用选项
                    parm.Add("@importmode", importmode); //导入方式
                    parm.Add("@operatorid", SessionManager.EID); //操作员
                    parm.Add("@TB_QcOption_base", table); //导入表格
                    // 调用存储过程
                    var Res = IDbContext.Query<ResultData>("GP_QcOption_Import", parm, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    this.IDbContext.Commit();
                    // The result rows from the procedure are copied into a new list and returned
                    // unchanged.
                    return new List<ResultData>(Res);
                    #endregion
                }
                catch (System.Exception exc)
                {
                    this.IDbContext.Rollback();
                    throw exc;
                }
            }
        }
    }
}
