/*
 * Imports workshop rows from Excel one at a time, each through its own stored procedure call and
 * transaction, and collects one ResultData per input row. SaveExcelData skips rows that already
 * carry an ErrMsg and runs CustomDataDeal on the rest. It calls ImportWorkShop only when that
 * check passes, and turns an error from any stage, exceptions included, into ReturnID -2 with a
 * message. ImportWorkShop sends the row's fields, the three mode values, the operator's SID and 50
 * user-defined values, and reads back an output error. AfterLoad then deletes user-defined records
 * whose 50 fields all hold their default values.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 车间导入类
    /// </summary>
    public class WorkShopExcel : BaseExcelTransfer, IExcelTransfer
    {
        int updateModel;
        int dropmode;

        int infoModel;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="importModel">导入模式</param>
        /// <param name="dropmode">停用方式</param>
        public WorkShopExcel(string connectionString, int importModel, int dropmode, int infoModel = 0, string configModule = "-1")
            : base(connectionString, configModule)
        {
            this.dropmode = dropmode;
            this.updateModel = importModel;
            this.infoModel = infoModel;
        }

        /// <summary>
        /// 数据入库
        /// </summary>
        /// <param name="ExcelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> ExcelData)
        {
            // Holds one result per input row, in input order; rowid counts from 0 and equals the
            // row's position in ExcelData.
            List<ResultData> result = new List<ResultData>();
            int rowid = 0;
            foreach (var item in ExcelData)
            {
                string errMsg = item.GetValue<string>("ErrMsg", string.Empty);
                // ReturnID starts at 0 for a clean row and -2 for one that is already flagged;
                // this method never sets any other value.
                int returnId = string.IsNullOrEmpty(errMsg) ? 0 : -2;
                try
                {
                    // Rows flagged during the pre-check are not imported and keep their original
                    // message.
                    if (string.IsNullOrEmpty(item.GetValue<string>("ErrMsg", string.Empty)))
                    {
                        // The custom check result only decides whether to import; ImportWorkShop
                        // still receives the original item, not the returned hash.
                        IHashObject hash = CustomDataDeal(item, configModule);
                        string errmsg = hash.GetValue<string>("ErrMsg", string.Empty); ;
                        if (string.IsNullOrEmpty(errmsg))
                        {
                            // ImportWorkShop returns an empty string on success and a prefixed
                            // failure message otherwise, so a non-empty value here means the row
                            // failed.
                            errmsg = ImportWorkShop(item);
                        }
                        if (!string.IsNullOrEmpty(errmsg))
                        {
                            errMsg = errmsg;
                            returnId = -2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from CustomDataDeal or ImportWorkShop are caught per row, so one
                    // bad row does not stop the rows after it.
                    errMsg = "导入失败：" + ex.Message;
                    returnId = -2;
                }
                finally
                {
                    // The result is built in finally, so every row, failed or not, gets exactly
                    // one entry, and rowid advances once per item.
                    ResultData data = new ResultData
                    {
                        RowID = rowid,
                        ReturnID = returnId,
                        ErrMsg = errMsg
                    };
                    result.Add(data);
                    rowid++;
                }
            }
            return result;
        }


        /// <summary>
        ///  车间保存
        /// </summary>
        /// <param name="row"></param>
        private string ImportWorkShop(IHashObject row)
        {
            // Each row gets its own context. It is assigned to the inherited IDbContext, which the
            // code below uses, and disposed when the row is done.
            var _IDbContext = IDbContext = DbContextFacotry.Create();
            try
            {
                string errMsg = string.Empty;
                // The logged-in user's SID is sent as the operator. It is read outside the inner
                // try, so a failure here propagates to the catch in SaveExcelData instead of being
                // reported by this method.
                int empID = SessionManager.GetLoginUserInfo().SID;
                try
                {
                    // The transaction covers only this one procedure call, so each workshop row
                    // commits or rolls back on its own.
                    this.IDbContext.BeginTransaction();
                    SqlDbParameters param = new SqlDbParameters();
                    // Text fields are trimmed, and a missing key becomes an empty string.
                    param.Add("@ParentUserCode", row.GetValue<string>("ParentUserCode", "").Trim());  //父UserCode
                    param.Add("@UserCode", row.GetValue<string>("UserCode", "").Trim());  //UserCode
                    param.Add("@FullName", row.GetValue<string>("FullName", "").Trim());  //FullName
                    param.Add("@SID", empID);  //操作员EmpID
                    param.Add("@Pycode", row.GetValue<string>("Pycode", "").Trim());  //拼音简码
                    param.Add("@EUserCode", row.GetValue<string>("EUserCode", "").Trim());
                    param.Add("@Name", row.GetValue<string>("Name", "").Trim());  //名称
                    param.Add("@Remarks", row.GetValue<string>("Remarks", "").Trim());  //备注
                    param.Add("@DropMode", this.dropmode);  //停用方式
                    param.Add("@ImportMode", updateModel);  //导入模式
                    param.Add("@InfoModel", infoModel);
                    // All 50 user-defined values default to an empty string here. WorkGroupImport,
                    // by contrast, defaults some of them to "0".
                    param.Add("@UD1", row.GetValue<string>("costom1", "").Trim());
                    param.Add("@UD2", row.GetValue<string>("costom2", "").Trim());
                    param.Add("@UD3", row.GetValue<string>("costom3", "").Trim());
                    param.Add("@UD4", row.GetValue<string>("costom4", "").Trim());
                    param.Add("@UD5", row.GetValue<string>("costom5", "").Trim());
                    param.Add("@UD6", row.GetValue<string>("costom6", "").Trim());
                    param.Add("@UD7", row.GetValue<string>("costom7", "").Trim());
                    param.Add("@UD8", row.GetValue<string>("costom8", "").Trim());
                    param.Add("@UD9", row.GetValue<string>("costom9", "").Trim());
                    param.Add("@UD10", row.GetValue<string>("costom10", "").Trim());
                    param.Add("@UD11", row.GetValue<string>("costom11", "").Trim());
                    param.Add("@UD12", row.GetValue<string>("costom12", "").Trim());
                    param.Add("@UD13", row.GetValue<string>("costom13", "").Trim());
                    param.Add("@UD14", row.GetValue<string>("costom14", "").Trim());
                    param.Add("@UD15", row.GetValue<string>("costom15", "").Trim());
                    param.Add("@UD16", row.GetValue<string>("costom16", "").Trim());
                    param.Add("@UD17", row.GetValue<string>("costom17", "").Trim());
                    param.Add("@UD18", row.GetValue<string>("costom18", "").Trim());
                    param.Add("@UD19", row.GetValue<string>("costom19", "").Trim());
                    param.Add("@UD20", row.GetValue<string>("costom20", "").Trim());
                    param.Add("@UD21", row.GetValue<string>("costom21", "").Trim());
                    param.Add("@UD22", row.GetValue<string>("costom22", "").Trim());
                    param.Add("@UD23", row.GetValue<string>("costom23", "").Trim());
                    param.Add("@UD24", row.GetValue<string>("costom24", "").Trim());
                    param.Add("@UD25", row.GetValue<string>("costom25", "").Trim());
                    param.Add("@UD26", row.GetValue<string>("costom26", "").Trim());
                    param.Add("@UD27", row.GetValue<string>("costom27", "").Trim());
                    param.Add("@UD28", row.GetValue<string>("costom28", "").Trim());
                    param.Add("@UD29", row.GetValue<string>("costom29", "").Trim());
                    param.Add("@UD30", row.GetValue<string>("costom30", "").Trim());
                    param.Add("@UD31", row.GetValue<string>("costom31", "").Trim());
                    param.Add("@UD32", row.GetValue<string>("costom32", "").Trim());
                    param.Add("@UD33", row.GetValue<string>("costom33", "").Trim());
                    param.Add("@UD34", row.GetValue<string>("costom34", "").Trim());
                    param.Add("@UD35", row.GetValue<string>("costom35", "").Trim());
                    param.Add("@UD36", row.GetValue<string>("costom36", "").Trim());
                    param.Add("@UD37", row.GetValue<string>("costom37", "").Trim());
                    param.Add("@UD38", row.GetValue<string>("costom38", "").Trim());
                    param.Add("@UD39", row.GetValue<string>("costom39", "").Trim());
                    param.Add("@UD40", row.GetValue<string>("costom40", "").Trim());
                    param.Add("@UD41", row.GetValue<string>("costom41", "").Trim());
                    param.Add("@UD42", row.GetValue<string>("costom42", "").Trim());
                    param.Add("@UD43", row.GetValue<string>("costom43", "").Trim());
                    param.Add("@UD44", row.GetValue<string>("costom44", "").Trim());
                    param.Add("@UD45", row.GetValue<string>("costom45", "").Trim());
                    param.Add("@UD46", row.GetValue<string>("costom46", "").Trim());
                    param.Add("@UD47", row.GetValue<string>("costom47", "").Trim());
                    param.Add("@UD48", row.GetValue<string>("costom48", "").Trim());
                    param.Add("@UD49", row.GetValue<string>("costom49", "").Trim());
                    param.Add("@UD50", row.GetValue<string>("costom50", "").Trim());
                    // @ErrMsg is an output parameter and is read only after the call and the
                    // commit.
                    param.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_ImportWorkShop", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // The commit happens before @ErrMsg is checked, so a row whose procedure
                    // returns an error message has still been committed; the message only changes
                    // what is reported for the row.
                    IDbContext.Commit();
                    errMsg = param.Get<string>("@ErrMsg");
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        errMsg = "导入失败：" + errMsg;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the call or the commit rolls back the transaction and
                    // becomes a returned message instead of being rethrown.
                    IDbContext.Rollback();
                    errMsg = "导入失败：" + ex.Message;
                }
                return errMsg;
            }
            finally
            {
                if (_IDbContext != null) _IDbContext.Dispose();
            }
        }
        public void AfterLoad()
        {
            // Runs on its own new context, with no explicit transaction.
            var _IDbContext = IDbContext = DbContextFacotry.Create();
            try
            {
                // Deletes Bas_WorkShop_UserDefine rows where UD1 to UD10 and UD31 to UD50 are 0
                // and UD11 to UD30 are empty. It applies to every such row in the table, not only
                // to rows from this import.
                IDbContext.Execute(@"                    
                    DELETE FROM Bas_WorkShop_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0");
            }
            finally
            {
                if (_IDbContext != null) _IDbContext.Dispose();
            }
        }

        /// <summary>
        /// Runs the base DataPreCheck on the sheet using the column definitions, then converts the
        /// checked table into the hash rows that SaveExcelData iterates.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }
    }
}
