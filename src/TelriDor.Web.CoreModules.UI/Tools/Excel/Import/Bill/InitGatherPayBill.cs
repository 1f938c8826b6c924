/*
 * Imports receipt and payment bills from an Excel sheet, checks each bill head and each detail
 * row, writes a per-row result back into the sheet and saves the bills that passed. The
 * constructor fixes the bill type. Then `DataTableToBillList` (or `HashObjectListToBillList`,
 * which does no checks) fills `_importBillList`. `DealMessage` copies each detail's `ErrorMsg`
 * into the sheet's "result" column, and `SaveBill` sends the clean bills to the application
 * service picked by bill type. Head and body checks use the inherited `_dbContext`, which lives
 * only while `DataTableToBillList` runs.
 */
using AutoMapper;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.GatherBill;
using TelriDor.Web.CommonModules.EntityHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 收付款核销引入
    /// </summary>
    public class InitGatherPayBill : Bill, IBill
    {
        /// <summary>
        /// Bills parsed in the latest import, replaced on each call to `DataTableToBillList` or
        /// `HashObjectListToBillList`. `DealMessage`, `GetBillList` and `SaveBill` read it, so one
        /// of those two must run first.
        /// </summary>
        private List<InitGatherPayBillModel> _importBillList;

        /// <summary>
        /// Names of the detail collections the converter fills; "NewDetails" matches the detail
        /// list the rest of this class reads.
        /// </summary>
        private List<string> _detailNames;

        //收款还是付款?
        private readonly bool _gather;

        /// <summary>
        /// The bill type is stored as an `ExcelType`, which `SaveBill` switches on. The gather flag
        /// picks a customer or vendor lookup in `BodyProcess`.
        /// </summary>
        public InitGatherPayBill(bool gather, int billtype)
        {
            _configInfo.SetBillType((ExcelType)billtype);
            _detailNames = new List<string>() { "NewDetails" };
            _gather = gather;
        }

        /// <summary>
        /// 将上传文件数据源转化为实体
        /// </summary>
        /// <param name="excelData">excel原始数据</param>
        public void DataTableToBillList(DataTable excelData)
        {
            // The list is reset before conversion, so when conversion returns null the list is
            // left empty rather than holding an earlier import.
            _importBillList = new List<InitGatherPayBillModel>();

            var list = EntityHelper.DataAssembly.DataTableConvertBillEntityList<InitGatherPayBillModel, InitGatherPayBillDetailModel>(excelData, _detailNames);
            if (list == null)
            {
                return;
            }

            // `HeadProcess` and `BodyProcess` build their processors from `_dbContext`, so they
            // may only run inside this using block.
            using (_dbContext = DbContextFacotry.Create(string.Empty))
            {
                foreach (var bill in list)
                {
                    // A bill is added before it is checked, so bills with errors stay in the list
                    // and `DealMessage` still finds one entry per sheet row.
                    _importBillList.Add(bill);

                    //单据类型
                    bill.BillType = _configInfo.billtype;

                    //单据头的处理，并验证
                    var result = HeadProcess(bill);
                    //如果单据头处理错误，则表格数据剩余部分也报错
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Errors are kept per detail and reported per row, so a head error is
                        // copied onto every detail row of the bill and body checks are skipped.
                        for (var i = 0; i < bill.NewDetails.Count; i++)
                        {
                            bill.NewDetails[i].ErrorMsg = result;
                        }
                        continue;
                    }

                    //单据体的处理，并验证
                    foreach (var detail in bill.NewDetails)
                    {
                        // Every detail is checked even after another detail fails, so each row
                        // gets its own message. `SaveBill` still skips the whole bill.
                        result = BodyProcess(bill, detail);
                        if (!string.IsNullOrEmpty(result))
                        {
                            detail.ErrorMsg = result;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 单据头的处理，并验证
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bill"></param>
        /// <returns></returns>
        private string HeadProcess<T>(T bill)
        {
            // Runs `PreIniProcess`, then `PreProcess`, then `BaseChecker` with the listed checks,
            // and returns the first non-empty message or an empty string.
            var result = string.Empty;

            //单据头处理
            var head = new BillHeadProcess(_dbContext, _configInfo);

            //单据头预处理
            head.PreIniProcess(bill);

            //单据头预处理
            result = head.PreProcess(bill);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            //验证单据基本信息
            result = head.BaseChecker(bill, enumBaseInfoChecker.Stype | enumBaseInfoChecker.Etype | enumBaseInfoChecker.Department | enumBaseInfoChecker.Currency | enumBaseInfoChecker.AcAccountWithCurrency);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// 单据体的处理，并验证
        /// </summary>
        /// <typeparam name="T">单据头类型</typeparam>
        /// <typeparam name="U">单据分录类型</typeparam>
        /// <param name="bill"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        private string BodyProcess<T,U>(T bill,U detail)
        {
            var result = string.Empty;

            // The detail is marked as draft before the business unit lookup and the calculation.
            detail.SetPropertyValue("Draft", 1);

            // Resolves the detail's business unit. All kinds are allowed when
            // `UserConfigSetting.BtypeAll` is set; otherwise customers for receipts and vendors
            // for payments. A non-empty result ends the body checks.
            result = new BtypeProcess(_dbContext, _configInfo).Process(detail, UserConfigSetting.BtypeAll ? BtypeProcess.bType.All : (_gather ? BtypeProcess.bType.Customer : BtypeProcess.bType.Vendor ), 1);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            //计算
            var cal = new CalculationProcess(_dbContext, _configInfo);

            //验证并封装子表数据
            result = CheckData(detail, cal);

            // `CheckData` already rejected bad amounts, so past this point `NTotal` is positive
            // and `NCompleteTotal` lies between 0 and `NTotal`.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // The -1 default cannot be reached here, because `CheckData` returned an error for a
            // missing or non-positive `NTotal`.
            decimal nTotal = detail.GetDecimalValue("NTotal") ?? -1;

            //汇率
            decimal rate = bill.GetDecimalValue("Rate")??1;

            // The bill must expose a `calcType` property holding a `CalcType`; it is read by
            // reflection and passed to `CalNTotal`.
            var calcType =(CalcType) bill.GetPropertyInfo("calcType").GetValue(bill);

            decimal total;
            // `Total` is worked out from the original-currency amount, the calc type and the rate.
            // With no rate on the bill, a rate of 1 is passed.
            cal.CalNTotal(nTotal, out total, calcType, rate);

            detail.SetPropertyValue("Total", total);
            // Formatting runs after `Total` is set, so the new value is formatted together with
            // the rest of the detail.
            cal.FormatNumberProcess(detail);

            return string.Empty;
        }

        /// <summary>
        /// 验证并封装子表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <param name="calc"></param>
        /// <returns></returns>
        public string CheckData<T>(T detail,CalculationProcess calc)
        {
            // Checks run in order and the first failure is returned. A missing `NTotal` becomes -1
            // and fails the first check. A missing `NCompleteTotal` becomes 0 and passes. With
            // `NTotal` 100 and `NCompleteTotal` 150, every single-value check passes and the last
            // comparison rejects the row.
            decimal nTotal = detail.GetDecimalValue("NTotal") ?? -1;
            decimal nCompleteTotal = detail.GetDecimalValue("NCompleteTotal") ?? 0;

            //验证原币金额
            if (nTotal <= 0)
            {
                return "原币金额没填或原币金额小于等于零!";
            }
            if (!calc.CheckDecimalFractionLenByType(nTotal, CalculationProcess.NumberType.Total))
            {
                return "原币金额小数位数大于2位!";
            }
            if (!calc.CheckDecimalSizeByType(nTotal, CalculationProcess.NumberType.Total))
            {
                return "原币金额大小超出系统允许最大范围!";
            }

            //验证已结算原币
            if (nCompleteTotal < 0)
            {
                return "已结算原币不能小于零!";
            }
            if (!calc.CheckDecimalFractionLenByType(nCompleteTotal, CalculationProcess.NumberType.Total))
            {
                return "已结算原币金额小数位数大于2位!";
            }
            if (!calc.CheckDecimalSizeByType(nCompleteTotal, CalculationProcess.NumberType.Total))
            {
                return "已结算原币金额大小超出系统允许最大范围!";
            }
            if (nCompleteTotal > nTotal)
            {
                return "已结算原币金额不能大于原币金额!";
            }

            return string.Empty;

        }

        /// <summary>
        /// 处理消息值
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="validOrSave"></param>
        /// <returns></returns>
        public DataTable DealMessage(DataTable excelData, string validOrSave = "验证")
        {
            // `index` walks the details of all bills in list order, so sheet row n must hold the
            // n-th detail as the converter produced it. For example, bill A with two details fills
            // rows 0 and 1, and bill B with one detail fills row 2.
            var index = 0;

            foreach (var bill in _importBillList)
            {
                foreach (var detail in bill.NewDetails)
                {
                    if (!string.IsNullOrEmpty(detail.ErrorMsg))
                    {
                        excelData.Rows[index]["result"] = detail.ErrorMsg;
                    }
                    else
                    {
                        // Success text is built from the caller's word; the default gives "验证成功!".
                        excelData.Rows[index]["result"] = validOrSave + "成功!";
                    }
                    index++;
                }
            }

            return excelData;
        }

        /// <summary>
        /// 得到导入的单据数据
        /// </summary>
        /// <returns></returns>
        public List<object> GetBillList()
        {
            // Returns a new list holding the same bill objects, typed as `object`.
            var billList = new List<object>();
            foreach (var bill in _importBillList)
            {
                billList.Add(bill);
            }
            return billList;
        }

        /// <summary>
        /// 直接通过哈希表的值来创建导入的单据数据
        /// </summary>
        /// <param name="billListData"></param>
        public void HashObjectListToBillList(List<HashObject> billListData)
        {
            // Rebuilds the bill list straight from hash data. No head or body processing runs, so
            // each bill's values and messages are used as converted.
            _importBillList = new List<InitGatherPayBillModel>();
            foreach (HashObject obj in billListData)
            {
                var bill = obj.ToEntity<InitGatherPayBillModel>();
                _importBillList.Add(bill);
            }
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        public void SaveBill()
        {
            // Only the four receipt/payment add and reduce types are handled. For any other bill
            // type nothing is saved.
            switch (_configInfo.billtype)
            {
                //收款单(增加)
                case ExcelType.GETMONEY_ADD_VCHTYPE:
                    //aplication服务
                    var app = Manger.Resolve<IGatherAddBillAppService>();

                    // Keeps only bills with no error on any detail. The query is lazy and runs as
                    // the foreach reads it.
                    var billsGatherAdd = _importBillList.Where(bill => bill.NewDetails.Count(detail => !string.IsNullOrEmpty(detail.ErrorMsg)) == 0);

                    foreach (var bill in billsGatherAdd)
                    {
                        // Head and details are mapped separately; the details come from the same
                        // `NewDetails` list, so `input.Details` and `NewDetails` have the same
                        // count.
                        var input = Mapper.Map<GatherAddBillInput>(bill);
                        input.Details = Mapper.Map<List<GatherAddBillInputDetail>>(bill.NewDetails);
                        var result = app.Save(input);
                        // The save counts as failed when the service returns any error or a
                        // non-empty result message.
                        if ((result.Errors != null && result.Errors.Count > 0) || !string.IsNullOrEmpty(result.Result?.Message))
                        {
                            // When Errors is non-empty, the first error's text is used even if
                            // Result also carries a message. The Result message is used only when
                            // Errors is null or empty.
                            var message = result.Errors == null || result.Errors.Count == 0 ? result.Result.Message : result.Errors[0].ErrorMessage;

                            //保存单据失败
                            if (!string.IsNullOrEmpty(message))
                            {
                                // The failure message goes onto every detail of the bill, so
                                // `DealMessage` shows it on each of the bill's rows.
                                for (var i = 0; i < input.Details.Count; i++)
                                {
                                    bill.NewDetails[i].ErrorMsg = message;
                                }
                            }
                        }
                        else
                        {
                            //记录操作日志
                            ILoggerAction action = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                            // After a successful save, the operation log is written only when the
                            // named logger action resolves and reports it should write.
                            if (action != null && action.IsWrite("BillOperationLogExecute"))
                            {
                                BillOperationLogHandler.RecordExcelBillLog(input);
                            }
                        }
                    }
                    break;

                //收款单(减少)
                case ExcelType.GETMONEY_REDUCE_VCHTYPE:
                    //aplication服务
                    var appGatherReduce = Manger.Resolve<IGatherReduceBillAppService>();

                    var billsGatherReduce = _importBillList.Where(bill => bill.NewDetails.Count(detail => !string.IsNullOrEmpty(detail.ErrorMsg)) == 0);

                    foreach (var bill in billsGatherReduce)
                    {
                        var input = Mapper.Map<GatherReduceBillInput>(bill);
                        input.Details = Mapper.Map<List<GatherReduceBillInputDetail>>(bill.NewDetails);
                        // Same mapping, save and error handling as the receipt-add case, with the
                        // reduce-receipt service and input types. On success nothing further is
                        // done here.
                        var result = appGatherReduce.Save(input);
                        if ((result.Errors != null && result.Errors.Count > 0) || !string.IsNullOrEmpty(result.Result?.Message))
                        {
                            var message = result.Errors == null || result.Errors.Count == 0 ? result.Result.Message : result.Errors[0].ErrorMessage;

                            //保存单据失败
                            if (!string.IsNullOrEmpty(message))
                            {
                                for (var i = 0; i < input.Details.Count; i++)
                                {
                                    bill.NewDetails[i].ErrorMsg = message;
                                }
                            }
                        }
                    }
                    break;

                //付款单(增加)
                case ExcelType.PUTMONEY_ADD_VCHTYPE:
                    //aplication服务
                    var appPayAdd = Manger.Resolve<IPayAddBillAppService>();

                    var billsPayAdd = _importBillList.Where(bill => bill.NewDetails.Count(detail => !string.IsNullOrEmpty(detail.ErrorMsg)) == 0);

                    foreach (var bill in billsPayAdd)
                    {
                        var input = Mapper.Map<PayAddBillInput>(bill);
                        input.Details = Mapper.Map<List<PayAddBillInputDetail>>(bill.NewDetails);
                        // Same mapping, save and error handling as the receipt-add case, with the
                        // pay-add service and input types. On success nothing further is done
                        // here.
                        var result = appPayAdd.Save(input);
                        if ((result.Errors != null && result.Errors.Count > 0) || !string.IsNullOrEmpty(result.Result?.Message))
                        {
                            var message = result.Errors == null || result.Errors.Count == 0 ? result.Result.Message : result.Errors[0].ErrorMessage;

                            //保存单据失败
                            if (!string.IsNullOrEmpty(message))
                            {
                                for (var i = 0; i < input.Details.Count; i++)
                                {
                                    bill.NewDetails[i].ErrorMsg = message;
                                }
                            }
                        }
                    }
                    break;

                //付款单(减少)
                case ExcelType.PUTMONEY_REDUCE_VCHTYPE:
                    //aplication服务
                    var appPayReduce = Manger.Resolve<IPayReduceBillAppService>();

                    var billsPayReduce = _importBillList.Where(bill => bill.NewDetails.Count(detail => !string.IsNullOrEmpty(detail.ErrorMsg)) == 0);

                    foreach (var bill in billsPayReduce)
                    {
                        var input = Mapper.Map<PayReduceBillInput>(bill);
                        input.Details = Mapper.Map<List<PayReduceBillInputDetail>>(bill.NewDetails);
                        // Same mapping, save and error handling as the receipt-add case, with the
                        // pay-reduce service and input types. On success nothing further is done
                        // here.
                        var result = appPayReduce.Save(input);
                        if ((result.Errors != null && result.Errors.Count > 0) || !string.IsNullOrEmpty(result.Result?.Message))
                        {
                            var message = result.Errors == null || result.Errors.Count == 0 ? result.Result.Message : result.Errors[0].ErrorMessage;

                            //保存单据失败
                            if (!string.IsNullOrEmpty(message))
                            {
                                for (var i = 0; i < input.Details.Count; i++)
                                {
                                    bill.NewDetails[i].ErrorMsg = message;
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
