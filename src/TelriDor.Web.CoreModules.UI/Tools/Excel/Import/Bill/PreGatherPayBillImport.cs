/*
 * Imports advance receipt or advance payment bills from an Excel sheet and hands the valid rows to
 * the stored procedure GP_ImportIniPreGatherPayBill in one transaction. The caller runs LoadVerify
 * first, which rejects cells holding special characters. It then calls SaveExcelData, which fills
 * blank header cells from the row above, then validates each row through HeadProcess and
 * BodyProcess. A row that fails gets a non-empty ErrMsg, and that ErrMsg keeps it out of the
 * DataTable built by ImportPreGatherPayBill. The bill type from the constructor is shared by the
 * config, the account checks and the procedure's @BillType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;

using Galbenia.Web.Script;

using TelriDor;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Config;

using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;

using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;

using Galbenia.Dependency;
using JalviTec.ORM;

using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.EntityHelper;
using Galbenia.AutoMappers;
using TelriDor.Web.CommonModules.Import.Common;
using TelriDor.Web.Models.Bill;
using NPOI.HSSF.UserModel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 预收付款单导入
    /// </summary>
    public class PreGatherPayBillImport : BaseExcelTransfer, IExcelTransfer
    {
        private int importmode = 0;//导入模式(0:允许覆盖相同单号单据,1:允许相同单号多张单据同时保存)
        private ExcelType excelType;//收付款
        private int EID = 0;
        private int DID = 0;

        /// <summary> 使用配置 </summary>
        protected ConfigInfo _configInfo = new ConfigInfo();

        /// <summary>
        /// The excelType integer is cast straight to ExcelType without a range check, so the caller
        /// must pass a defined value such as PreGather.
        /// </summary>
        public PreGatherPayBillImport(string connectionString, int importmode, int excelType, int EID, int DID) : base(connectionString, "-1")
        {
            this.importmode = importmode;
            this.excelType = (ExcelType)excelType;
            this.EID = EID;
            this.DID = DID;
        }

        public void AfterLoad()
        {
        }
        /// <summary>验证</summary>
        /// <param name="excelData">数据集合</param>
        /// <param name="columns">每列的约束条件</param>
        /// <returns>验证后的数据集合</returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // Each cell is matched to its caption by position, so columns must list the captions
            // in the same order as the DataTable columns.
            foreach (DataRow row in excelData.Rows)
            {
                int columnsindex = 0;
                foreach (var item in row.ItemArray)
                {
                    // A cell is rejected if, after trimming, it contains any of \ [ ] ' " < > × &
                    // or %.
                    if (item.ToString().Trim().Contains(@"\") || item.ToString().Trim().Contains(@"[") ||
                        item.ToString().Trim().Contains(@"'") || item.ToString().Trim().Contains(@"<") ||
                        item.ToString().Trim().Contains(@">") || item.ToString().Trim().Contains(@"×") ||
                        item.ToString().Trim().Contains(@"&") || item.ToString().Trim().Contains(@"]") ||
                        item.ToString().Trim().Contains(@"%") || item.ToString().Trim().Contains(@""""))
                    {
                        string specialcharColCaption = columns[columnsindex].Caption;
                        row["ErrMsg"] = "验证失败：" + specialcharColCaption + "中不能包含特殊字符[''" + @"""\<>×&]% ,不支持导入！";
                        // Only the first offending cell of a row is reported, and a later hit
                        // would otherwise overwrite the message.
                        break;
                    }
                    columnsindex++;
                }
            }
            // Rows flagged here still go into the list, carrying their ErrMsg.
            return ExcelDataConvert.DataTabelToList(excelData);
        }
        /// <summary>数据预处理</summary>
        public List<IHashObject> PrepareData(List<IHashObject> excelData)
        {
            // Rows are filled in order, so a run of blank rows takes values through each filled
            // row from the first non-blank row above it. For example, rows 0, 1 and 2 where only
            // row 0 has a DealBCode all end up with row 0's code.
            for (int i = 0; i < excelData.Count; i++)
            {
                string _dealb = excelData[i].GetValue<string>("DealBCode");
                string _btype = excelData[i].GetValue<string>("BtypeCode");
                string _currencyCode = excelData[i].GetValue<string>("CurrencyCode");
                string _rate = excelData[i].GetValue<string>("Rate");
                string _aUserCode = excelData[i].GetValue<string>("AUserCode");
                //1.填充部分没有往来单位的数据
                if (!TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay && string.IsNullOrEmpty(_dealb) && string.IsNullOrEmpty(_currencyCode) && string.IsNullOrEmpty(_rate) && !string.IsNullOrEmpty(_aUserCode))
                {
                    int _index = i;
                    // For the first row the index stays at 0, so it copies from itself and nothing
                    // changes.
                    if (i > 0)
                    {
                        _index = i - 1;
                    }
                    excelData[i]["DealBCode"] = excelData[_index]["DealBCode"];
                    excelData[i]["CurrencyCode"] = excelData[_index]["CurrencyCode"];
                    excelData[i]["Rate"] = excelData[_index]["Rate"];
                }
                //开启第三方无往来单位的情况下
                if (TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay && string.IsNullOrEmpty(_dealb) && string.IsNullOrEmpty(_btype) && string.IsNullOrEmpty(_currencyCode) && string.IsNullOrEmpty(_rate) && !string.IsNullOrEmpty(_aUserCode))
                {
                    int _index = i;
                    if (i > 0)
                    {
                        _index = i - 1;
                    }
                    excelData[i]["DealBCode"] = excelData[_index]["DealBCode"];
                    excelData[i]["BtypeCode"] = excelData[_index]["BtypeCode"];
                    excelData[i]["CurrencyCode"] = excelData[_index]["CurrencyCode"];
                    excelData[i]["Rate"] = excelData[_index]["Rate"];
                }
                // This clears any ErrMsg left by LoadVerify, so only the checks in SaveExcelData
                // decide whether a row is imported.
                excelData[i]["ErrMsg"] = "";
            }
            return excelData;
        }
        /// <summary>保存</summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var resultList = new List<ResultData>();
            //1.设置导入类型 
            _configInfo.SetBillType(excelType);
            int index = 0;//每一行
            string errMsg = string.Empty;
            int returnID = 0;//ID的值
            // Runs a second time here if the caller already ran it, and it clears ErrMsg on every
            // row again.
            PrepareData(excelData);//数据预处理
            // One context serves both the per-row checks and the final procedure call.
            using (var dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                foreach (var row in excelData)
                {
                    try
                    {
                        // The value is reset on each row, so a success records 0 even after an
                        // earlier row failed.
                        returnID = 0;
                        // When this setting is "1", every row fails with the same message and no
                        // row reaches the procedure.
                        if (TelriDor.Web.Config.UserConfigSetting.IniCanModify=="1")
                            throw new MessageException("系统已开账!");
                        //表头
                        HeadProcess(this.IDbContext, row);
                        //表体
                        BodyProcess(this.IDbContext, row);
                        errMsg = "";
                        // The continue still runs the finally block, so a result is recorded for
                        // the row.
                        continue;
                    }
                    catch (MessageException me)
                    {
                        // This catch has no continue, but the loop moves on anyway because the try
                        // block is the whole loop body.
                        errMsg = "导入失败：" + me.Message;
                        // Marking the row's ErrMsg excludes it from the batch. Any other exception
                        // also records -2 in the result and marks ErrMsg, so that row is not sent
                        // to the procedure.
                        switch (me.Code)
                        {
                            default:
                                returnID = -2;
                                excelData[index]["ErrMsg"] = errMsg;
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        errMsg = "导入失败：" + e.Message;
                        returnID = -2;
                        excelData[index]["ErrMsg"] = errMsg;
                        continue;
                    }
                    finally
                    {
                        // Every row gets exactly one ResultData, with RowID as its 0-based
                        // position in excelData, whether it passed or failed.
                        var r = new ResultData
                        {
                            RowID = index,
                            ReturnID = returnID,
                            ErrMsg = errMsg
                        };
                        resultList.Add(r);
                        index++;
                    }
                }
                #region 导入数据
                // Runs once after all rows are checked. If the procedure fails, the exception
                // escapes SaveExcelData and resultList is never returned.
                ImportPreGatherPayBill(excelData,this.IDbContext);
                #endregion
            }
            return resultList;
        }
        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        private string ImportPreGatherPayBill(List<IHashObject> excelData, IDbContext dbContext)
        {
            // The currency row marked Sysrow=1 is taken as the base settlement currency. Its code
            // is used whenever foreign currency is off or a row is in that currency.
            string sql = "SELECT UserCode FROM Ac_Currency WHERE Sysrow=1";
            string RMB_SettleCode=dbContext.ExecuteScalar<string>(sql);
            // The transaction starts before the table is built and is committed or rolled back in
            // the try below.
            dbContext.BeginTransaction();
            // Column order must match the table parameter that the stored procedure expects,
            // because values are written by walking this array with colnum.
            string[] u8_Table_TransColumnMapping = { "DealBCode", "BtypeCode", "CurrencyCode", "Rate", "AUserCode", "NTotal", "Remarks", "RowId" };//导入时用的列
            DataTable u8data = new DataTable();
            long ARecord = 0;
            string importErrMsg;            
            for (var col = 0; col < u8_Table_TransColumnMapping.Length; col++)
            {
                u8data.Columns.Add(u8_Table_TransColumnMapping[col]);
            }
            ARecord = 0;
            foreach (var item in excelData)
            {               
                var datarow = u8data.NewRow();
                int colnum = 0;   
                // Only rows with an empty ErrMsg are sent. Rows that failed validation or
                // LoadVerify never reach the database.
                if (string.IsNullOrEmpty(item.GetValue<string>("ErrMsg", "")))
                {
                    decimal rate = Convert.ToDecimal(item.GetValue<decimal>("Rate", 0));
                    decimal total = Convert.ToDecimal(item.GetValue<decimal>("NTotal", 0));
                    datarow[u8_Table_TransColumnMapping[colnum++]] = item.GetValue<string>("DealBCode", "");
                    // Without third-party payment, BtypeCode is always sent as an empty string.
                    datarow[u8_Table_TransColumnMapping[colnum++]] = TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay ? item.GetValue<string>("BtypeCode", "") : "";
                    datarow[u8_Table_TransColumnMapping[colnum++]] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency ? item.GetValue<string>("CurrencyCode", "") : RMB_SettleCode;
                    // The rate is forced to 1 unless foreign currency is on and the row's currency
                    // differs from the base code. For example, "usd" becomes "USD" and differs
                    // from the base code, so the sheet rate is kept, while a row in the base
                    // currency sends 1. Only the row's code is upper-cased before the comparison.
                    datarow[u8_Table_TransColumnMapping[colnum++]] = (TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency && item.GetValue<string>("CurrencyCode", "").ToUpper() != RMB_SettleCode) ? rate : 1;
                    datarow[u8_Table_TransColumnMapping[colnum++]] = item.GetValue<string>("AUserCode", "");
                    datarow[u8_Table_TransColumnMapping[colnum++]] = total;
                    datarow[u8_Table_TransColumnMapping[colnum++]] = item.GetValue<string>("Remarks", "");
                    // RowId numbers only the rows that are sent, starting at 0. If rows 0 and 2
                    // pass and row 1 fails, they go as 0 and 1, not as their sheet positions.
                    datarow[u8_Table_TransColumnMapping[colnum++]] = ARecord;
                    u8data.Rows.Add(datarow);
                    ARecord++;
                }
            }
            importErrMsg = string.Empty;
            try
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@OperatorId", TelriDor.Web.SessionManager.EID);
                sqlParams.Add("@BillType", (int)excelType);
                sqlParams.Add("@ImportMode", importmode);
                sqlParams.Add("@SID", UserInfoSetting.SID);
                sqlParams.Add("@EID", EID);
                sqlParams.Add("@DID", DID);
                sqlParams.Add("@clientip", GetIP());
                sqlParams.Add("@items", u8data);
                var CheckResult = IDbContext.QueryFirstOrDefault("GP_ImportIniPreGatherPayBill", sqlParams, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                // The procedure reports a business failure by returning a non-blank Msg column.
                // That message is thrown so the catch below rolls back.
                if (!string.IsNullOrWhiteSpace((string)CheckResult?.Msg))
                {
                    throw new MessageException((string)CheckResult?.Msg);
                }
                this.IDbContext.Commit();
            }
            catch (Exception e)
            {
                this.IDbContext.Rollback();
                // Any failure, including the procedure's own Msg, is rolled back and rethrown as a
                // MessageException with the same text.
                throw new MessageException(e.Message);
            }
            // Always returns an empty string, because importErrMsg is never assigned anything
            // else.
            return importErrMsg;
        }
        /// <summary>  表头处理  </summary>
        private void HeadProcess(IDbContext dbContext, IHashObject row)
        {
            string errMsg = string.Empty;

            // Both helpers read the bill type already set on _configInfo, and they are rebuilt for
            // every row.
            var _btypeProcess = new BtypeProcess(dbContext, _configInfo);
            var _currencyProcess = new CurrencyProcess(dbContext, _configInfo);

            //1.往来单位编码检查并补充往来单位id-DealBID往来单位
            if (string.IsNullOrEmpty(row.GetValue<string>("DealBCode", "")))
                throw new MessageException("请录入往来单位编号");

            // The second argument selects which unit is resolved: 0 for DealBCode here, 1 for the
            // settlement unit BtypeCode below.
            errMsg = _btypeProcess.Process(row, 0, excelType);//输入往来单位字段解析获得往来单位编号、往来单位ID
            if (!string.IsNullOrEmpty(errMsg))
            {
                throw new MessageException(errMsg);
            }
            if (TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay) //第三方往来
            {
                if (string.IsNullOrEmpty(row.GetValue<string>("BtypeCode", "")))
                    throw new MessageException("请录入结算单位编号");
                errMsg = _btypeProcess.Process(row, 1, excelType);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    throw new MessageException(errMsg);
                }
            }
            if (TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency)
            { 
                // When both currency and rate are blank, this gives one combined message. A blank
                // currency with a rate filled in fails at the next check instead.
                if ((string.IsNullOrEmpty(row.GetValue<string>("CurrencyCode", ""))&& string.IsNullOrEmpty(row.GetValue<string>("Rate", ""))))
                    throw new MessageException("请填写币种编号和对应的汇率");
                //2.币种检查并补充子币种信息-币种、子币种编码、汇率
                if (string.IsNullOrEmpty(row.GetValue<string>("CurrencyCode", "")))
                    throw new MessageException("请录入具体的币种编号的信息");
                errMsg = _currencyProcess.Process(row);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    throw new MessageException(errMsg);
                }
                // The rate is checked only for codes other than the literal "RMB". A missing
                // CurrencyCode cannot reach this point because it was rejected above.
                if (row.GetValue<string>("CurrencyCode", "RMB").ToUpper() != "RMB")
                {
                    var _rate = Convert.ToDecimal(row.GetValue<decimal>("Rate", 0));
                    // Zero, negative or unparseable rates are rejected, because a missing value
                    // defaults to 0.
                    if (_rate <= 0)
                    {
                        throw new MessageException("请录入正确的汇率");
                    }
                    CalculationProcess.NumberType numberType = CalculationProcess.NumberType.ExchangeRate;//汇率
                    var _calculationProcess = new CalculationProcess(dbContext, _configInfo);
                    // Both the decimal places and the size limits come from the system settings
                    // read by CalculationProcess for the ExchangeRate type.
                    if (!_calculationProcess.CheckNumberLength(_rate, numberType, 0))//汇率小数位数
                    {
                        throw new MessageException("“汇率”小数位数大于" + _calculationProcess.GetDigitByType(numberType) + "位!");
                    }
                    if (!_calculationProcess.CheckNumberSize(_rate, numberType))
                    {
                        throw new MessageException("“汇率”大小超出系统允许最大范围!最大值为" + _calculationProcess.GetMaxValeByType(numberType));
                    }
                }
            }
        }
        /// <summary> 表体处理</summary>
        private void BodyProcess(IDbContext dbContext, IHashObject row)
        {
            string errMsg = string.Empty;
            if (string.IsNullOrEmpty(row.GetValue<string>("AUserCode", "")))
            {
                // Only PreGather gets the receiving-account wording; every other bill type gets
                // the paying-account wording.
                if (excelType == ExcelType.PreGather)
                {
                    throw new MessageException("请录入具体的收款账户");
                }
                else
                {
                    throw new MessageException("请录入具体的付款账户");
                }
            }
            //科目Code检查并补充科目id
            var _AccountProcess = new AcItemsProcess(dbContext, _configInfo);
            // This resolves AUserCode against the accounts allowed for this bill type and writes
            // the result back into the row.
            errMsg = _AccountProcess.Process(row, excelType);
            if (!string.IsNullOrEmpty(errMsg))
            {
                throw new MessageException(errMsg);
            }
            //原币：原币不为null，且不等于0，必须是数字类型，长度不超过限制
            if (!string.IsNullOrEmpty(row.GetValue<string>("NTotal", "")))
            {
                // The pattern allows an optional minus sign, digits, and an optional dot with more
                // digits, so "12", "-3.5" and "7." pass, but ".5", "1e3" and "1,000" fail.
                string pattern = @"^-?\d+\.?\d*$";
                if (!System.Text.RegularExpressions.Regex.IsMatch(row.GetValue<string>("NTotal", ""), pattern))
                    throw new MessageException("“原币金额”必须为数字类型！");
                decimal _topc = row.GetValue<decimal>("NTotal", 0);
                // Negative amounts pass this check; only an exact zero is rejected.
                if (_topc == 0)
                {
                    throw new MessageException("请录入具体原币金额的数据，不能是等于0的数字！");
                }
                CalculationProcess calculationProcess = new CalculationProcess(dbContext, _configInfo);
                CalculationProcess.NumberType numberType = CalculationProcess.NumberType.OriginalCurrency;
                if (!calculationProcess.CheckNumberLength(_topc, numberType, 0))//原币小数位数
                {
                    throw new MessageException("“原币金额”小数位数大于" + calculationProcess.GetDigitByType(numberType) + "位!");
                }
                if (!calculationProcess.CheckNumberSize(_topc, numberType))
                {
                    throw new MessageException("“原币金额”大小超出系统允许最大范围!最大值为" + calculationProcess.GetMaxValeByType(numberType));
                }
            }
            else
            {
                throw new MessageException("请录入原币金额");
            }
            //摘要不为空的情况下
            if (!string.IsNullOrEmpty(row.GetValue<string>("Remarks", "")))
            {
                var _CharProcess = new CharProcess(dbContext, _configInfo);
                // The remarks text and the number 600 are passed to CharProcess, and any message
                // it returns rejects the row.
                errMsg = _CharProcess.Process(row, 600);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    throw new MessageException(errMsg);
                }
            }
        }

        private static string GetIP()
        {
            if (System.Web.HttpContext.Current == null)
                return string.Empty;
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
            if (Request == null) return string.Empty;
            string res = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(res))
                res = Request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(res))
                res = Request.UserHostAddress;


            string patten = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(res) && System.Text.RegularExpressions.Regex.IsMatch(res, patten))
                return res;


            return "127.0.0.1";
        }
    }
}
