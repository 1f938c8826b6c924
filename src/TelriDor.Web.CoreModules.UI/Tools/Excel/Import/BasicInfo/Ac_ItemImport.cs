/*
 * Imports account rows from a spreadsheet. LoadVerify pre-checks the whole sheet. SaveExcelData
 * first reads the allowed number of decimal places for Rate values, then checks each row's fee
 * rate against it and, if the row has no message, calls the Gp_ImportAC_Item stored procedure. On
 * success the procedure writes back the record's AId and an import mode, and a push message is
 * sent with that AId, "finance" and either "update" or "add". Each row is recorded in a finally
 * block as a ResultData numbered in input order, with ReturnID 0 or -2.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using System.Collections.Generic;
using System;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 存取款账户导入
    /// </summary>
    public class Ac_ItemImport : BaseExcelTransfer, IExcelTransfer
    {
        private int importmode;
        private int dropmode;

        /// <summary>
        /// 基础信息
        /// </summary>
        public Ac_ItemImport(string connectionString, int importmode, int dropmode) : base(connectionString, "-1")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        public void AfterLoad()
        {

        }

        /// <summary>
        /// 保存前进行数据合法性验证
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // Uses the whole-sheet pre-check rather than the DataPreCheck used by the currency and
            // product imports; SaveExcelData then reads each row's ErrMsgName value.
            return ExcelDataConvert.DataTabelToList(DataPreCheckWhole(excelData, columns));
        }


        /// <summary>
        /// 事务保存
        /// </summary>
        /// <returns>错误信息,没错时返回null</returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            CalculationProcess cs = new CalculationProcess(IDbContext, null);
            // The digit count is read once, before the loop, and applies to every row's fee rate;
            // the CalculationProcess is built from the IDbContext property as it stands here,
            // before the using block below assigns a new context.
            var numberType = CalculationProcess.NumberType.Rate;

            //获取手续费小数位数
            int maxNumber = cs.GetDigitByType(numberType);
            var resultDataList = new List<ResultData>();
            int RowId = 0;
            // The new context is also stored in the base IDbContext property, which the Execute
            // call uses, and it is disposed after the last row.
            using (IDbContext dbContext = IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject item in excelData)
                {
                    var errMsg = item.GetValue<string>(ExcelDataConvert.ErrMsgName, string.Empty);
                    var returnId = string.IsNullOrEmpty(errMsg) ? 0 : -2;
                    try
                    {
                        //手续费率
                        var feerate = item.GetValue<decimal>("FeeRate", decimal.Zero);
                        // A missing fee rate defaults to zero. When CheckNumberLength rejects the
                        // rate's text, the row fails with a message that names maxNumber as the
                        // limit, replacing any pre-check message, and the save below is skipped
                        // because errMsg is now set.
                        if (!CheckNumberLength(feerate.ToString(), maxNumber))
                        {
                            returnId = -2;
                            errMsg = "验证失败：您填写的转款费率的小数位数大于" + maxNumber + "位！";
                        }
                        SqlDbParameters parameters = new SqlDbParameters();
                        // Runs only when neither the pre-check nor the fee-rate check left a
                        // message.
                        if (string.IsNullOrEmpty(errMsg))
                        {
                            parameters.Add("@FUserCode", item.GetValue<string>("FUserCode", ""));
                            parameters.Add("@UserCode", item.GetValue<string>("UserCode", ""));
                            parameters.Add("@FullName", item.GetValue<string>("FullName", "0"));
                            parameters.Add("@Comment", item.GetValue<string>("Comment", ""));
                            parameters.Add("@Name", item.GetValue<string>("Name", ""));
                            parameters.Add("@PyCode", item.GetValue<string>("PyCode", ""));
                            parameters.Add("@banktype", item.GetValue<string>("BankType", ""));
                            parameters.Add("@createbank", item.GetValue<string>("CreateBank", ""));
                            parameters.Add("@feerate", feerate);
                            parameters.Add("@ImportMode", importmode);
                            parameters.Add("@DropMode", dropmode);
                            parameters.Add("@ErrMsg", "", DbType.String, System.Data.ParameterDirection.Output);
                            // The procedure writes back the record's AId and an import mode
                            // through these two outputs; they are read only when @ErrMsg comes
                            // back empty.
                            parameters.Add("@OutAId", 0, DbType.Int32, System.Data.ParameterDirection.Output); //回写参数AId
                            parameters.Add("@OutImportMode", 0, DbType.Int32, System.Data.ParameterDirection.Output); //回写参数导入方式
                            IDbContext.Execute("Gp_ImportAC_Item", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);

                            errMsg = parameters.Get<string>("@ErrMsg");
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                returnId = -2;
                                errMsg = "导入失败：" + errMsg;
                            }
                            else
                            {
                                int Aid = parameters.Get<int>("@OutAId"); //Aid
                                int Outimportmode = parameters.Get<int>("@OutImportMode"); //导入方式
                                //发消息
                                SendPostMessage send = new SendPostMessage();
                                // A positive written-back mode sends an "update" message for the
                                // AId; zero or below sends an "add" message.
                                if (Outimportmode > 0)
                                {
                                    //有覆盖更新数据
                                    send.QQDSendMessage(Aid, "finance", "update");
                                }
                                else
                                {
                                    //新增数据
                                    send.QQDSendMessage(Aid, "finance", "add");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception, including one thrown while sending the message after the
                        // procedure has run, marks only this row as failed.
                        errMsg = "导入失败：" + ex.Message;
                        returnId = -2;
                    }
                    finally
                    {
                        var resultData = new ResultData()
                        {
                            RowID = RowId,
                            ReturnID = returnId,
                            ErrMsg = errMsg
                        };
                        resultDataList.Add(resultData);
                        ++RowId;
                    }
                }
            }

            return resultDataList;
        }
    }
}
