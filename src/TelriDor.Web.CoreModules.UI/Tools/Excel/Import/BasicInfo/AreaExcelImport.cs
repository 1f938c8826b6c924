/*
 * Imports area rows from a spreadsheet. LoadVerify runs the base pre-check over a DataTable and
 * turns it into hash rows. SaveExcelData walks the rows one at a time and hands each row that
 * passes its checks to the Gp_ImportArea stored procedure. AfterLoad deletes Bas_ARType_UserDefine
 * rows whose user-defined columns are all at their default values. Each row gets its own database
 * context and transaction, so one failing row neither stops nor undoes the others. The import and
 * drop modes given to the constructor are sent unchanged with every row, and the IDbContext field
 * is reassigned by every database call, so it holds only the latest context.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 名称：地区导入操作类
    /// </summary>
    public class AreaExcelImport : BaseExcelTransfer, IExcelTransfer
    {
        int importmode, dropmode;

        /// <summary>
        /// configModule defaults to "-1" and is handed to the base constructor along with the
        /// connection string.
        /// </summary>
        public AreaExcelImport(string connectionString, int importmode, int dropmode, string configModule = "-1")
            : base(connectionString, configModule)
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        /// <summary>
        /// 保存Excel导入数据
        /// </summary>
        /// <param name="ExcelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> ExcelData)
        {
            // Builds one ResultData per input row, in input order: RowID is the 0-based position,
            // ReturnID is 0 for success and -2 for failure, and ErrMsg gives the reason. For
            // example, three rows where the second already carries ErrMsg "X" give (0, 0, ""), (1,
            // -2, "X") and (2, 0, "") when the other two import cleanly.
            var returndata = new List<ResultData>();
            int index = 0;
            foreach (var row in ExcelData)
            {
                string errmsg = row.GetValue("ErrMsg", string.Empty);
                // A row that arrives with ErrMsg set starts as failed and keeps that message, and
                // the check below skips all further work for it.
                int retnr = string.IsNullOrEmpty(errmsg) ? 0 : -2;
                try
                {
                    if (string.IsNullOrEmpty(row.GetValue("ErrMsg", string.Empty)))
                    {
                        // CustomDataDeal may report a problem through the ErrMsg of the row it
                        // returns; only an empty message lets the row reach the database.
                        var dealrow = this.CustomDataDeal(row, this.configModule);
                        string emsg = dealrow.GetValue("ErrMsg", string.Empty);

                        #region 数据导入操作

                        if (string.IsNullOrEmpty(emsg))
                        {
                            // ImportAreaInfo is given the original row, and dealrow serves here
                            // only for its ErrMsg.
                            emsg = this.ImportAreaInfo(row);
                        }

                        #endregion

                        if (!string.IsNullOrEmpty(emsg))
                        {
                            errmsg = emsg;
                            retnr = -2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception becomes a failed result for this row instead of ending the
                    // loop, so later rows are still processed.
                    errmsg = "导入失败：" + ex.Message;
                    retnr = -2;
                }
                finally
                {
                    // Runs on every path, so each input row yields exactly one result and index
                    // stays in step with the row's position.
                    var rdata = new ResultData()
                    {
                        RowID = index,
                        ReturnID = retnr,
                        ErrMsg = errmsg
                    };
                    returndata.Add(rdata);
                    index++;
                }
            }
            return returndata;
        }

        /// <summary>
        /// 地区导入
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private string ImportAreaInfo(IHashObject row)
        {
            string result = string.Empty;
            // Opens a fresh context for this row and stores it in the shared IDbContext field, so
            // the transaction below covers this row alone and is disposed when the using block
            // ends.
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                try
                {
                    this.IDbContext.BeginTransaction();
                    // Every text value is trimmed before it is sent, and the spreadsheet keys
                    // costom1 through costom50 map to the procedure parameters @UD1 through @UD50.
                    var parameters = new SqlDbParameters();
                    parameters.Add("@ParentUserCode", row.GetValue<string>("ParentUserCode", "").Trim());/* 上级编码 */
                    parameters.Add("@UserCode", row.GetValue<string>("UserCode", "").Trim());/* 代码 */
                    parameters.Add("@FullName", row.GetValue<string>("FullName", "").Trim());/* 全名 */
                    parameters.Add("@Name", row.GetValue<string>("Name", "").Trim()); /* 名称 */
                    parameters.Add("@Pycode", row.GetValue<string>("Pycode", "").Trim()); /* 简拼 */
                    parameters.Add("@LinkMan", row.GetValue<string>("LinkMan", "").Trim());/* 联系人 */
                    parameters.Add("@Tel", row.GetValue<string>("Tel", "").Trim());/* 联系电话 */
                    parameters.Add("@Comment", row.GetValue<string>("Comment", "").Trim());/* 备注 */
                    parameters.Add("@ImportMode", this.importmode);/* 新增导入模式 */
                    parameters.Add("@DropMode", this.dropmode);/* 删除模式 */
                    parameters.Add("@UD1", row.GetValue<string>("costom1", "").Trim());/* 自定义列别 */
                    parameters.Add("@UD2", row.GetValue<string>("costom2", "").Trim());
                    parameters.Add("@UD3", row.GetValue<string>("costom3", "").Trim());
                    parameters.Add("@UD4", row.GetValue<string>("costom4", "").Trim());
                    parameters.Add("@UD5", row.GetValue<string>("costom5", "").Trim());
                    parameters.Add("@UD6", row.GetValue<string>("costom6", "").Trim());
                    parameters.Add("@UD7", row.GetValue<string>("costom7", "").Trim());
                    parameters.Add("@UD8", row.GetValue<string>("costom8", "").Trim());
                    parameters.Add("@UD9", row.GetValue<string>("costom9", "").Trim());
                    parameters.Add("@UD10", row.GetValue<string>("costom10", "").Trim());
                    parameters.Add("@UD11", row.GetValue<string>("costom11", "").Trim());
                    parameters.Add("@UD12", row.GetValue<string>("costom12", "").Trim());
                    parameters.Add("@UD13", row.GetValue<string>("costom13", "").Trim());
                    parameters.Add("@UD14", row.GetValue<string>("costom14", "").Trim());
                    parameters.Add("@UD15", row.GetValue<string>("costom15", "").Trim());
                    parameters.Add("@UD16", row.GetValue<string>("costom16", "").Trim());
                    parameters.Add("@UD17", row.GetValue<string>("costom17", "").Trim());
                    parameters.Add("@UD18", row.GetValue<string>("costom18", "").Trim());
                    parameters.Add("@UD19", row.GetValue<string>("costom19", "").Trim());
                    parameters.Add("@UD20", row.GetValue<string>("costom20", "").Trim());
                    parameters.Add("@UD21", row.GetValue<string>("costom21", "").Trim());
                    parameters.Add("@UD22", row.GetValue<string>("costom22", "").Trim());
                    parameters.Add("@UD23", row.GetValue<string>("costom23", "").Trim());
                    parameters.Add("@UD24", row.GetValue<string>("costom24", "").Trim());
                    parameters.Add("@UD25", row.GetValue<string>("costom25", "").Trim());
                    parameters.Add("@UD26", row.GetValue<string>("costom26", "").Trim());
                    parameters.Add("@UD27", row.GetValue<string>("costom27", "").Trim());
                    parameters.Add("@UD28", row.GetValue<string>("costom28", "").Trim());
                    parameters.Add("@UD29", row.GetValue<string>("costom29", "").Trim());
                    parameters.Add("@UD30", row.GetValue<string>("costom30", "").Trim());
                    parameters.Add("@UD31", row.GetValue<string>("costom31", "").Trim());
                    parameters.Add("@UD32", row.GetValue<string>("costom32", "").Trim());
                    parameters.Add("@UD33", row.GetValue<string>("costom33", "").Trim());
                    parameters.Add("@UD34", row.GetValue<string>("costom34", "").Trim());
                    parameters.Add("@UD35", row.GetValue<string>("costom35", "").Trim());
                    parameters.Add("@UD36", row.GetValue<string>("costom36", "").Trim());
                    parameters.Add("@UD37", row.GetValue<string>("costom37", "").Trim());
                    parameters.Add("@UD38", row.GetValue<string>("costom38", "").Trim());
                    parameters.Add("@UD39", row.GetValue<string>("costom39", "").Trim());
                    parameters.Add("@UD40", row.GetValue<string>("costom40", "").Trim());
                    parameters.Add("@UD41", row.GetValue<string>("costom41", "").Trim());
                    parameters.Add("@UD42", row.GetValue<string>("costom42", "").Trim());
                    parameters.Add("@UD43", row.GetValue<string>("costom43", "").Trim());
                    parameters.Add("@UD44", row.GetValue<string>("costom44", "").Trim());
                    parameters.Add("@UD45", row.GetValue<string>("costom45", "").Trim());
                    parameters.Add("@UD46", row.GetValue<string>("costom46", "").Trim());
                    parameters.Add("@UD47", row.GetValue<string>("costom47", "").Trim());
                    parameters.Add("@UD48", row.GetValue<string>("costom48", "").Trim());
                    parameters.Add("@UD49", row.GetValue<string>("costom49", "").Trim());
                    parameters.Add("@UD50", row.GetValue<string>("costom50", "").Trim());
                    // Output parameter through which the procedure reports a row-level error; an
                    // empty value after the call means success.
                    parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);

                    this.IDbContext.Execute("Gp_ImportArea", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);

                    // The commit comes before @ErrMsg is read, so whatever the procedure wrote is
                    // kept even when it reports an error; only an exception leads to the rollback.
                    this.IDbContext.Commit();
                    result = parameters.Get<string>("@ErrMsg");
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Procedure messages and exception messages get the same "导入失败：" prefix,
                        // so callers see one format for either source.
                        result = "导入失败：" + result;
                    }
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    result = "导入失败：" + ex.Message;
                }
                // Returns an empty string on success, which is what SaveExcelData tests to decide
                // that the row passed.
                return result;
            }
        }

        public List<IHashObject> LoadVerify(DataTable row, List<Column> columns)
        {
            // Runs the base pre-check against the expected columns, then converts the checked
            // table into a list of hash rows, the same shape SaveExcelData accepts.
            var dataTable = this.DataPreCheck(row, columns);
            return ExcelDataConvert.DataTabelToList(dataTable);
        }

        /// <summary>
        /// Excel导入后事件
        /// </summary>
        public void AfterLoad()
        {
            // The new context goes into both the local db and the shared IDbContext field, and the
            // statement runs without an explicit transaction.
            using (var db = this.IDbContext = this.DbContextFacotry.Create())
            {
                // Deletes each Bas_ARType_UserDefine row whose UD1–UD10 and UD31–UD50 all equal 0
                // and whose UD11–UD30 are all empty strings; a row with any one of these columns
                // set stays.
                db.Execute(
                    @"                    
                    DELETE FROM Bas_ARType_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0");
            }
        }
    }
}
