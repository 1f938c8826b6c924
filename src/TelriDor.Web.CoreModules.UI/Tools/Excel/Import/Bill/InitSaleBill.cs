/*
 * Imports sale bills from an Excel data table. Rows are grouped into bill models that each carry a
 * "NewDetails" list. The head of each bill and each of its detail rows are checked and filled in
 * by process helpers that share one database context, and any error text is stored on the detail
 * rows. ImportBill then saves only bills whose details carry no error, and writes any save error
 * back onto those details; DealMessage copies each detail's outcome into the sheet's "result"
 * column. PreCheckAndDataTableToBillList or HashObjectListToBillList must run before the other
 * methods, because both replace the bill list those methods read.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    public class InitSaleBill : Bill, IBill
    {
        /// <summary>
        /// Stays null until one of the two conversion methods runs, so GetBillList, ImportBill and
        /// DealMessage throw a NullReferenceException if called earlier.
        /// </summary>
        private List<InitSaleBillModel> _importBillList;
        private ICreateMapper mapper { get; set; }

        public ConfigInfo configInfo { get; set; }

        public List<object> GetBillList()
        {
            var result = new List<object>();
            foreach (var item in _importBillList)
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Detail collection names passed to DataAssembly when splitting rows into bills; the
        /// single entry is the same name as the NewDetails list read throughout this class.
        /// </summary>
        List<string> _detailNames;
        public InitSaleBill()
        {
            _detailNames = new List<string>();
            _detailNames.Add("NewDetails");
        }

        public void PreCheckAndDataTableToBillList(DataTable excelData, List<Column> columns)
        {
            _importBillList = new List<InitSaleBillModel>();
            // How rows are grouped into bills and details is decided inside DataAssembly, not
            // here.
            var datas = DataAssembly.DataTableConvertBillEntityList<InitSaleBillModel, InitSaleBillDetailModel>(excelData, _detailNames);

            String errMsg = String.Empty;
            // One context is opened for the whole loop and stored in the inherited _dbContext
            // field, which HeadProcess and BodyProcess hand to every helper they create.
            using (_dbContext = DbContextFacotry.Create())
            {
                foreach (var data in datas)
                {
                    // Bills are added before they are checked, so failing bills stay in the list
                    // and DealMessage can still report their rows.
                    _importBillList.Add(data);
                    // configInfo must be set before this call, or reading billtype throws.
                    data.BillType = configInfo.billtype;
                    #region 表头
                    {
                        errMsg = HeadProcess(data);
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            // A head error is copied onto every detail because results are
                            // reported per sheet row; the bill's body checks are then skipped.
                            for (int i = 0; i < data.NewDetails.Count; i++)
                            {
                                data.NewDetails[i].ErrorMsg = errMsg;
                            }
                            continue;
                        }
                    }
                    #endregion
                    #region 表体
                    {
                        foreach (var detail in data.NewDetails)
                        {
                            // Each detail is checked on its own, so one failing detail does not
                            // stop checks on its siblings.
                            errMsg = BodyProcess(data, detail);
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                detail.ErrorMsg = errMsg;
                                continue;
                            }
                        }
                    }
                    #endregion
                }
            }
        }

        public void HashObjectListToBillList(List<Galbenia.Web.Script.HashObject> billListData)
        {
            // Rebuilds the list from posted objects without running head or body checks.
            _importBillList = new List<InitSaleBillModel>();
            foreach (var item in billListData)
            {
                InitSaleBillModel importBillModel = item.ToEntity<InitSaleBillModel>();
                _importBillList.Add(importBillModel);
            }

        }
        public void ImportBill()
        {
            ISaleBillAppService appService = Manger.Resolve<ISaleBillAppService>();
            mapper = Manger.Resolve<ICreateMapper>();
            //表单数据

            var saleBillDatas = _importBillList.Where(bill => bill.NewDetails.Count(detail => !string.IsNullOrEmpty(detail.ErrorMsg)) == 0);
            // A bill is saved only if none of its details has an error message, so a single bad
            // row holds back the whole bill.
            foreach (var data in saleBillDatas)
            {
                // Head fields are mapped with a mapping defined inline on this call; details are
                // mapped separately into Details afterwards.
                var input = mapper.Map<SaleBillInput>(data, config =>
                {
                    config.CreateMap<InitSaleBillModel, SaleBillInput>();
                });
                input.Details = mapper.Map<List<SaleInputDetail>>(data.NewDetails);
                BillResultOutput saveResult = appService.Save(input);
                if (saveResult.Errors != null && saveResult.Errors.Count > 0
                    || saveResult.Result != null && !string.IsNullOrEmpty(saveResult.Result.Message))
                {
                    // When Errors has items, the first error is used. Otherwise Result carries a
                    // message, because this branch is entered only when the list has items or when
                    // Result carries a message.
                    string message = saveResult.Errors != null && saveResult.Errors.Count > 0 ? saveResult.Errors[0].ErrorMessage : saveResult.Result.Message;
                    if (!string.IsNullOrEmpty(message))
                    {
                        // The message is copied by index up to the count of mapped input details,
                        // which relies on the mapping keeping one input detail per model detail,
                        // in the same order.
                        for (int j = 0; j < input.Details.Count; j++)
                        {
                            data.NewDetails[j].ErrorMsg = message;
                        }
                        continue;
                    }
                }
                else
                {

                    // After a successful save, a log entry is written only when a logger is
                    // registered under this name and that logger reports that writing is on.
                    var opLog = IocInstance.Resolve<Web.Logger.ILoggerAction>("BillOperationLogExecute");
                    if (opLog != null)
                    {
                        if (opLog.IsWrite("BillOperationLogExecute"))
                        {
                            BillOperationLogHandler.RecordExcelBillLog(input);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks bills and their details in order with one running row index, so the n-th detail
        /// overall is written to sheet row n. For example, bills with 2 and 3 details fill rows 0
        /// to 4. Rows without an error get the caller's word followed by the success suffix.
        /// </summary>
        public DataTable DealMessage(DataTable excelData, string validOrSave)
        {
            var infos = new List<string>();
            int dataTableIndex = 0;
            foreach (var item in _importBillList)
            {

                foreach (var detail in item.NewDetails)
                {
                    if (!string.IsNullOrEmpty(detail.ErrorMsg))
                    {
                        excelData.Rows[dataTableIndex]["result"] = detail.ErrorMsg;
                    }
                    else
                    {
                        excelData.Rows[dataTableIndex]["result"] = validOrSave + "成功!";
                    }
                    dataTableIndex++;
                }
            }
            return excelData;
        }

        /// <summary>
        /// 处理表头内容
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bill"></param>
        /// <returns></returns>
        private string HeadProcess<T>(T bill)
        {
            string result = string.Empty;

            // PreIniProcess runs before PreProcess, and each later check returns on its first
            // error, so only the first head error is reported.
            BillHeadProcess headProcess = new BillHeadProcess(_dbContext, configInfo);
            headProcess.PreIniProcess(bill);
            result = headProcess.PreProcess(bill);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // All base-info checks for the head are requested at once by combining the flags.
            result = headProcess.BaseChecker(bill, enumBaseInfoChecker.Stype |
                                                    enumBaseInfoChecker.DealBtypeCustomer |
                                                    enumBaseInfoChecker.BtypeCustomer |
                                                    enumBaseInfoChecker.Etype |
                                                    enumBaseInfoChecker.Department |
                                                    enumBaseInfoChecker.Currency |
                                                    enumBaseInfoChecker.AcAccountWithCurrency);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // A missing AlertDay comes back as the DefaultNumberValue.PI sentinel and is replaced
            // with 9999. A supplied value must satisfy 0 < value <= 9999, so 0 or 10000 returns
            // the error below.
            decimal AlertDay = bill.GetDecimalValue("AlertDay") ?? DefaultNumberValue.PI;
            if (AlertDay.Equals(DefaultNumberValue.PI))
            {
                bill.SetPropertyValue("AlertDay", 9999);
            }
            else
            {
                if (AlertDay > 0 && AlertDay <= 9999)
                {

                }
                else
                {
                    return "收款期限必须大于零且小于等于9999!";
                }
            }
            CalculationProcess calcuProcess = new CalculationProcess(_dbContext, configInfo);

            result = calcuProcess.NCompleteTotalChecker(bill, false);
            if (!string.IsNullOrEmpty(result)) return result;

            KtypeProcess ktypeProcess = new KtypeProcess(_dbContext, configInfo);

            // The head warehouse is checked as outbound stock, with 0 passed as the third
            // argument.
            result = ktypeProcess.Process(bill, StockType.Out, 0, true);
            if (!string.IsNullOrEmpty(result)) return result;
            return string.Empty;
        }

        /// <summary>
        /// Runs the body checks in a fixed order and returns the first error. Later steps rely on
        /// values set by earlier ones, such as KID being set before the cargo check.
        /// </summary>
        private string BodyProcess<T, U>(T bill, U detail)
        {
            string result = string.Empty;

            EmployeeProcess employeeProcess = new EmployeeProcess(_dbContext, configInfo);
            result = employeeProcess.CheckBuyOrSaleMinDiscount(detail);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // Employee details are set only after the minimum-discount check has passed.
            employeeProcess.SetEmployeeInfo(detail);
            #region 有效期

            DateProcess dateProcess = new DateProcess(_dbContext, configInfo);
            result = dateProcess.ProduceValidDateProcess(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            #endregion
            #region 商品编号
            PtypeProcess bodyptypeprocess = new PtypeProcess(_dbContext, configInfo);
            Result write_result = bodyptypeprocess.PtypeInfo(detail);
            if (!string.IsNullOrEmpty(write_result.errorMsg))
            {
                return write_result.errorMsg;
            }
            #endregion
            result = bodyptypeprocess.PtypeUnitInfo(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            #region 出库仓库
            KtypeProcess ktypeProcess = new KtypeProcess(_dbContext,configInfo);
            // The bill's SID is passed through, with 2 used when SID is missing.
            result = ktypeProcess.Process(detail, StockType.Out, bill.GetIntValue("SID") ?? 2, true);
            if (!string.IsNullOrEmpty(result)) return result;
            // Copies the outbound warehouse resolved above into KID.
            detail.SetPropertyValue("KID", detail.GetIntValue("KOutID"));
            #endregion
            #region 生产厂家
            CargoProcess cargoProcess = new CargoProcess(_dbContext, configInfo);
            result = cargoProcess.Process(bill, detail, CargoType.Out);
            if (!string.IsNullOrEmpty(result)) return result;
            #endregion

            CalculationProcess calcuProcess = new CalculationProcess(_dbContext, configInfo);
            result = calcuProcess.CalculaProcess(bill, detail);
            if (!string.IsNullOrEmpty(result)) return result;

            // Number formatting runs only after the calculation has returned no error.
            calcuProcess.FormatNumberProcess(detail);
            return string.Empty;
        }



        /// <summary>
        /// Always returns a new empty list; this importer stores its errors on the detail rows
        /// instead.
        /// </summary>
        public List<ResultData> GetResultList()
        {
            return new List<ResultData>();
        }

        /// <summary>
        /// The explicit interface member forwards to the base class implementation.
        /// </summary>
        void IBill.PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig config, bool IsMaterial, bool IsProcedure)
        {
            base.PreCheckAndDataTableToBillList(excelData, config, IsMaterial, IsProcedure);
        }
    }
}
