/*
 * Imports price-response bills from parsed Excel rows, where each header row carries its detail
 * lines and fee-share entries. Verify checks each header row with VerifyDetaiData and emits one
 * ResultData per detail line. SaveExcelData overwrites entries in a result list that must already
 * hold one entry per detail line, in the same flat order. For each row without an error,
 * SaveExcelData maps it, turns fee shares into fee accounts, converts fees in DetailFeeTotal,
 * fills defaults in PackageModel and imports the bill through the domain service. ReturnID 0 marks
 * success and -2 marks failure.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill
{
    /// <summary>
    /// 应价单导入Excel处理接口(IWholeBillImport)
    /// </summary>
    [IocServiceNamed("PriceResponseBillImportProvider")]
    public class PriceResponseBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Injected through the constructor; SaveExcelData uses it to copy each Excel row onto a
        /// new bill entity.
        /// </summary>
        private ICreateMapper mapper { get; set; }

        /// <summary>应价单领域服务</summary>
        private IPriceResponseBillDomainService domainService;

        /// <summary>
        /// 应价单导入Excel服务构造函数
        /// </summary>
        /// <param name="domainService"></param>
        public PriceResponseBillImportProvider(IPriceResponseBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 导入Excel数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="resultList"></param>
        public override void SaveExcelData(Object data, List<ResultData> resultList)
        {
            // Flat position in resultList across every detail line of every header row; it
            // advances by DetailNum per header row, whether that row is skipped or imported.
            int resultIndex = 0;
            List<WholeAskResponseIndexModelDto> Excellist = data as List<WholeAskResponseIndexModelDto>;
            var bill = new TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillEntity();
            bill.Details = new List<TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillDetailEntity>();
            bill.UserDefineDetail = new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
            bill.UserDefineIndex = new UserDefineBillIndexEntity();
            try
            {

                // If data is not a List of WholeAskResponseIndexModelDto, Excellist is null and
                // this throws; the catch then marks every result entry with the exception message
                // and -2.
                for (int i = 0; i < Excellist.Count; i++)
                {
                    var item = Excellist[i];
                    // A new bill object is created for every row, so one row's data and fees
                    // never carry into the next.
                    bill = new TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillEntity();
                    bill.Details = new List<TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillDetailEntity>();
                    bill.UserDefineDetail = new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                    bill.UserDefineIndex = new UserDefineBillIndexEntity();
                    bill.FeeAccount = new List<FeeAccountEntity>();
                    bill.FeeDetails = new List<TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseFeeDetailEntity>();
                    if (!string.IsNullOrEmpty(item.ErrMsg))
                    {
                        // A row that already failed validation is not imported, and its DetailNum
                        // result entries keep their earlier contents.
                        resultIndex += item.DetailNum;
                        continue;
                    }
                    // Maps into this row's own bill, so no field keeps a value from the previous row.
                    this.mapper.Map<WholeAskResponseIndexModelDto, TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillEntity>(item, bill, new MapperconfigExpression(ex =>
                    {
                        // Maps for the header, detail-line and user-defined types are all
                        // registered on this one configuration.
                        ex.CreateMap<WholeAskResponseIndexModelDto, TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillEntity>();
                        ex.CreateMap<WholeAskResponseBillModelDto, TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillDetailEntity>();
                        ex.CreateMap<WholeAskResponseUserDefineIndexDto, UserDefineBillDetailEntity>();
                        ex.CreateMap<WholeAskResponseUserDefineIndexDto, UserDefineBillIndexEntity>();
                    }));
                    foreach (var FeeEntity in item.FeeSharelist)
                    {
                        // Each fee-share entry becomes one fee account; a null FeePayAID becomes
                        // 0, and TotalFee copies NTotalFee unchanged.
                        var add = new FeeAccountEntity()
                        {
                            FeeAID = (int)FeeEntity.FeeAID,
                            FeeBID = (int)FeeEntity.FeeBID,
                            NTotalFee = FeeEntity.NTotalFee,
                            TotalFee = FeeEntity.NTotalFee,
                            FeePayAID = (int?)FeeEntity.FeePayAID ?? 0,
                        };

                        foreach (var account in FeeEntity.feeaccountlist)
                        {
                            var st = new FeeMulAccountDetailEntity()
                            {
                                FeePayAID = (long)account.FeePayAID,
                                NTotalInMoney = account.NFeeTotalInMoney,
                                TotalInMoney = account.NFeeTotalInMoney,
                            };
                            add.FeeMulAccountDetails.Add(st);
                        }
                        // TotalInMoney sums only the account lines whose FeePayAID equals the
                        // fee's own FeePayAID; PackageModel later sets these money fields and
                        // FeePayAID to zero before the import.
                        add.TotalInMoney = add.FeeMulAccountDetails.Where(a => a.FeePayAID == add.FeePayAID).Sum(t => t.TotalInMoney);
                        add.NTotalInMoney = add.TotalInMoney;
                        bill.FeeAccount.Add(add);
                    }
                    // The order matters: DetailFeeTotal needs the fee accounts built above, and
                    // PackageModel then sums their TotalFee into the bill header.
                    DetailFeeTotal(item, bill);
                    PackageModel(bill);
                    // Each header row is imported as its own bill, so a failure in one row does
                    // not stop the rows after it.
                    var res = domainService.ImportBill(base.dbContext, bill);
                    string errMsg = "导入验证失败!";
                    if (res.IsSuccess())
                    {
                        errMsg = "";
                    }
                    else
                    {
                        errMsg = res.Msg;
                    }
                    // Writes one result per detail line of this row; e.g. if the first row had 2
                    // detail lines, the second row's 3 lines fill positions 2 to 4.
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        resultList[resultIndex] = new ResultData()
                        {
                            ErrMsg = res.Msg,
                            ReturnID = (res.IsSuccess()) ? 0 : -2,
                            RowID = resultIndex,
                        };
                        resultIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                //导入数据报错
                for (int a = resultIndex; a < resultList.Count; a++)
                {
                    // Only entries from the current position onward are marked, so rows already
                    // imported or skipped keep their own results.
                    resultList[a].ErrMsg = ex.Message;
                    resultList[a].ReturnID = -2;
                }
            }

        }

        /// <summary>
        /// 包装前台所需参数
        /// </summary>
        /// <param name="bill"></param>
        public void PackageModel(TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillEntity bill)
        {
            // A null bill is left untouched.
            if (bill == null)
            {
                return;
            }
            // Sets the defaults a new bill needs: BillNumberId -1, the session's EID as Maker, the
            // configured SID and PrePriceNum 1.
            bill.BillNumberId = -1;
            bill.Maker = SessionManager.EID;
            bill.SID = UserInfoSetting.SID;
            bill.PrePriceNum = 1;
            bill.TotalFee = bill.TotalFee ?? 0;
            bill.FeeDetails = bill.FeeDetails ?? new List<TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseFeeDetailEntity>();
            int detailRowIndex = 0;
            // Clears payer and money on every fee account; only TotalFee is kept, and it is summed
            // on the next line.
            foreach (var item in bill.FeeAccount)
            {
                item.FeePayAID = 0;
                item.NTotalInMoney = 0m;
                item.TotalInMoney = 0m;
            }
            // The header fee total is the sum of the fee accounts' TotalFee; e.g. two fee shares
            // of 30 and 20 give 50, which also becomes NTotalFee.
            bill.TotalFee = bill.FeeAccount.Sum(t => t.TotalFee);
            bill.NTotalFee = bill.TotalFee ?? 0;
            foreach (var row in bill.Details)
            {

                row.MUnitMsg = "";
                // Detail lines are renumbered from 0 in list order, and ShowOrder follows that
                // same number.
                row.__RowIndex = detailRowIndex++;
                row.FloatUnitMsg = "";
                row.StopReason = "";
                row.PriceSource = "excel导入";
                // A FloatUID of 0 is stored as -1; any other value is kept.
                row.FloatUID = row.FloatUID == 0 ? -1 : row.FloatUID;
                row.SID = UserInfoSetting.SID;
                // Every detail line takes the header's ARType.
                row.ARType = bill.ARType;
                row.ShowOrder = row.__RowIndex;
            }
            int i = 0;
            foreach (var item in bill.UserDefineDetail)
            {
                // User-defined detail rows are also renumbered from 0, with InOrOut set to 0.
                item.InOrOut = 0;
                item.__RowIndex = i;
                i++;
            }
        }

        /// <summary>
        /// 导入格式验证
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public ValidationResult VerifyDetaiData(List<WholeAskResponseBillModelDto> list, WholeAskResponseIndexModelDto dto)
        {
            // index is the zero-based position of the detail line being checked; on failure it is
            // stored in dto.ErrNum so Verify can attach the specific message to that line alone.
            var index = 0;
            int priceDigit = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Price);
            foreach (var item in list)
            {
                //表体
                if (item.EndDate != null && item.StartDate != null && item.EndDate < item.StartDate)
                {
                    dto.ErrNum = index;
                    return new ValidationResult("表体失效日期不能小于表体生效日期！");
                }
                // Any ARType other than "单一" is treated as quantity-interval mode, in which lines
                // with the same dates, PID, ItemID and MUID must form adjacent quantity ranges.
                if (item.ARType != "单一")
                {
                    // The group includes the current line itself, so a count above 1 means at
                    // least one other line shares the same key.
                    var detailsExceptSelf = list.Where(a => a.StartDate == item.StartDate && a.EndDate == item.EndDate && a.PID == item.PID && a.ItemID == item.ItemID && a.MUID == item.MUID).OrderByDescending(a => a.__RowIndex);
                    if (detailsExceptSelf.Count() > 1)
                    {
                        //本行上限需等于上一行下限
                        var previousRow = detailsExceptSelf.FirstOrDefault(a => a.__RowIndex < item.__RowIndex);
                        if (previousRow != null)
                        {
                            if (previousRow.MaxQty != null)
                            {
                                if (item.MinQty == null)
                                {
                                    dto.ErrNum = index;
                                    return new ValidationResult("区间模式下本行下限不能为空！");
                                }
                                if (item.MinQty != previousRow.MaxQty)
                                {
                                    dto.ErrNum = index;
                                    return new ValidationResult("区间模式下本行下限必须为上一行的数量上限！");
                                }
                            }
                            else
                            {
                                dto.ErrNum = index;
                                return new ValidationResult("区间模式下本行下限必须为上一行的数量上限！");
                            }
                        }
                    }

                }
                //金额位数要求
                if (item.NTotalFee != null)
                {
                    // Negative fees are allowed only when the first fee-share entry is "我方支付".
                    // With no fee-share entry, negative fees are rejected.
                    if (item.NTotalFee < 0 && (dto.FeeSharelist.Count == 0 || dto.FeeSharelist[0].FeePayType != "我方支付"))
                    {
                        dto.ErrNum = index;
                        return new ValidationResult("明细表中第" + (index + 1) + "行信息错误：费用金额不能小于0");
                    }
                    // Decimal places are counted from the text form; e.g. "12.345" has length 6
                    // and the point at 2, giving 6-2-1=3 places, which fails when priceDigit is 2.
                    string costPrice = "" + item.NTotalFee;
                    if (costPrice.IndexOf('.') > 0)
                    {
                        if (costPrice.Length - costPrice.IndexOf('.') - 1 > priceDigit)
                        {
                            dto.ErrNum = index;
                            return new ValidationResult("明细表中第" + (index + 1) + "行信息错误：费用金额小数位数不能超过系统配置金额小数位数");
                        }
                    }
                }
                index++;
            }
            // Runs when any line has a nonzero fee or any fee share exists; it fails when there is
            // no fee share, or when the first share is "我方支付" and the share totals differ from the
            // line totals. No ErrNum is set here, so every line gets this message.
            if (dto.Details.Any(t => t.NTotalFee != null && t.NTotalFee != 0) || dto.FeeSharelist?.Count > 0)
            {
                if (dto.FeeSharelist == null || dto.FeeSharelist.Count == 0 ||
                (dto.FeeSharelist[0].FeePayType == "我方支付" && dto.FeeSharelist.Sum(t => t.NTotalFee) != dto.Details.Sum(t => t.NTotalFee)))
                {
                    return new ValidationResult("表体“费用金额”的和与表尾“费用金额”的值不等！");
                }
            }
            return null;
        }

        /// <summary>
        /// 导入数据格式验证
        /// </summary>
        /// <returns></returns>
        public override List<ResultData> Verify(object data)
        {
            // Results are produced per detail line, but rowId is the one-based header row number,
            // so all lines of one header row share the same rowId.
            var result = new List<ResultData>();
            List<WholeAskResponseIndexModelDto> Excellist = data as List<WholeAskResponseIndexModelDto>;
            var rowIndex = 1;
            foreach (var item in Excellist)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    //导入数据格式验证
                    var validResult = VerifyDetaiData(item.Details, item);//验证结果集
                    item.ErrMsg = validResult != null ? validResult.ErrorMessage : "";
                    //无论验证是否通过都必须统一返回格式，否则枢钮在前台显示异常
                    AddValidResult(result, validResult, rowIndex, item.DetailNum, item.ErrNum);
                }
                else
                {
                    for (int i = 0; i < item.DetailNum; i++)
                    {
                        // When ErrNum marks a single failing line, only that line shows the stored
                        // message and the others show a generic failure; with no ErrNum every line
                        // shows the stored message.
                        var errMesage = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
                        if (i == item.ErrNum)
                        {
                            errMesage = item.ErrMsg;
                        }
                        var res = new ResultData(rowIndex, -2, errMesage);

                        result.Add(res);
                    }
                }
                rowIndex++;
            }

            return result;
        }

        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {
                    var msg = errorNum != null ? "导入验证失败" : input.ErrorMessage;

                    output.Add(new ResultData(rowId, -2, errorNum == i ? input.ErrorMessage : msg));
                }
            }
        }

        /// <summary>
        /// 费用分摊含税单价
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="bill"></param>
        public void DetailFeeTotal(WholeAskResponseIndexModelDto dto, TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseBillEntity bill)
        {
            int rowIndex = 1;
            bill.FeeDetails = new List<TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseFeeDetailEntity>();
            // calcType 0 uses Rate as the multiplier; otherwise rowIndex is 1 here, so the
            // multiplier is 1/Rate, e.g. Rate 4 gives 0.25. A null Rate makes the later .Value
            // calls throw, which SaveExcelData's catch records.
            var exchangeRate = dto.calcType == 0 ? dto.Rate : rowIndex / dto.Rate;
            // Fee detail entries are built only when the first fee share is "我方支付", some line has
            // a fee and at least one fee account exists; every entry is charged to the first fee
            // account.
            if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付"
                && dto.Details.Any(t => t.NTotalFee != null) && bill.FeeAccount.Count > 0)
            {
                foreach (var detail in dto.Details.Where(t => t.NTotalFee != null))
                {
                    var add = new TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain.PriceResponseFeeDetailEntity()
                    {
                        FeeAID = bill.FeeAccount[0].FeeAID,
                    };
                    add.NTotalFee = (decimal)detail.NTotalFee;
                    // Links the fee entry to the detail line by that line's position in
                    // dto.Details.
                    add.__RowIndex = dto.Details.IndexOf(detail);
                    // e.g. a fee of 100 with multiplier 7 gives 700, which ToTotal then rounds.
                    add.TotalFee = DigitConfigExtension.ToTotal(detail.NTotalFee.Value * exchangeRate.Value);
                    bill.FeeDetails.Add(add);
                }

            }
            if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付")
            {
                foreach (var detail in bill.Details)
                {
                    // Mapped bill lines with a zero fee keep their TotalFee as mapped.
                    if (detail.NTotalFee != 0)
                    {
                        detail.TotalFee = DigitConfigExtension.ToTotalFormatting(detail.NTotalFee * exchangeRate);
                    }
                }
            }
            else
            {
                foreach (var detail in bill.Details)
                {
                    // With no fee share, or a first share other than "我方支付", line fees are zeroed
                    // so none are imported.
                    detail.NTotalFee = 0;
                }
            }
            if (dto.FeeSharelist.Count > 0)
            {
                // The first fee share decides the bill's FeePayType: "代客垫付" gives 0 and any other
                // text gives 1.
                bill.FeePayType = (TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos.FeePayType)(dto.FeeSharelist[0].FeePayType == "代客垫付" ? 0 : 1);
            }

        }

    }
}
