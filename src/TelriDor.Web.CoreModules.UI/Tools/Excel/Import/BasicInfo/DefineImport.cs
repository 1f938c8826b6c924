/*
 * Imports definition rows from checked Excel data through the stored procedure Gp_ImportDefineText
 * and returns one ResultData per input row. The flow matches the cargo import, with two
 * differences: a single database context is opened for the whole SaveExcelData loop, and the
 * procedure is called inside that loop. Rows that already have an ErrMsg value are skipped, and no
 * push message is sent.
 */
using TelriDor.DbConnection; 
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class DefineImport : BaseExcelTransfer, IExcelTransfer
    {
        int importmode = 0;
        int dropmode = 0;
        /// <summary>
        /// The configuration module given to the base class is always "-1".
        /// </summary>
        public DefineImport(String connectionString, int importmode, int dropmode) :base(connectionString,"-1")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        public void AfterLoad()
        {
        }

        public List<Galbenia.Web.Script.IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return Tools.Excel.Import.ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }

        public List<ResultData> SaveExcelData(List<Galbenia.Web.Script.IHashObject> excelData)
        {
            var resultData = new List<ResultData>();
            int i = 0;
            // One context serves every row, and each row's failure is caught inside the loop, so
            // the remaining rows still run.
            using (var DataContext = IDbContext = DbContextFacotry.Create())
            {
                foreach (var model in excelData)
                {
                    String ErrMsg = model.GetValue("ErrMsg", string.Empty);
                    // ReturnID starts at -2 only for rows that arrive with a pre-check error.
                    // Later it is set to -2 when an exception is caught or the procedure reports an error.
                    int ReturnID = String.IsNullOrEmpty(ErrMsg) ? 0 : -2;
                    try
                    {
                        var parameters =new SqlDbParameters();
                        // Rows with an ErrMsg value skip the procedure and keep their message and
                        // ReturnID -2.
                        if (string.IsNullOrEmpty(model.GetValue("ErrMsg", string.Empty))) {
                            parameters.Add("@PUserCode", model.GetValue("PUserCode", ""));
                            parameters.Add("@UserCode", model.GetValue("UserCode", ""));
                            // A missing FullName is sent as "0", while the codes default to an
                            // empty string.
                            parameters.Add("@FullName", model.GetValue("FullName", "0"));
                            parameters.Add("@ImportMode", importmode);
                            parameters.Add("@DropMode", dropmode);

                            parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);

                            DataContext.Execute("Gp_ImportDefineText", parameters, commandType: CommandType.StoredProcedure);
                            // A null or empty value means success, and ReturnID stays 0.
                            ErrMsg = parameters.Get<String>("@ErrMsg");
                            if (!string.IsNullOrEmpty(ErrMsg))
                            {
                                ErrMsg = "导入失败：" + ErrMsg;
                                ReturnID = -2;
                            }
                        }
                          

                    }
                    catch (Exception ex)
                    {
                        ErrMsg = "导入失败：" + ex.Message;
                        ReturnID = -2;
                    }
                    finally
                    {
                        // Results keep input order, with RowID as the zero-based index; a row that
                        // throws still gets its entry here.
                        ResultData result = new ResultData() { RowID = i, ReturnID = ReturnID, ErrMsg = ErrMsg };
                        resultData.Add(result);
                        i++;
                    }
                }
            }
            return resultData;
        }
    }
}
