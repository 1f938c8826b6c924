/*
 * Imports product unit-of-measure rows from Excel by calling the Gp_ImportPtypeUnit stored
 * procedure once for each error-free row. Each call passes the code, name and comment plus the
 * constructor's import and drop modes. It follows the same per-row pattern as the category import
 * but sends no parent code. Each input row yields one ResultData: 0 for success, or -2 with a
 * message for failure.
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
    /// 系统商品计量单位导入对象
    /// </summary>
    public class PtypeUnitImport : BaseExcelTransfer, IExcelTransfer
    {
        int importmode;
        int dropmode;
        /// <summary>
        /// 构造方法
        /// </summary> 
        public PtypeUnitImport(String connectionString, int importmode, int dropmode)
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
            // A single context serves the whole batch, and each call passes its Transaction.
            using (IDbContext = DbContextFacotry.Create())
            {
                foreach (var item in excelData)
                {
                    var errMsg = item.GetValue<String>("ErrMsg", string.Empty);
                    int returnID = string.IsNullOrEmpty(errMsg) ? 0 : -2;
                    try
                    {
                        // Only rows without an ErrMsg reach the database, and a fresh parameter
                        // set is built for each such row.
                        if (string.IsNullOrEmpty(item.GetValue<String>("ErrMsg", string.Empty)))
                        {
                            var parameters = new SqlDbParameters();

                            parameters.Add("@UserCode", item.GetValue<String>("UserCode", ""));
                            // FullName falls back to "0" when missing; the other fields fall back
                            // to empty strings.
                            parameters.Add("@FullName", item.GetValue<String>("FullName", "0"));
                            parameters.Add("@Comment", item.GetValue<String>("Comment", ""));

                            parameters.Add("@ImportMode", importmode);
                            parameters.Add("@DropMode", dropmode);

                            parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);

                            IDbContext.Execute("Gp_ImportPtypeUnit", parameters,
                          IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                            errMsg = parameters.Get<string>("@ErrMsg");
                            // When the procedure's output message is non-empty, it overrides the
                            // success state set earlier and gets the failure prefix.
                            if (!string.IsNullOrEmpty(errMsg)) { errMsg = "导入失败：" + errMsg; returnID = -2; }
                        }
                    }
                    catch (Exception ex)
                    {

                        // An exception fails only this row; the loop carries on, and finally still
                        // records the result.
                        errMsg = "导入失败：" + ex.Message;
                        returnID = -2;
                    }
                    finally
                    {
                        result.Add(new ResultData() { RowID = rowid, ReturnID = returnID, ErrMsg = errMsg });
                        rowid++;
                    }
                }
            }
            return result;
        }
    }
}
