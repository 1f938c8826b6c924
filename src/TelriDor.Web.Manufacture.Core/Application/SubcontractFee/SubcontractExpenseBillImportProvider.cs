/*
 * Turns imported Excel data for subcontract fee bills into save DTOs and reports a result for each
 * spreadsheet row. Verify walks a list of bill models, each covering DetailNum rows, and adds
 * DetailNum results for every bill; it also writes ErrMsg onto each bill it checks and fills in a
 * missing AlertDay. SaveExcelData then walks the same kind of list and skips bills that carry an
 * ErrMsg. It builds each remaining bill through PackageModel and ConvertUserDefine, imports it
 * through the fee service, and overwrites the matching slots of a result list that must already
 * hold one entry per row.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Repository;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee
{
    /// <summary>
    /// 委外费用Excel导入服务
    /// </summary>
    [IocServiceNamed("SubcontractExpenseBillImportProvider")]
    public class SubcontractExpenseBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Gets one ImportBill call for each bill that reaches saving; that call's result sets the
        /// message for every row of the bill.
        /// </summary>
        public ISubcontractFeeAppService domainService { get; set; }

        public ICreateMapper mapper { get; set; }

        public SubcontractExpenseBillImportProvider(ISubcontractFeeAppService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // rowid is the flat position in resultList across all bills. For example, bills with
            // DetailNum 2, 3 (already failed) and 1 write slots 0–1, jump to 5, then write slot 5.
            var rowid = 0;
            try
            {
                // One DTO is reused for every bill; PackageModel gives it new detail, user-define
                // and account lists on each call, so rows from the previous bill do not carry
                // over.
                var bill = new SubcontractShareFeeIndex_SaveDto();

                var billdatas = data as List<WholeSubcontractExpenseIndexlMode>;

                for (int i = 0; i < billdatas.Count; i++)
                {
                    var x = billdatas[i];
                    // A non-empty ErrMsg keeps the bill from being saved, whether it came from
                    // parsing or was written by Verify on these objects; its slots keep the
                    // results they already hold.
                    if (!string.IsNullOrEmpty(x.ErrMsg))
                    {
                        rowid += x.DetailNum;
                        continue;
                    }
                    PackageModel(bill, x);
                    string mgs = "导入验证失败!";
                    var result = domainService.ImportBill(bill);
                    if (result.IsSuccess())
                    {
                        mgs = "";
                    }
                    else
                    {
                        mgs = result.Msg;
                    }
                    // Every row of the bill gets the same outcome: ReturnID 0 with an empty
                    // message on success, or -2 with the service message on failure.
                    // resultList[rowid] replaces an existing entry, so the list must already hold
                    // one entry per detail row, as the list Verify returns does.
                    for (int j = 0; j < billdatas[i].DetailNum; j++)
                    {
                        resultList[rowid] = new ResultData
                        {
                            ErrMsg = mgs,
                            ReturnID = result.IsSuccess() ? 0 : -2,
                            RowID = rowid
                        };
                        rowid++;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception marks the rows of the current bill and of the bills not yet saved as
                // failed with the exception text; saved rows and rows with their own messages stay.
                for (int j = rowid; j < resultList.Count; j++)
                {
                    if (resultList[j].ReturnID != 0) continue;
                    resultList[j].ErrMsg = ex.Message;
                    resultList[j].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// 把wholeIndexModel转化成Input的单据
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="billdata"></param>
        public void PackageModel(SubcontractShareFeeIndex_SaveDto bill, WholeSubcontractExpenseIndexlMode billdata)
        {
            if (billdata == null) return;
            // Each bill is built as an unaudited draft with BillNumberID -1, made by the session
            // user under the SID from the user settings.
            bill.BillNumberID = -1;
            bill.BillDate = billdata.BillDate; //单据日期
            bill.BillCode = billdata.BillCode; //单据编码
            bill.BillType = BillType.SUBCONTRACT_FEEBILL_VCHTYPE;
            bill.CID = billdata.CID ?? 0;
            bill.EID = billdata.EID ?? 0;
            bill.DID = billdata.DID ?? 0;
            // DealBID is read with .Value, so a missing value throws InvalidOperationException;
            // the catch in SaveExcelData then turns it into a failure message.
            bill.DealBID = billdata.DealBID.Value;
            bill.BID = billdata.BID;
            bill.Rate = billdata.Rate ?? 0;
            bill.AlertDay = billdata.AlertDay; //提示天数
            bill.Explain = billdata.Explain; //摘要
            bill.Comment = billdata.Comment; //备注
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.IfAudit = 0;
            bill.SID = UserInfoSetting.SID;
            bill.AID = billdata.AID ?? 0;
            bill.IfMulAccount = billdata.IfMulAccount ? 1 : 0;
            bill.Details = new List<SubcontractShareFeeDetail_SaveDto>(); //存储明细
            bill.UserDefineDetail = new List<UserDefineBillDetailDto>();
            var defin = new UserDefineBillIndexDto();
            // Text fields 1 to 15 become empty strings when null; the other fields are copied as
            // they are.
            defin.BillDIY_Ud1 = billdata.BillDIY_Ud1 ?? "";
            defin.BillDIY_Ud2 = billdata.BillDIY_Ud2 ?? "";
            defin.BillDIY_Ud3 = billdata.BillDIY_Ud3 ?? "";
            defin.BillDIY_Ud4 = billdata.BillDIY_Ud4 ?? "";
            defin.BillDIY_Ud5 = billdata.BillDIY_Ud5 ?? "";
            defin.BillDIY_Ud6 = billdata.BillDIY_Ud6 ?? "";
            defin.BillDIY_Ud7 = billdata.BillDIY_Ud7 ?? "";
            defin.BillDIY_Ud8 = billdata.BillDIY_Ud8 ?? "";
            defin.BillDIY_Ud9 = billdata.BillDIY_Ud9 ?? "";
            defin.BillDIY_Ud10 = billdata.BillDIY_Ud10 ?? "";
            defin.BillDIY_Ud11 = billdata.BillDIY_Ud11 ?? "";
            defin.BillDIY_Ud12 = billdata.BillDIY_Ud12 ?? "";
            defin.BillDIY_Ud13 = billdata.BillDIY_Ud13 ?? "";
            defin.BillDIY_Ud14 = billdata.BillDIY_Ud14 ?? "";
            defin.BillDIY_Ud15 = billdata.BillDIY_Ud15 ?? "";
            defin.BillDIY_Ud16 = billdata.BillDIY_Ud16;
            defin.BillDIY_Ud17 = billdata.BillDIY_Ud17;
            defin.BillDIY_Ud18 = billdata.BillDIY_Ud18;
            defin.BillDIY_Ud19 = billdata.BillDIY_Ud19;
            defin.BillDIY_Ud20 = billdata.BillDIY_Ud20;
            defin.BillDIY_Ud21 = billdata.BillDIY_Ud21;
            defin.BillDIY_Ud22 = billdata.BillDIY_Ud22;
            defin.BillDIY_Ud23 = billdata.BillDIY_Ud23;
            defin.BillDIY_Ud24 = billdata.BillDIY_Ud24;
            defin.BillDIY_Ud25 = billdata.BillDIY_Ud25;
            defin.BillDIY_Ud26 = billdata.BillDIY_Ud26;
            defin.BillDIY_Ud27 = billdata.BillDIY_Ud27;
            defin.BillDIY_Ud28 = billdata.BillDIY_Ud28;
            defin.BillDIY_Ud29 = billdata.BillDIY_Ud29;
            defin.BillDIY_Ud30 = billdata.BillDIY_Ud30;
            defin.BillDIY_Ud32 = billdata.BillDIY_Ud32;
            bill.UserDefineIndex = defin;
            int index = 0;

            // __RowIndex, counting from 0, pairs each detail with the user-define entry at the
            // same position. Total and NTotal also use .Value and throw when empty.
            foreach (var item in billdata.list)
            {
                bill.Details.Add(new SubcontractShareFeeDetail_SaveDto()
                {
                    __RowIndex = index,
                    SID = UserInfoSetting.SID,
                    AID = item.AId,
                    FeeType=item.FeeType,
                    TypeName=item.FeeTypeInfo,
                    Total = item.Total.Value,
                    NTotal = item.NTotal.Value,
                    Remarks = item.Remarks,
                });

                var defineDetail = new UserDefineBillDetailDto() { __RowIndex = index };
                ConvertUserDefine(defineDetail, item);
                bill.UserDefineDetail.Add(defineDetail);

                index++;
            }
            var defaultList = new List<ATypeDetailEntity>();
            foreach (var add in billdata.MultATypeList)
            {
                defaultList.Add(new ATypeDetailEntity
                {
                    AID = add.AID,
                    NTotalInMoney = add.NTotalInMoney,
                    TotalInMoney = add.TotalInMoney
                });
            }
            bill.MultAType = defaultList;
            // The header totals are sums over the account split; for example, account amounts 100
            // and 50 give 150, and an empty MultATypeList gives 0.
            bill.NTotalInMoney = bill.MultAType.Sum(s => s.NTotalInMoney);
            bill.TotalInMoney = bill.MultAType.Sum(s => s.TotalInMoney);
        }

        /// <summary>
        /// Copies a detail row's user-define fields with the same null handling as the header:
        /// fields 1 to 15 default to "", and the rest pass through unchanged.
        /// </summary>
        public void ConvertUserDefine(UserDefineBillDetailDto define, WholeSubcontractExpenseBillModel model)
        {
            define.BillDIY_Ud1 = model.BillDIY_Ud1 ?? "";
            define.BillDIY_Ud2 = model.BillDIY_Ud2 ?? "";
            define.BillDIY_Ud3 = model.BillDIY_Ud3 ?? "";
            define.BillDIY_Ud4 = model.BillDIY_Ud4 ?? "";
            define.BillDIY_Ud5 = model.BillDIY_Ud5 ?? "";
            define.BillDIY_Ud6 = model.BillDIY_Ud6 ?? "";
            define.BillDIY_Ud7 = model.BillDIY_Ud7 ?? "";
            define.BillDIY_Ud8 = model.BillDIY_Ud8 ?? "";
            define.BillDIY_Ud9 = model.BillDIY_Ud9 ?? "";
            define.BillDIY_Ud10 = model.BillDIY_Ud10 ?? "";
            define.BillDIY_Ud11 = model.BillDIY_Ud11 ?? "";
            define.BillDIY_Ud12 = model.BillDIY_Ud12 ?? "";
            define.BillDIY_Ud13 = model.BillDIY_Ud13 ?? "";
            define.BillDIY_Ud14 = model.BillDIY_Ud14 ?? "";
            define.BillDIY_Ud15 = model.BillDIY_Ud15 ?? "";
            define.BillDIY_Ud16 = model.BillDIY_Ud16;
            define.BillDIY_Ud17 = model.BillDIY_Ud17;
            define.BillDIY_Ud18 = model.BillDIY_Ud18;
            define.BillDIY_Ud19 = model.BillDIY_Ud19;
            define.BillDIY_Ud20 = model.BillDIY_Ud20;
            define.BillDIY_Ud21 = model.BillDIY_Ud21;
            define.BillDIY_Ud22 = model.BillDIY_Ud22;
            define.BillDIY_Ud23 = model.BillDIY_Ud23;
            define.BillDIY_Ud24 = model.BillDIY_Ud24;
            define.BillDIY_Ud25 = model.BillDIY_Ud25;
            define.BillDIY_Ud26 = model.BillDIY_Ud26;
            define.BillDIY_Ud27 = model.BillDIY_Ud27;
            define.BillDIY_Ud28 = model.BillDIY_Ud28;
            define.BillDIY_Ud29 = model.BillDIY_Ud29;
            define.BillDIY_Ud30 = model.BillDIY_Ud30;
            define.BillDIY_Ud32 = model.BillDIY_Ud32;
        }

        public override List<ResultData> Verify(object data)
        {
            //结果集合
            try
            {
                List<ResultData> list = new List<ResultData>();
                var dataList = data as List<WholeSubcontractExpenseIndexlMode>;
                // i is the bill's 1-based position, not its spreadsheet row, so every row of one
                // bill shares the same RowID.
                var i = 1;
                foreach (var item in dataList)
                {
                    if (string.IsNullOrEmpty(item.ErrMsg))
                    {
                        // The validation message is written onto item.ErrMsg, and SaveExcelData
                        // later checks that field to skip the bill.
                        var result = VerifyDetaiData(item.list, item);
                        item.ErrMsg = result?.ErrorMessage ?? "";
                        AddValidResult(list, result, i, item.DetailNum, item.ErrNum);
                    }
                    else
                    {
                        for (int j = 0; j < item.DetailNum; j++)
                        {
                            // With ErrNum set, only the row at that zero-based offset in the bill
                            // shows the bill's message and the other rows get a generic failure.
                            // Without ErrNum, every row shows the message. For example, DetailNum
                            // 3 with ErrNum 1 gives generic, message, generic.
                            var mgs = item.ErrNum.HasValue ? "导入验证失败!" : item.ErrMsg;
                            if (item.ErrNum.HasValue && j == item.ErrNum)
                                mgs = item.ErrMsg;
                            var nresult = new ResultData(i, -2, mgs);
                            list.Add(nresult);
                        }
                    }
                    i++;
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds detailNum results for one bill: ReturnID 0 with empty text when validation passed,
        /// otherwise -2 under the same ErrNum rule as the already-failed branch in Verify.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
                return;
            }
            for (int i = 0; i < detailNum; i++)
            {
                var mgs = errorNum.HasValue ? "导入验证失败" : input.ErrorMessage;
                // i == errorNum is false when errorNum is null; in that case mgs is used, and it
                // then holds the validation message.
                output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : mgs));
            }
        }

        /// <summary>
        /// Returns null when the bill passes. A negative AlertDay fails and 0 passes. A missing
        /// AlertDay is set to 9999 on the model, and PackageModel later copies that value into the
        /// saved bill.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeSubcontractExpenseBillModel> list, WholeSubcontractExpenseIndexlMode dto)
        {
            if (dto.AlertDay != null)
            {
                if (dto.AlertDay.Value < 0)
                {
                    return new ValidationResult("单据收款期限不能小于0！");
                }
            }
            else
            {
                dto.AlertDay = 9999;
            }
            return null;
        }
    }
}
