/*
 * Imports department rows from a spreadsheet through the Gp_ImportDepartment stored procedure and
 * returns one result per input row. SaveExcelData walks the rows that LoadVerify produced. For
 * each row with no pre-check error, it runs the base custom-column step and then ImportDtypeInfo.
 * ImportDtypeInfo opens its own context and transaction, sends trimmed fields and fifty
 * user-defined values, and reads the output parameters. Parid looks up a parent department on a
 * separate context, so the parent of a newly added department can be announced. Every method that
 * opens a context also assigns it to the shared IDbContext field, so the field points at whichever
 * context was created last.
 */
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using TelriDor.PushMessageSDK;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Imports departments together with their user-defined columns. When multi-channel mode is on,
    /// it announces each added or changed department, and for an added one also announces its
    /// parent.
    /// </summary>
    public class DepartmentExcelImport: BaseExcelTransfer, IExcelTransfer
    {
        int importmode = 0;
        int dropmode = 0; 

        /// <summary>
        /// configModule defaults to "-1" and is handed to the base class. SaveExcelData later
        /// passes it to CustomDataDeal.
        /// </summary>
        public DepartmentExcelImport(String connectionString, int importmode, int dropmode, string configModule = "-1") : base(connectionString, configModule)
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }
        /// <summary>
        /// The returned list has the same length and order as ExcelData, and empty input gives an
        /// empty list. Example: three rows where only the second carries the pre-check message "x".
        /// If the others save, the results are RowID 0, 1, 2 with ReturnID 0, -2, 0, and the second
        /// keeps "x".
        /// </summary>
        public List<ResultData> SaveExcelData(List<Galbenia.Web.Script.IHashObject> ExcelData)
        {
            var resultData = new List<ResultData>();
            int i = 0;
            foreach (var model in ExcelData)
            {
                String ErrMsg = model.GetValue("ErrMsg", string.Empty);
                // ReturnID 0 marks success and -2 marks failure. A row that arrives with a
                // pre-check message starts as failed.
                int ReturnID = String.IsNullOrEmpty(ErrMsg) ? 0 : -2;
                try
                {
                    // This reads the row's ErrMsg again instead of using the local, but the two
                    // hold the same value at this point.
                    if (string.IsNullOrEmpty(model.GetValue("ErrMsg", string.Empty)))
                    {
                        // The base class handles the configured custom columns first. If that step
                        // reports an error, the department procedure is not called for this row.
                        string returnResult = base.CustomDataDeal(model, configModule).GetValue("ErrMsg", string.Empty);
                        if (string.IsNullOrEmpty(returnResult)) {
                            returnResult = ImportDtypeInfo(model); 
                        }
                        // An empty returnResult means both the custom-column step and the
                        // procedure succeeded. ErrMsg then stays empty and ReturnID stays 0.
                        if (!string.IsNullOrEmpty(returnResult))
                        {
                            ErrMsg = returnResult;
                            ReturnID = -2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from CustomDataDeal land here. ImportDtypeInfo catches its own
                    // exceptions and returns them as text, so those arrive through returnResult
                    // instead.
                    ErrMsg = "导入失败：" + ex.Message;
                    ReturnID = -2;
                }
                finally
                {
                    // This runs in finally, so each input row gets exactly one result even when an
                    // exception escapes the try.
                    ResultData result = new ResultData() { RowID = i, ReturnID = ReturnID, ErrMsg = ErrMsg };
                    resultData.Add(result);
                    i++;
                }
           
 
            }
            return resultData;

        }

        private string ImportDtypeInfo(Galbenia.Web.Script.IHashObject row)
        {
            // The local DataContext and the IDbContext field are the same object here. The
            // transaction calls go through the field, and Execute goes through the local.
            using (var DataContext = IDbContext = DbContextFacotry.Create())
            {
                // This stays empty unless the procedure reports an error or an exception is
                // caught.
                string ErrMsg = string.Empty; //返回值


                try
                {
                    // The transaction covers only this row. The procedure is committed before its
                    // output values are read, and the catch rolls back when the call throws.
                    IDbContext.BeginTransaction();
                     
                    var parameters = new SqlDbParameters();
                    // Each text value is trimmed of surrounding whitespace before it is sent, here
                    // and for all the fields below.
                    parameters.Add("@ParentUserCode", row.GetValue("ParentUserCode", "").Trim());
                    parameters.Add("@UserCode", row.GetValue("UserCode", "").Trim());
                    parameters.Add("@FullName", row.GetValue("FullName", "").Trim());
                    parameters.Add("@Name", row.GetValue("Name", "").Trim());
                    parameters.Add("@Pycode", row.GetValue("Pycode", "").Trim());
                    parameters.Add("@Tel", row.GetValue("Tel", "").Trim());
                    parameters.Add("@Fax", row.GetValue("Fax", "").Trim());
                    parameters.Add("@LinkMan", row.GetValue("LinkMan", "").Trim());
                    parameters.Add("@Comment", row.GetValue("Comment", "").Trim());
                    parameters.Add("@ImportMode", importmode);
                    parameters.Add("@DropMode", dropmode);
                    // The spreadsheet columns costom1 to costom50 feed the procedure parameters
                    // UD1 to UD50.
                    parameters.Add("@UD1", row.GetValue("costom1", "").Trim());
                    parameters.Add("@UD2", row.GetValue("costom2", "").Trim());
                    parameters.Add("@UD3", row.GetValue("costom3", "").Trim());
                    parameters.Add("@UD4", row.GetValue("costom4", "").Trim());
                    parameters.Add("@UD5", row.GetValue("costom5", "").Trim());
                    parameters.Add("@UD6", row.GetValue("costom6", "").Trim());
                    parameters.Add("@UD7", row.GetValue("costom7", "").Trim());
                    parameters.Add("@UD8", row.GetValue("costom8", "").Trim());
                    parameters.Add("@UD9", row.GetValue("costom9", "").Trim());
                    parameters.Add("@UD10", row.GetValue("costom10", "").Trim());
                    parameters.Add("@UD11", row.GetValue("costom11", "").Trim());
                    parameters.Add("@UD12", row.GetValue("costom12", "").Trim());
                    parameters.Add("@UD13", row.GetValue("costom13", "").Trim());
                    parameters.Add("@UD14", row.GetValue("costom14", "").Trim());
                    parameters.Add("@UD15", row.GetValue("costom15", "").Trim());
                    parameters.Add("@UD16", row.GetValue("costom16", "").Trim());
                    parameters.Add("@UD17", row.GetValue("costom17", "").Trim());
                    parameters.Add("@UD18", row.GetValue("costom18", "").Trim());
                    parameters.Add("@UD19", row.GetValue("costom19", "").Trim());
                    parameters.Add("@UD20", row.GetValue("costom20", "").Trim());
                    parameters.Add("@UD21", row.GetValue("costom21", "").Trim());
                    parameters.Add("@UD22", row.GetValue("costom22", "").Trim());
                    parameters.Add("@UD23", row.GetValue("costom23", "").Trim());
                    parameters.Add("@UD24", row.GetValue("costom24", "").Trim());
                    parameters.Add("@UD25", row.GetValue("costom25", "").Trim());
                    parameters.Add("@UD26", row.GetValue("costom26", "").Trim());
                    parameters.Add("@UD27", row.GetValue("costom27", "").Trim());
                    parameters.Add("@UD28", row.GetValue("costom28", "").Trim());
                    parameters.Add("@UD29", row.GetValue("costom29", "").Trim());
                    parameters.Add("@UD30", row.GetValue("costom30", "").Trim());
                    parameters.Add("@UD31", row.GetValue("costom31", "").Trim());
                    parameters.Add("@UD32", row.GetValue("costom32", "").Trim());
                    parameters.Add("@UD33", row.GetValue("costom33", "").Trim());
                    parameters.Add("@UD34", row.GetValue("costom34", "").Trim());
                    parameters.Add("@UD35", row.GetValue("costom35", "").Trim());
                    parameters.Add("@UD36", row.GetValue("costom36", "").Trim());
                    parameters.Add("@UD37", row.GetValue("costom37", "").Trim());
                    parameters.Add("@UD38", row.GetValue("costom38", "").Trim());
                    parameters.Add("@UD39", row.GetValue("costom39", "").Trim());
                    parameters.Add("@UD40", row.GetValue("costom40", "").Trim());
                    parameters.Add("@UD41", row.GetValue("costom41", "").Trim());
                    parameters.Add("@UD42", row.GetValue("costom42", "").Trim());
                    parameters.Add("@UD43", row.GetValue("costom43", "").Trim());
                    parameters.Add("@UD44", row.GetValue("costom44", "").Trim());
                    parameters.Add("@UD45", row.GetValue("costom45", "").Trim());
                    parameters.Add("@UD46", row.GetValue("costom46", "").Trim());
                    parameters.Add("@UD47", row.GetValue("costom47", "").Trim());
                    parameters.Add("@UD48", row.GetValue("costom48", "").Trim());
                    parameters.Add("@UD49", row.GetValue("costom49", "").Trim());
                    parameters.Add("@UD50", row.GetValue("costom50", "").Trim());
                    // The procedure reports a rejected row through this output value. An empty
                    // value means the department was saved.
                    parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);
                    // @OutDID identifies the saved department. It is used both for the message and
                    // for looking up the parent.
                    parameters.Add("@OutDID", 0, DbType.Int32, ParameterDirection.Output);
                    // The procedure sets this to tell whether it added a new department or changed
                    // an existing one. It decides which messages are sent below.
                    parameters.Add("@OutImportMode", 0, DbType.Int32, ParameterDirection.Output);

                    DataContext.Execute("Gp_ImportDepartment", parameters, commandType: CommandType.StoredProcedure);
                    // Commit runs before @ErrMsg is read, so it also runs when the procedure
                    // reports an error through @ErrMsg. Only a thrown exception reaches the
                    // Rollback in the catch.
                    IDbContext.Commit();
                    // The output parameters hold their values only after Execute has returned.
                    ErrMsg = parameters.Get<String>("@ErrMsg");
                    if (!string.IsNullOrEmpty(ErrMsg))
                    {
                        ErrMsg = "导入失败：" + ErrMsg;
                    }
                    else if (UserConfigSetting.isallchannel)
                    {
                        // 调用工具
                        int OutDID = parameters.Get<int>("@OutDID");
                        // Example: OutImportMode 1 sends only an update for OutDID. OutImportMode
                        // 0 sends an add for OutDID and then an update for the id that
                        // Parid(OutDID) returns.
                        int OutImportMode = parameters.Get<int>("@OutImportMode");
                        SendPostMessage Message = new SendPostMessage();
                        // A positive @OutImportMode means an existing department was changed, so
                        // only that department is announced.
                        if (OutImportMode > 0)
                        {
                            // 修改
                            Message.QQDSendMessage(OutDID, "dept", "update");
                        }
                        else
                        {
                            // 新增
                            Message.QQDSendMessage(OutDID, "dept", "add");
                            // 更新父级
                            Message.QQDSendMessage(Parid(OutDID), "dept", "update");
                        } 
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the try ends here, from building parameters to sending
                    // messages. The row is then reported as failed with the exception text.
                    IDbContext.Rollback();
                    ErrMsg = "导入失败：" + ex.Message;
                }
                // The return is inside the using block, so the context is disposed only after
                // ErrMsg has been produced.
                return ErrMsg;
            }
        }

        /// <summary>
        /// DataPreCheck writes its errors into each row's ErrMsg. Flagged rows stay in the list, so
        /// SaveExcelData can report them under their original position.
        /// </summary>
        public List<Galbenia.Web.Script.IHashObject> LoadVerify(DataTable row, List<Column> columns)
        {
            return Tools.Excel.Import.ExcelDataConvert.DataTabelToList(DataPreCheck(row, columns));
        }

        /// <summary>
        /// The DELETE has no filter on any department or on this batch. It removes every matching
        /// row in Bas_DType_UserDefine, not only rows written by this import.
        /// </summary>
        public void AfterLoad()
        {
            // Runs once after loading and uses a fresh context.
            using (var DataContext = IDbContext = DbContextFacotry.Create())
            {
                // Removes user-define rows where every field holds its empty value: zero for
                // UD1–UD10 and UD31–UD50, and an empty string for UD11–UD30.
                DataContext.Execute(@"                    
                    DELETE FROM Bas_DType_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0");
            } 
        }

        /// <summary>
        /// Returns the did of the department whose typeid equals this department's parid.
        /// FirstOrDefault on int gives 0 when there is no match.
        /// </summary>
        public int Parid(int Id)
        {

            // This opens a context separate from the caller's, so the lookup runs outside the
            // row's already committed transaction. It also reassigns the shared IDbContext field.
            using (var DataContext = IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                // @did is the id of the department that was just saved, taken from @OutDID.
                sqlDbParameters.Add("@did", Id);

                // Example: if department 7 has a parid equal to the typeid of department 3, this
                // returns 3. With no matching parent it returns 0, and the parent update message
                // is then sent with id 0.
                return DataContext.Query<int>(@" select  b.did from  Bas_Department a inner join  
                Bas_Department b on a.parid = b.typeid where a.did = @did", sqlDbParameters).FirstOrDefault();
            }
        }
    }
}
