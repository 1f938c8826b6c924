/*
 * Imports product category rows from Excel by calling the Gp_ImportCaregory stored procedure once
 * for each error-free row. Each call passes the parent code, code, name and comment, plus the
 * import and drop modes from the constructor. Rows that already carry an ErrMsg skip the database,
 * and every row produces one ResultData with ReturnID 0 on success or -2 with a message on
 * failure. AfterLoad does nothing here.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 系统商品类别导入对象
    /// </summary>
    public class PtypeCategoryImport : BaseExcelTransfer, IExcelTransfer
    {
        int importmode;
        int dropmode;
        /// <summary>
        /// 构造方法
        /// </summary> 
        public PtypeCategoryImport(String connectionString, int importmode, int dropmode)
            : base(connectionString, "-1")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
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
            var rowid = 0;
            using (IDbContext = DbContextFacotry.Create())
            {
                foreach (var item in excelData)
                {
                    // Unlike the brand import, the raw row is used directly: no custom-data step
                    // and no extra field checks run before the procedure.
                    var errMsg = item.GetValue<String>("ErrMsg", string.Empty);
                    int returnID = string.IsNullOrEmpty(errMsg) ? 0 : -2;
                    try
                    {
                        var parameters = new SqlDbParameters();
                        // Same ErrMsg test as above, read again from the row; a pre-flagged row
                        // skips this block and keeps ReturnID -2.
                        if (string.IsNullOrEmpty(item.GetValue<String>("ErrMsg", string.Empty)))
                        {

                            // The parent code is read from FUserCode; missing cells become empty
                            // strings, and FullName defaults to "0".
                            parameters.Add("@FUserCode", item.GetValue<String>("FUserCode", ""));
                            parameters.Add("@UserCode", item.GetValue<String>("UserCode", ""));
                            parameters.Add("@FullName", item.GetValue<String>("FullName", "0"));
                            parameters.Add("@Comment", item.GetValue<String>("Comment", ""));

                            parameters.Add("@ImportMode", importmode);
                            parameters.Add("@DropMode", dropmode);

                            parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);

                            IDbContext.Execute("Gp_ImportCaregory", parameters,
                          IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                            errMsg = parameters.Get<string>("@ErrMsg");
                            // A non-empty output message from the procedure marks the row failed
                            // and adds the shared failure prefix.
                            if (!string.IsNullOrEmpty(errMsg)) { errMsg = "导入失败：" + errMsg; returnID = -2; }
                        }
                    }
                    catch (Exception ex)
                    {

                        errMsg = "导入失败：" + ex.Message;
                        returnID = -2;
                    }
                    finally
                    {
                        // Runs on success, rejection and caught exception alike, so the result
                        // list lines up one-to-one with excelData by zero-based RowID.
                        result.Add(new ResultData() { RowID = rowid, ReturnID = returnID, ErrMsg = errMsg });
                        rowid++;
                    }
                }
            }
            return result;
        }
    }
}
