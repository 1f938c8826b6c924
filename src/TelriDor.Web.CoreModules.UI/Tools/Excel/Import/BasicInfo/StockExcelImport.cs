/*
 * Imports warehouse rows read from a spreadsheet. LoadVerify runs the shared pre-check and turns
 * the table into hash rows. SaveExcelData then walks those rows and sends each clean one to the
 * Gp_ImportStock stored procedure through ImportStockInfo. AfterLoad deletes user-defined rows
 * whose fields are all empty. Each database method opens a fresh context and stores it in the
 * inherited IDbContext member, then issues its commands through it. When
 * UserConfigSetting.isallchannel is set, a successful import also pushes add or update messages
 * for the warehouse and, for a new one, for its parent found by Parid.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 仓库模型
    /// </summary>
    public class StockExcelImport : BaseExcelTransfer, IExcelTransfer
    {
        private int importmode;
        private int dropmode;
        /// <summary>
        /// configModule defaults to "-1" and goes to the base class, where SaveExcelData reads it
        /// back as this.configModule for custom row handling.
        /// </summary>
        public StockExcelImport(string connectionString, int importmode, int dropmode, string configModule = "-1") : base(connectionString, configModule)
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        /// <summary>
        /// Returns one ResultData per input row: ReturnID 0 with an empty message on success, or -2
        /// with the reason on failure.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> ExcelData)
        {
            List<ResultData> retData = new List<ResultData>();
            int RowID = 0;
            foreach (IHashObject row in ExcelData)
            {
                // A message left by the pre-check marks the row as failed from the start, so Rid
                // is -2 and that message is reported without touching the database.
                string msg = row.GetValue("ErrMsg", string.Empty);
                int Rid = string.IsNullOrEmpty(msg) ? 0 : -2;
                try
                {
                    if (string.IsNullOrEmpty(row.GetValue("ErrMsg", string.Empty)))
                    {
                        // Custom handling for the configured module can reject the row by
                        // returning its own ErrMsg, and the row is written only when that stays
                        // empty.
                        IHashObject CustomDt = CustomDataDeal(row, this.configModule);
                        msg = CustomDt.GetValue("ErrMsg", string.Empty);
                        if (string.IsNullOrEmpty(msg))
                        {
                            msg = ImportStockInfo(row);
                        }
                        if (!string.IsNullOrEmpty(msg))
                        {
                            Rid = -2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from custom handling or the import fails only this row, and the
                    // loop goes on with the next one.
                    Rid = -2;
                    msg = "导入失败：" + ex.Message;
                }
                finally
                {
                    // Built in finally so each input row yields one result, in input order, even
                    // after an exception. RowID is zero-based here, so the third row reports 2.
                    ResultData result = new ResultData()
                    {
                        RowID = RowID,
                        ReturnID = Rid,
                        ErrMsg = msg
                    };
                    retData.Add(result);
                    RowID++;
                }
            }
            return retData;
        }

        private string ImportStockInfo(IHashObject row)
        {
            // The context is disposed when the block ends, and the same instance is stored in
            // IDbContext, which the statements below use.
            using (IDbContext db = this.IDbContext = DbContextFacotry.Create())
            {
                string msg = string.Empty;
                try
                {
                    // The transaction opened here is passed to Execute below and is either
                    // committed after the call or rolled back in the catch.
                    IDbContext.BeginTransaction();
                    var p = new SqlDbParameters();
                    // Each text value is trimmed, and a missing column becomes an empty string
                    // rather than null.
                    p.Add("@ParentUserCode", row.GetValue("ParentUserCode", "").Trim());
                    p.Add("@UserCode", row.GetValue("UserCode", "").Trim());
                    p.Add("@FullName", row.GetValue("FullName", "").Trim());
                    p.Add("@Name", row.GetValue("Name", "").Trim());
                    p.Add("@Pycode", row.GetValue("Pycode", "").Trim());
                    p.Add("@Allownegativestock", row.GetValue("Allownegativestock", "").Trim());
                    p.Add("@ProvinceName", row.GetValue("ProvinceName", "").Trim());
                    p.Add("@CityName", row.GetValue("CityName", "").Trim());
                    p.Add("@ExpAreaName", row.GetValue("ExpAreaName", "").Trim());
                    p.Add("@PostCode", row.GetValue("PostCode", "").Trim());
                    p.Add("@LinkMan", row.GetValue("LinkMan", "").Trim());
                    p.Add("@Mobile", row.GetValue("Mobile", "").Trim());
                    p.Add("@Tel", row.GetValue("Tel", "").Trim());
                    p.Add("@Add", row.GetValue("Add", "").Trim());
                    p.Add("@Comment", row.GetValue("Comment", "").Trim());
                    p.Add("@ImportMode", this.importmode);
                    p.Add("@DropMode", this.dropmode);

                    // Spreadsheet columns costom1 to costom50 map one to one onto @UD1 to @UD50.
                    p.Add("@UD1", row.GetValue("costom1", "").Trim());
                    p.Add("@UD2", row.GetValue("costom2", "").Trim());
                    p.Add("@UD3", row.GetValue("costom3", "").Trim());
                    p.Add("@UD4", row.GetValue("costom4", "").Trim());
                    p.Add("@UD5", row.GetValue("costom5", "").Trim());
                    p.Add("@UD6", row.GetValue("costom6", "").Trim());
                    p.Add("@UD7", row.GetValue("costom7", "").Trim());
                    p.Add("@UD8", row.GetValue("costom8", "").Trim());
                    p.Add("@UD9", row.GetValue("costom9", "").Trim());
                    p.Add("@UD10", row.GetValue("costom10", "").Trim());
                    p.Add("@UD11", row.GetValue("costom11", "").Trim());
                    p.Add("@UD12", row.GetValue("costom12", "").Trim());
                    p.Add("@UD13", row.GetValue("costom13", "").Trim());
                    p.Add("@UD14", row.GetValue("costom14", "").Trim());
                    p.Add("@UD15", row.GetValue("costom15", "").Trim());
                    p.Add("@UD16", row.GetValue("costom16", "").Trim());
                    p.Add("@UD17", row.GetValue("costom17", "").Trim());
                    p.Add("@UD18", row.GetValue("costom18", "").Trim());
                    p.Add("@UD19", row.GetValue("costom19", "").Trim());
                    p.Add("@UD20", row.GetValue("costom20", "").Trim());
                    p.Add("@UD21", row.GetValue("costom21", "").Trim());
                    p.Add("@UD22", row.GetValue("costom22", "").Trim());
                    p.Add("@UD23", row.GetValue("costom23", "").Trim());
                    p.Add("@UD24", row.GetValue("costom24", "").Trim());
                    p.Add("@UD25", row.GetValue("costom25", "").Trim());
                    p.Add("@UD26", row.GetValue("costom26", "").Trim());
                    p.Add("@UD27", row.GetValue("costom27", "").Trim());
                    p.Add("@UD28", row.GetValue("costom28", "").Trim());
                    p.Add("@UD29", row.GetValue("costom29", "").Trim());
                    p.Add("@UD30", row.GetValue("costom30", "").Trim());
                    p.Add("@UD31", row.GetValue("costom31", "").Trim());
                    p.Add("@UD32", row.GetValue("costom32", "").Trim());
                    p.Add("@UD33", row.GetValue("costom33", "").Trim());
                    p.Add("@UD34", row.GetValue("costom34", "").Trim());
                    p.Add("@UD35", row.GetValue("costom35", "").Trim());
                    p.Add("@UD36", row.GetValue("costom36", "").Trim());
                    p.Add("@UD37", row.GetValue("costom37", "").Trim());
                    p.Add("@UD38", row.GetValue("costom38", "").Trim());
                    p.Add("@UD39", row.GetValue("costom39", "").Trim());
                    p.Add("@UD40", row.GetValue("costom40", "").Trim());
                    p.Add("@UD41", row.GetValue("costom41", "").Trim());
                    p.Add("@UD42", row.GetValue("costom42", "").Trim());
                    p.Add("@UD43", row.GetValue("costom43", "").Trim());
                    p.Add("@UD44", row.GetValue("costom44", "").Trim());
                    p.Add("@UD45", row.GetValue("costom45", "").Trim());
                    p.Add("@UD46", row.GetValue("costom46", "").Trim());
                    p.Add("@UD47", row.GetValue("costom47", "").Trim());
                    p.Add("@UD48", row.GetValue("costom48", "").Trim());
                    p.Add("@UD49", row.GetValue("costom49", "").Trim());
                    p.Add("@UD50", row.GetValue("costom50", "").Trim());
                    // Three output parameters carry the procedure's result: an error text, the key
                    // of the warehouse it wrote, and whether it updated or inserted.
                    p.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);


                    p.Add("@OutKID", 0, DbType.Int32, ParameterDirection.Output);
                    p.Add("@OutImportMode", 0, DbType.Int32, ParameterDirection.Output);

                    IDbContext.Execute("Gp_ImportStock", p, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    IDbContext.Commit();
                    // The procedure's verdict is read after the commit, and a non-empty @ErrMsg is
                    // reported with the failure prefix.
                    msg = p.Get<string>("@ErrMsg");
                    if (!string.IsNullOrEmpty(msg))
                    {
                        msg = "导入失败：" + msg;
                    }
                    else
                    {
                        // Push messages are sent only for a clean import and only when the
                        // all-channel setting is on.
                        if (UserConfigSetting.isallchannel)
                        {
                            //推送消息
                            int Kid = p.Get<int>("@OutKID");
                            int ImportMode = p.Get<int>("@OutImportMode");// 1:为修改
                            TelriDor.PushMessageSDK.SendPostMessage sendmsg = new TelriDor.PushMessageSDK.SendPostMessage();
                            // OutImportMode above zero means an existing warehouse was updated.
                            // Otherwise it was added, and its parent, looked up by Parid, is also
                            // sent an update message.
                            if (ImportMode > 0)
                            {
                                //修改仓库
                                sendmsg.QQDSendMessage(Kid, "whs", "update", 0, 0, 0);
                            }
                            else
                            {
                                //新增当前仓库
                                sendmsg.QQDSendMessage(Kid, "whs", "add", 0, 0, 0);
                                //推送给上级仓库
                                sendmsg.QQDSendMessage(Parid(Kid), "whs", "update", 0, 0, 0);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // A failure in parameter building, the procedure call, the commit or the push
                    // messages all land here and become this row's failure message.
                    IDbContext.Rollback();
                    msg = "导入失败：" + err.Message;
                }
                return msg;
            }
        }

        /// <summary>
        /// Runs the base pre-check against the column definitions, then converts the cleaned table
        /// into the hash rows that SaveExcelData consumes.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable row, List<Column> columns)
        {
            DataTable ClearRow = this.DataPreCheck(row, columns);
            return ExcelDataConvert.DataTabelToList(ClearRow);
        }

        /// <summary>
        /// Removes Bas_KType_UserDefine rows in which every user-defined field holds its blank
        /// value. UD1 to UD10 and UD31 to UD50 are compared with 0, and UD11 to UD30 with an empty
        /// string.
        /// </summary>
        public void AfterLoad()
        {
            using (IDbContext db = this.IDbContext = DbContextFacotry.Create())
            {

                db.Execute(@"                    
                    DELETE FROM Bas_KType_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0");
            }
        }

        /// <summary>
        /// Finds the parent warehouse by joining Bas_Stock to itself, matching the row's parid to
        /// another row's typeid and returning that row's kid. FirstOrDefault yields 0 when no
        /// parent row matches. It opens its own context and stores it in IDbContext.
        /// </summary>
        public int Parid(int Id)
        {
            using (IDbContext db = this.IDbContext = DbContextFacotry.Create())
            {
                var p = new SqlDbParameters();
                p.Add("@Kid", Id);
                return  IDbContext.Query<int>(@" select  b.kid from  Bas_Stock a inner join  
                Bas_Stock b on a.parid = b.typeid where a.kid = @Kid",p).FirstOrDefault();
            }
        }
    }
}
