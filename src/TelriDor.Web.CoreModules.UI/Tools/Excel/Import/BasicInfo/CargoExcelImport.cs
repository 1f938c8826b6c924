/*
 * Imports cargo rows from checked Excel data, sending each row through the stored procedure
 * Gp_ImportCargo and returning one ResultData per input row. LoadVerify runs the base DataPreCheck
 * and turns the table into hash rows. SaveExcelData then walks those rows in order, passing rows
 * without an ErrMsg value to ImportCargoInfo and recording failures as text. The import and drop
 * modes given to the constructor go unchanged into every procedure call. When
 * UserConfigSetting.isallchannel is on and a row imports without error, a push message reports the
 * cargo id as added or updated.
 */
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class CargoExcelImport: BaseExcelTransfer, IExcelTransfer
    {
        int importmode = 0;
        int dropmode = 0;
        public CargoExcelImport(String connectionString, int importmode, int dropmode,string configModule = "-1") : base(connectionString,configModule)
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        public List<ResultData> SaveExcelData(List<Galbenia.Web.Script.IHashObject> ExcelData)
        {
            var resultData = new List<ResultData>();
            int i = 0;
            foreach (var model in ExcelData)
            {
                String ErrMsg = model.GetValue("ErrMsg", string.Empty);
                // ReturnID 0 means the row imported; -2 marks a row that already had an ErrMsg,
                // was rejected by the procedure, or threw.
                int ReturnID = String.IsNullOrEmpty(ErrMsg) ? 0 : -2;
                try
                {
                    // Rows that already carry an ErrMsg never reach the database, so their own
                    // message and -2 are reported unchanged.
                    if (string.IsNullOrEmpty(model.GetValue("ErrMsg", string.Empty)))
                    { 
                        string returnResult = ImportCargoInfo(model);
                        // ImportCargoInfo returns an empty string on success, so any text here
                        // means the row failed.
                        if (!string.IsNullOrEmpty(returnResult) )
                        {
                            ErrMsg = returnResult;
                            ReturnID = -2;
                        }
                    }
                }
                catch(Exception ex)
                {
                    ErrMsg = "导入失败：" + ex.Message;
                    ReturnID = -2;
                }
                finally {
                    // Because this runs in finally and the catch handles every exception, each
                    // input row adds exactly one result, and RowID is its zero-based position: the
                    // third row gets RowID 2.
                    ResultData result = new ResultData() { RowID = i, ReturnID = ReturnID, ErrMsg = ErrMsg };
                    resultData.Add(result);
                    i++;
                }


            }
            return resultData;

        }


        private string ImportCargoInfo(Galbenia.Web.Script.IHashObject row)
        {
            // A new context is created and disposed for every row, unlike DefineImport, which
            // shares one context across its whole loop.
            using (var DataContext = IDbContext = DbContextFacotry.Create())
            {
                string ErrMsg = string.Empty; //返回值
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@UserCode", row.GetValue("UserCode", "").Trim().Trim());
                    parameters.Add("@FullName", row.GetValue("FullName", "").Trim().Trim());
                    parameters.Add("@KUserCode", row.GetValue("KUserCode", "").Trim().Trim());
                    parameters.Add("@PathNo", row.GetValue("PathNo", "").Trim().Trim());
                    parameters.Add("@Comment", row.GetValue("Comment", "").Trim().Trim());

                    parameters.Add("@ImportMode", importmode);
                    parameters.Add("@DropMode", dropmode);
                    // Output parameters the procedure fills in: the error text, the cargo id, and
                    // a mode value that decides which push message is sent.
                    parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);
                    parameters.Add("@OutCargoId", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@OutImportMode", 0, DbType.Int32, ParameterDirection.Output);
                     
                    DataContext.Execute("Gp_ImportCargo", parameters, commandType: CommandType.StoredProcedure);
                    // A null or empty @ErrMsg from the procedure means the row was imported.
                    ErrMsg = parameters.Get<String>("@ErrMsg");
                    if (!string.IsNullOrEmpty(ErrMsg))
                    {
                        ErrMsg = "导入失败：" + ErrMsg;
                    }
                    else if (UserConfigSetting.isallchannel)
                    {
                        // 调用工具
                        int OutCargoId = parameters.Get<int>("@OutCargoId");
                        int OutImportMode = parameters.Get<int>("@OutImportMode");
                        SendPostMessage Message = new SendPostMessage();
                        // A positive @OutImportMode sends the "update" action for the cargo id,
                        // while zero or a negative value sends "add".
                        if (OutImportMode > 0)
                        {
                            // 修改
                            Message.QQDSendMessage(OutCargoId, "whspt", "update");
                        }
                        else
                        {
                            // 新增
                            Message.QQDSendMessage(OutCargoId, "whspt", "add");
                        }
                    } 
                }
                catch (Exception ex)
                {
                    // Exceptions from the procedure or from sending the message come back as error
                    // text, so SaveExcelData treats them like procedure errors.
                    ErrMsg = "导入失败：" + ex.Message;
                    
                }
                return ErrMsg;
            }
        }

        /// <summary>
        /// SaveExcelData later reads the ErrMsg value of each converted row to decide whether that
        /// row is imported.
        /// </summary>
        public List<Galbenia.Web.Script.IHashObject> LoadVerify(DataTable row, List<Column> columns)
        {
            return Tools.Excel.Import.ExcelDataConvert.DataTabelToList(DataPreCheck(row, columns));
        }

        /// <summary>
        /// No work follows loading.
        /// </summary>
        public void AfterLoad()
        {
        }
    }
}
