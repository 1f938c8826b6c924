/*
 * Imports employee rows from a spreadsheet into the database one row at a time and returns one
 * result per row. LoadVerify prepares the rows through the inherited pre-check. SaveExcelData
 * checks each row, runs the configured custom handling, and calls ImportEmployee, which passes
 * every field to the Gp_ImportEmployee stored procedure inside its own transaction. When the
 * procedure reports no error and UserConfigSetting.isallchannel is set, change messages are pushed
 * for the imported employee, and for a newly added one also for the employee that Parid finds.
 * AfterLoad deletes user-defined rows whose fifty columns all hold empty values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Builds on BaseExcelTransfer, which supplies the configModule value, CustomDataDeal,
    /// DataPreCheck and the IDbContext member that every database method here reassigns in its own
    /// using block.
    /// </summary>
    public class EmployeeExcelImport : BaseExcelTransfer, IExcelTransfer
    {
        private int importmode;
        private int dropmode;
        /// <summary>
        /// configModule defaults to "-1" and goes to the base class, which later hands it to
        /// CustomDataDeal for each row.
        /// </summary>
        public EmployeeExcelImport(string connectionString, int importmode,int dropmode, string configModule = "-1")
            : base(connectionString, configModule)
        {
            this.importmode = importmode; this.dropmode = dropmode;
        }

        public List<ResultData> SaveExcelData(List<IHashObject> ExcelData)
        {
            // Holds exactly one entry per input row, in input order, because the finally block
            // adds a result whatever path the row takes.
            List<ResultData> results = new List<ResultData>();
            // Zero-based position of the row in ExcelData, stored as RowID so callers can match a
            // result to its spreadsheet row.
            int currentindex = 0;
            foreach (IHashObject row in ExcelData)
            {
                // A row that already carries an ErrMsg is reported as failed and never reaches
                // CustomDataDeal or the database.
                string errmsg = row.GetValue<string>("ErrMsg", String.Empty);
                // Length is measured in bytes under Encoding.Default on the untrimmed value, so
                // multi-byte characters count more than once. For example, 26 two-byte characters
                // give 52 bytes and are rejected, while 50 ASCII digits pass.
                if (System.Text.Encoding.Default.GetBytes(row.GetValue<string>("postcode", String.Empty)).Length > 50)
                {
                    errmsg = "邮编不能超过50个字符，一个汉字算两个字符";
                }
                // ReturnID is 0 for a row that passes the checks and -2 for any failure. Later
                // failures inside the try block also set it to -2.
                int returnid = String.IsNullOrEmpty(errmsg) ? 0 : -2;
                try
                {
                    if (String.IsNullOrEmpty(errmsg))
                    {
                        // Custom handling runs first. A non-empty ErrMsg in the object it returns
                        // stops the row before any database work.
                        string CustomErrmsg = CustomDataDeal(row, configModule).GetValue<string>("ErrMsg", String.Empty);
                        if (String.IsNullOrEmpty(CustomErrmsg))
                        {
                            // ImportEmployee returns an empty string on success, so the same
                            // non-empty test below covers both custom and database failures.
                            CustomErrmsg = ImportEmployee(row);
                        }
                        if (!String.IsNullOrEmpty(CustomErrmsg))
                        {
                            errmsg = CustomErrmsg;
                            returnid = -2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception fails only this row. The loop moves on to the next row instead
                    // of ending the whole import.
                    errmsg = "导入失败：" + ex.Message;
                    returnid = -2;
                }
                finally
                {
                    // Runs for success, for validation failure and for exceptions alike, so
                    // currentindex always advances once per row.
                    ResultData resultdata = new ResultData { RowID = currentindex, ReturnID = returnid, ErrMsg = errmsg };
                    results.Add(resultdata);
                    currentindex++;
                }
            }

            return results;
        }

        /// <summary>
        /// 导入职员
        /// </summary>
        private string ImportEmployee(IHashObject row)
        {
            // Assigns the inherited IDbContext member and disposes it when the method returns, so
            // each row gets its own context and transaction.
            using (IDbContext = DbContextFacotry.Create())
            {
                string ErrMsg = string.Empty;
                try
                {
                    // The transaction covers only the one procedure call below; it is committed or
                    // rolled back before the method returns.
                    this.IDbContext.BeginTransaction();
                    SqlDbParameters paras = new SqlDbParameters();
                    // Each string field is trimmed and missing keys become "", so the procedure
                    // never receives null for a spreadsheet field.
                    paras.Add("@ParentUserCode", row.GetValue<string>("ParentUserCode", "").Trim());
                    paras.Add("@UserCode", row.GetValue<string>("UserCode", "").Trim());
                    paras.Add("@FullName", row.GetValue<string>("FullName", "").Trim());
                    paras.Add("@Pycode", row.GetValue<string>("Pycode", "").Trim());
                    paras.Add("@DUserCode", row.GetValue<string>("DUserCode", "").Trim());
                    paras.Add("@maxpre", row.GetValue<string>("maxpre", "").Trim());
                    paras.Add("@saleminvalue", row.GetValue<string>("saleminvalue", "").Trim());
                    paras.Add("@buyerminvalue", row.GetValue<string>("buyerminvalue", "").Trim());
                    paras.Add("@Comment", row.GetValue<string>("Comment", "").Trim());
                    paras.Add("@PictureName", row.GetValue<string>("PictureName", "").Trim());
                    paras.Add("@mob", row.GetValue<string>("mob", "").Trim());
                    paras.Add("@tel", row.GetValue<string>("tel", "").Trim());
                    paras.Add("@tel2", row.GetValue<string>("tel2", "").Trim());
                    paras.Add("@mail", row.GetValue<string>("mail", "").Trim());
                    paras.Add("@informer", row.GetValue<string>("informer", "").Trim());
                    paras.Add("@qq", row.GetValue<string>("qq", "").Trim());
                    paras.Add("@postcode", row.GetValue<string>("postcode", "").Trim());
                    paras.Add("@msn", row.GetValue<string>("msn", "").Trim());
                    paras.Add("@address", row.GetValue<string>("address", "").Trim());
                    paras.Add("@mblog", row.GetValue<string>("mblog", "").Trim());
                    paras.Add("@blog", row.GetValue<string>("blog", "").Trim());
                    paras.Add("@sex", row.GetValue<string>("sex", "").Trim());
                    paras.Add("@nation", row.GetValue<string>("nation", "").Trim());
                    paras.Add("@birthday", row.GetValue<string>("birthday", "").Trim());
                    paras.Add("@jobtime", row.GetValue<string>("jobtime", "").Trim());
                    paras.Add("@stature", row.GetValue<string>("stature", "").Trim());
                    paras.Add("@weight", row.GetValue<string>("weight", "").Trim());
                    paras.Add("@blood", row.GetValue<string>("blood", "").Trim());
                    paras.Add("@health", row.GetValue<string>("health", "").Trim());
                    paras.Add("@job", row.GetValue<string>("job", "").Trim());
                    paras.Add("@job2", row.GetValue<string>("job2", "").Trim());
                    paras.Add("@college", row.GetValue<string>("college", "").Trim());
                    paras.Add("@knowledge", row.GetValue<string>("knowledge", "").Trim());
                    paras.Add("@speciality", row.GetValue<string>("speciality", "").Trim());
                    paras.Add("@com_level", row.GetValue<string>("com_level", "").Trim());
                    paras.Add("@for_language", row.GetValue<string>("for_language", "").Trim());
                    paras.Add("@for_lan_level", row.GetValue<string>("for_lan_level", "").Trim());
                    paras.Add("@nat_place", row.GetValue<string>("nat_place", "").Trim());
                    paras.Add("@political", row.GetValue<string>("political", "").Trim());
                    paras.Add("@marriage", row.GetValue<string>("marriage", "").Trim());
                    paras.Add("@fam_status", row.GetValue<string>("fam_status", "").Trim());
                    paras.Add("@idcard", row.GetValue<string>("idcard", "").Trim());
                    paras.Add("@reg_place", row.GetValue<string>("reg_place", "").Trim());
                    // The two mode values are the only non-string inputs and come from the
                    // constructor rather than from the row.
                    paras.Add("@ImportMode", importmode);
                    paras.Add("@DropMode", dropmode);
                    // Spreadsheet keys costom1 to costom50 map one to one onto @UD1 to @UD50;
                    // renaming a key breaks that mapping silently, because the missing value just
                    // becomes "".
                    paras.Add("@UD1", row.GetValue<string>("costom1", "").Trim());
                    paras.Add("@UD2", row.GetValue<string>("costom2", "").Trim());
                    paras.Add("@UD3", row.GetValue<string>("costom3", "").Trim());
                    paras.Add("@UD4", row.GetValue<string>("costom4", "").Trim());
                    paras.Add("@UD5", row.GetValue<string>("costom5", "").Trim());
                    paras.Add("@UD6", row.GetValue<string>("costom6", "").Trim());
                    paras.Add("@UD7", row.GetValue<string>("costom7", "").Trim());
                    paras.Add("@UD8", row.GetValue<string>("costom8", "").Trim());
                    paras.Add("@UD9", row.GetValue<string>("costom9", "").Trim());
                    paras.Add("@UD10", row.GetValue<string>("costom10", "").Trim());
                    paras.Add("@UD11", row.GetValue<string>("costom11", "").Trim());
                    paras.Add("@UD12", row.GetValue<string>("costom12", "").Trim());
                    paras.Add("@UD13", row.GetValue<string>("costom13", "").Trim());
                    paras.Add("@UD14", row.GetValue<string>("costom14", "").Trim());
                    paras.Add("@UD15", row.GetValue<string>("costom15", "").Trim());
                    paras.Add("@UD16", row.GetValue<string>("costom16", "").Trim());
                    paras.Add("@UD17", row.GetValue<string>("costom17", "").Trim());
                    paras.Add("@UD18", row.GetValue<string>("costom18", "").Trim());
                    paras.Add("@UD19", row.GetValue<string>("costom19", "").Trim());
                    paras.Add("@UD20", row.GetValue<string>("costom20", "").Trim());
                    paras.Add("@UD21", row.GetValue<string>("costom21", "").Trim());
                    paras.Add("@UD22", row.GetValue<string>("costom22", "").Trim());
                    paras.Add("@UD23", row.GetValue<string>("costom23", "").Trim());
                    paras.Add("@UD24", row.GetValue<string>("costom24", "").Trim());
                    paras.Add("@UD25", row.GetValue<string>("costom25", "").Trim());
                    paras.Add("@UD26", row.GetValue<string>("costom26", "").Trim());
                    paras.Add("@UD27", row.GetValue<string>("costom27", "").Trim());
                    paras.Add("@UD28", row.GetValue<string>("costom28", "").Trim());
                    paras.Add("@UD29", row.GetValue<string>("costom29", "").Trim());
                    paras.Add("@UD30", row.GetValue<string>("costom30", "").Trim());
                    paras.Add("@UD31", row.GetValue<string>("costom31", "").Trim());
                    paras.Add("@UD32", row.GetValue<string>("costom32", "").Trim());
                    paras.Add("@UD33", row.GetValue<string>("costom33", "").Trim());
                    paras.Add("@UD34", row.GetValue<string>("costom34", "").Trim());
                    paras.Add("@UD35", row.GetValue<string>("costom35", "").Trim());
                    paras.Add("@UD36", row.GetValue<string>("costom36", "").Trim());
                    paras.Add("@UD37", row.GetValue<string>("costom37", "").Trim());
                    paras.Add("@UD38", row.GetValue<string>("costom38", "").Trim());
                    paras.Add("@UD39", row.GetValue<string>("costom39", "").Trim());
                    paras.Add("@UD40", row.GetValue<string>("costom40", "").Trim());
                    paras.Add("@UD41", row.GetValue<string>("costom41", "").Trim());
                    paras.Add("@UD42", row.GetValue<string>("costom42", "").Trim());
                    paras.Add("@UD43", row.GetValue<string>("costom43", "").Trim());
                    paras.Add("@UD44", row.GetValue<string>("costom44", "").Trim());
                    paras.Add("@UD45", row.GetValue<string>("costom45", "").Trim());
                    paras.Add("@UD46", row.GetValue<string>("costom46", "").Trim());
                    paras.Add("@UD47", row.GetValue<string>("costom47", "").Trim());
                    paras.Add("@UD48", row.GetValue<string>("costom48", "").Trim());
                    paras.Add("@UD49", row.GetValue<string>("costom49", "").Trim());
                    paras.Add("@UD50", row.GetValue<string>("costom50", "").Trim());
                    // Three output parameters carry the procedure's error text, the affected
                    // employee's EID, and a mode value that selects between the update and add
                    // messages below.
                    paras.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);
                    paras.Add("@OutEID", 0, DbType.Int32, ParameterDirection.Output);
                    paras.Add("@OutImportMode", 0, DbType.Int32, ParameterDirection.Output);
                    // Runs as a stored procedure on the transaction opened above, so any exception
                    // it throws reaches the catch block and rolls back.
                    IDbContext.Execute("Gp_ImportEmployee", paras, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    this.IDbContext.Commit();
                    // Output values are read after Commit, so a row whose procedure reports an
                    // error has still been committed.
                    ErrMsg = paras.Get<string>("@ErrMsg");
                    if (!String.IsNullOrEmpty(ErrMsg))
                    {
                        ErrMsg = "导入失败：" + ErrMsg;
                    }
                    else
                    {
                        // Messages are pushed only when this setting is on and the procedure
                        // returned no error text.
                        if (UserConfigSetting.isallchannel)
                        {
                            var outEid = paras.Get<int>("@OutEID");
                            var outimportmode = paras.Get<int>("@OutImportMode");

                            SendPostMessage smg = new SendPostMessage();
                            // A positive OutImportMode sends an update message for the employee.
                            // Zero or below sends an add message, then an update for the record
                            // that Parid finds.
                            if (outimportmode > 0)    //更新
                            {
                                smg.QQDSendMessage(outEid, "employee", "update");
                            }
                            else
                            {
                                smg.QQDSendMessage(outEid, "employee", "add");

                                // Parid returns 0 when no matching record exists, and that 0 is
                                // sent as the id.
                                smg.QQDSendMessage(Parid(outEid), "employee", "update");
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from parameter building, the procedure, Commit or the message
                    // calls lands here and is returned as this row's error text.
                    this.IDbContext.Rollback();
                    ErrMsg = "导入失败：" + ex.Message;
                }
                return ErrMsg;
            }
        }

        /// <summary>
        /// Separate cleanup step that runs one DELETE with no transaction or parameters and returns
        /// nothing.
        /// </summary>
        public void AfterLoad()
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // A row is deleted only when UD1 to UD10 and UD31 to UD50 all equal 0 and UD11 to
                // UD30 all equal the empty string; a row with any other value in any of the fifty
                // columns is kept.
                var sql = @"                    
                    DELETE FROM Bas_EType_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0";

                IDbContext.Execute(sql);
            }
        }

        /// <summary>
        /// Runs the inherited DataPreCheck on the raw table and turns the checked table into the
        /// row objects that SaveExcelData takes.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }

        /// <summary>
        /// Finds the EID of the employee whose typeid equals the given employee's parid, by joining
        /// Bas_Employee to itself.
        /// </summary>
        public int Parid(int Id)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@EID", Id);
                var sql = @" select  b.EID from  Bas_Employee a inner join  
                Bas_Employee b on a.parid = b.typeid where a.EID = @EID";
                // FirstOrDefault returns 0 when the given EID is missing or no employee has a
                // matching typeid. If several rows match, only the first returned is used.
                return IDbContext.Query<int>(sql, paras).FirstOrDefault();
            }
        }
    }
}
