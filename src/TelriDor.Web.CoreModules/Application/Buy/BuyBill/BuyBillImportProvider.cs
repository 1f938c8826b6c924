/*
 * Imports purchase invoices from spreadsheet data, where each WholeIndexModelDto is one bill
 * covering DetailNum spreadsheet rows. Verify runs VerifyDetaiData on each bill not yet flagged,
 * stores any failure in the bill's ErrMsg and emits one ResultData per detail row. SaveExcelData
 * then skips flagged bills and maps the rest to BuyBillEntity. It builds fee accounts, fills fee
 * details with DetailFeeTotal and defaults and totals with PackageModel, then saves through the
 * domain service. ErrMsg is the state the two passes share, so Verify must run first, and both
 * passes walk rows in the same bill-by-bill order.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    /// <summary>
    /// 采购发票
    /// </summary>
    [IocServiceNamed("BuyBillImportProvider")]
    public class BuyBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>保存模型
        /// 
        /// </summary>
        private IBuyBillDomainService domainService;
        /// <summary>
        /// Turns each WholeIndexModelDto into the BuyBillEntity that SaveExcelData then completes
        /// and saves.
        /// </summary>
        IGalbeniaObjectMapper mapper { get; set; }

        /// <summary>
        /// 采购发票引入服务
        /// </summary>
        public BuyBillImportProvider(IBuyBillDomainService domainService, IGalbeniaObjectMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }
        /// <summary>
        /// 对象类型导入
        /// </summary>
        /// <param name="data"></param>
        /// <param name="resultList"></param>
        public override void SaveExcelData(object data, List<TelriDor.Web.Core.Import.Model.ResultData> resultList)
        {
            // Numerator for the inverse exchange rate below; the int divided by a decimal? yields
            // a decimal? result.
            int rate = 1;
            // Position in resultList. It advances by DetailNum for every bill, skipped ones
            // included, so each result row stays aligned with its spreadsheet row.
            int rowNum = 0;
            try
            {
                // If data is not this list type, indexs is null and the Count access throws, which
                // the catch reports on every row.
                List<WholeIndexModelDto> indexs = data as List<WholeIndexModelDto>;

                for (int i = 0; i < indexs.Count; i++)
                {
                    BuyBillEntity buyBill = new BuyBillEntity() { Details = new List<BuyBillEntityDetail>(), UserDefineDetail = new List<UserDefineBillDetailEntity>(), UserDefineIndex = new UserDefineBillIndexEntity() };
                    WholeIndexModelDto t = indexs[i];
                    // With calcType 0 the rate multiplies directly, for example 6.5 turns 100 into
                    // 650. Otherwise it divides, so 4 becomes 0.25 and 100 turns into 25. A null
                    // Rate makes Rate.Value throw further down.
                    decimal? Rate = t.calcType == 0 ? t.Rate : rate / t.Rate;
                    #region
                    // Bills already flagged by Verify are not saved, but their rows are still
                    // counted.
                    if (!string.IsNullOrEmpty(t.ErrMsg))
                    {
                        rowNum += t.DetailNum;
                        continue;
                    }
                    // The mapped entity replaces the preset one, so its collections come from the
                    // mapping; FeeAccount is only guarded against null.
                    buyBill = mapper.Map<BuyBillEntity>(t);
                    buyBill.FeeAccount = buyBill.FeeAccount ?? new List<FeeAccountEntity>();
                    foreach (var item in t.FeeSharelist ?? Enumerable.Empty<WholeFeeShare>())
                    {
                        // Foreign amounts are kept as entered, and each local amount is the
                        // foreign amount times Rate, rounded by ToTotal. The same applies to every
                        // payment line inside the share.
                        FeeAccountEntity feeAccount = new FeeAccountEntity()
                        {
                            FeeAID = (int)item.FeeAID,
                            FeeBID = (int)item.FeeBID,
                            NTotalFee = item.NTotalFee,
                            TotalFee = (item.NTotalFee * Rate.Value).ToTotal()
                        };
                        foreach (var model in item.feeaccountlist)
                        {
                            FeeMulAccountDetailEntity feedetail = new FeeMulAccountDetailEntity()
                            {
                                FeePayAID = (long)model.FeePayAID,
                                NTotalInMoney = model.NFeeTotalInMoney,
                                TotalInMoney = (model.NFeeTotalInMoney * Rate.Value).ToTotal()
                            };
                            feeAccount.FeeMulAccountDetails.Add(feedetail);
                        }
                        buyBill.FeeAccount.Add(feeAccount);
                    }
                    buyBill.KInID = (int)t.KID;

                    // Order matters here: DetailFeeTotal reads the fee accounts built above, and
                    // PackageModel sums both the details and the fee accounts.
                    DetailFeeTotal(t, buyBill);
                    PackageModel(buyBill);
                    // Deposits are set after PackageModel, and a missing deposit becomes 0.
                    buyBill.TotalInMoney = t.Deposit ?? 0;
                    buyBill.NTotalInMoney = t.NDeposit ?? 0;
                    var result = domainService.ImportBill(dbContext, buyBill);
                    string msg = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        msg = "";
                    }
                    else
                    {
                        msg = result.Msg;
                    }
                    // Writes by index, so resultList must already hold a slot for every
                    // spreadsheet row. Every row of a bill gets the same outcome, with ReturnID 0
                    // for success and -2 for failure.
                    for (int j = 0; j < t.DetailNum; j++)
                    {
                        resultList[rowNum] = new ResultData()
                        {
                            ErrMsg = msg,
                            ReturnID = result.IsSuccess() ? 0 : -2,
                            RowID = rowNum
                        };
                        rowNum++;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any exception marks every row from the current bill onward as failed; rows of
                // bills handled earlier in the loop keep their results.
                for (int i = rowNum; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }

        }
        /// <summary>
        /// 明细费用
        /// </summary>
        public void DetailFeeTotal(WholeIndexModelDto dto, BuyBillEntity bill)
        {
            int rate = 1;
            bill.FeeDetails = new List<FeeDetailEntity>();
            // Same rate rule as in SaveExcelData.
            decimal? Rate = dto.calcType == 0 ? dto.Rate : rate / dto.Rate;
            // Fee detail lines are built only when some row carries a fee and at least one fee
            // account exists; all of them attach to the first fee account.
            if (dto.Details.Any(t => t.NTotalFee.HasValue) && bill.FeeAccount.Count > 0)
            {
                foreach (var item in dto.Details.Where(t => t.NTotalFee.HasValue))
                {
                    FeeDetailEntity detail = new FeeDetailEntity()
                    {
                        FeeAID = bill.FeeAccount[0].FeeAID,
                        NTotalFee = item.NTotalFee.Value,
                        __RowIndex = dto.Details.IndexOf(item),
                        TotalFee = (item.NTotalFee.Value * Rate.Value).ToTotal()
                    };
                    bill.FeeDetails.Add(detail);
                }
            }

            // Converts each non-zero row fee to local currency with the bill's rate.
            foreach (var item in bill.Details)
            {
                if (item.NTotalFee != 0)
                {
                    item.TotalFee = (item.NTotalFee * Rate)
                                    .ToTotalFormatting();
                }
            }
        }

        /// <summary>
        /// 生成默认单据其他信息
        /// </summary>
        public void PackageModel(BuyBillEntity bill)
        {
            // A null bill is left untouched.
            if (bill == null) return;

            // Imported bills are always saved as original drafts, marked as imported and made by
            // the current session user.
            bill.BillNumberId = -1;
            bill.PackWay = "";
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.ArticlesNumber = "";
            bill.WayBillcode = bill.WayBillcode ?? "";
            bill.RedReason = bill.RedReason ?? "";
            bill.DeliveryAddress = bill.DeliveryAddress ?? "";
            // Header tax totals are the sums of the row tax amounts.
            bill.TaxMoney = bill.Details.Sum(t => t.TaxMoney);
            bill.NTaxMoney = bill.Details.Sum(t => t.NTaxMoney);
            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;
            bill.IsImport = 1;//表示是外部导入的
            bill.PrePriceNum = 0;
            // Discounts are split by row type: service rows feed the service discount totals, and
            // all other rows feed the general discount totals.
            bill.ServiceDiscountMoney = bill.Details.Where(t => t.IsService).Sum(t => t.DiscountTotal);
            bill.NServiceDiscountMoney = bill.Details.Where(t => t.IsService).Sum(t => t.NDiscountTotal);
            bill.DiscountMoney = bill.Details.Where(t => !t.IsService).Sum(t => t.DiscountTotal);
            bill.NDiscountMoney = bill.Details.Where(t => !t.IsService).Sum(t => t.NDiscountTotal);
            bill.NTotalFee = bill.Details.Sum(t => t.NTotalFee);
            bill.TotalFee = bill.Details.Sum(t => t.TotalFee);
            bill.NFeeTotalInMoney = bill.FeeAccount.Sum(t => t.FeeMulAccountDetails.Sum(e => e.NTotalInMoney));
            bill.FeeTotalInMoney = bill.FeeAccount.Sum(t => t.FeeMulAccountDetails.Sum(e => e.TotalInMoney));
            // These come after the row-based assignments above, so the bill's fee totals end up as
            // the sums over its fee accounts.
            bill.TotalFee = bill.FeeAccount.Sum(t => t.TotalFee);
            bill.NTotalFee = bill.FeeAccount.Sum(t => t.NTotalFee);

            int i = 0;
            // ShowOrder and __RowIndex both number the rows 0, 1, 2 in list order.
            foreach (var item in bill.Details)
            {
                item.MUnitMsg = "";
                item.FloatUnitMsg = "";
                item.ShowOrder = i;
                item.PriceSource = "excel导入";
                item.__RowIndex = i++;
                // A FloatUID of 0 is stored as -1; other values are kept.
                item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;
            }
            i = 0;
            foreach (ATypeDetailEntity item in bill.MultAType)
            {
                item.Total = item.TotalInMoney;
            }
            i = 0;
            foreach (var item in bill.UserDefineDetail)
            {
                item.__RowIndex = i;
                i++;
            }

            // Collapses each fee account's payment lines onto the account itself. With one line,
            // its account and amounts are copied. With two lines, for example 30 and 70, FeePayAID
            // becomes -9999 and the amounts become 100.
            if (bill.FeeAccount?.Count > 0)
            {
                foreach (var item in bill.FeeAccount)
                {
                    if (item.FeeMulAccountDetails?.Count > 0)
                    {
                        if (item.FeeMulAccountDetails.Count == 1)
                        {
                            // Convert.ToInt32 throws OverflowException if the long account id is
                            // outside the int range.
                            item.FeePayAID = Convert.ToInt32(item.FeeMulAccountDetails[0].FeePayAID);
                            item.NTotalInMoney = item.FeeMulAccountDetails[0].NTotalInMoney;
                            item.TotalInMoney = item.FeeMulAccountDetails[0].TotalInMoney;
                        }
                        else
                        {
                            item.FeePayAID = -9999;
                            item.NTotalInMoney = item.FeeMulAccountDetails.Sum(t => t.NTotalInMoney);
                            item.TotalInMoney = item.FeeMulAccountDetails.Sum(t => t.TotalInMoney);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 引入单据验证 
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override List<TelriDor.Web.Core.Import.Model.ResultData> Verify(object data)
        {
            List<TelriDor.Web.Core.Import.Model.ResultData> resultData = new List<TelriDor.Web.Core.Import.Model.ResultData>();
            List<WholeIndexModelDto> indexs = data as List<WholeIndexModelDto>;
            // Counts bills rather than spreadsheet rows and starts at 1, so every result row of a
            // bill carries that bill's number.
            int rowId = 1;
            //表头数据验证
            foreach (var t in indexs)
            {
                if (string.IsNullOrEmpty(t.ErrMsg))
                {
                    ValidationResult result = VerifyDetaiData(t.Details, t);
                    // An empty ErrMsg here lets SaveExcelData import the bill; a message makes it
                    // skip the bill.
                    t.ErrMsg = result != null ? result.ErrorMessage : "";
                    AddValidResult(resultData, result, rowId, t.DetailNum, t.ErrNum);
                }
                else
                {
                    // Bills that arrive already flagged get one failure row per detail. When
                    // ErrNum is set, only that row shows the specific message and the others show
                    // a generic one.
                    for (int i = 0; i < t.DetailNum; i++)
                    {
                        string msg = t.ErrNum != null ? "导入验证失败!" : t.ErrMsg;
                        if (t.ErrNum != null && i == t.ErrNum)
                        {
                            msg = t.ErrMsg;
                        }
                        var msResult = new TelriDor.Web.Core.Import.Model.ResultData(rowId, -2, msg);
                        resultData.Add(msResult);
                    }
                }

                rowId++;
            }

            return resultData;
        }
        /// <summary>
        /// 把验证结果添加到集合
        /// </summary>
        /// <param name="output"></param>
        /// <param name="input"></param>
        /// <param name="rowId"></param>
        /// <param name="detailNum"></param>
        /// <param name="errorNum"></param>
        private void AddValidResult(List<TelriDor.Web.Core.Import.Model.ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            // A null result from VerifyDetaiData means the bill passed, so every row succeeds with
            // ReturnID 0.
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new TelriDor.Web.Core.Import.Model.ResultData(rowId, 0, ""));
                }
            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {
                    // For example, with detailNum 3 and errorNum 1, rows 0 and 2 get the generic
                    // text and row 1 gets the real error. With no errorNum, every row gets the
                    // real error.
                    string msg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    msg = (errorNum != null && i == errorNum) ? input.ErrorMessage : msg;
                    output.Add(new TelriDor.Web.Core.Import.Model.ResultData(rowId, -2, msg));
                }
            }
        }

        /// <summary>
        /// 表体数据验证
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto)
        {
            //表头数据验证
            if (dto.AlertDay != null)
            {
                if (dto.AlertDay < 0)
                    return new ValidationResult(ResourceWeb.PaymentWarnDayErr);
            }
            else
            {
                // A missing warning-day value defaults to 9999 on the dto itself.
                dto.AlertDay = 9999;
            }
            // Only under this configuration must the original-currency bill total cover the sum of
            // the settlement entries.
            if (UserConfigSetting.PaymentSreceived == 0)
            {
                if (dto.NTotalMoney < dto.MultAType.Sum(t => t.NTotalInMoney))//原币本单金额小于多类型结算信息中原币收付款金额之和
                {
                    return new ValidationResult(ResourceWeb.PaymentrecivedErr2);
                }
            }
            // When any row carries a non-zero fee or shares exist, the share totals must equal the
            // row fee totals. For example, row fees of 30 and 70 need shares summing to 100; null
            // row fees are skipped by Sum.
            if (dto.Details.Any(t => t.NTotalFee != null && t.NTotalFee != 0) || dto.FeeSharelist?.Count > 0)
            {
                if ((dto.FeeSharelist == null || dto.FeeSharelist.Sum(t => t.NTotalFee) != dto.Details.Sum(t => t.NTotalFee)))
                {
                    return new ValidationResult(TelriDor.Web.Languages.AppResource.FareInVaildate);
                }
            }
            // ErrNum stores the 0-based row index, while messages show it plus 1.
            int initErrIndex = 0;
            // Maximum decimal places allowed for amounts, from the system configuration.
            int digit = DigitConfigSetting.GetRountDigit(DigitType.Total);//得到小数位数
            foreach (WholeBillModelDto bil in list)
            {
                // Checks run in order, and the first failing row stops validation and records its
                // index in ErrNum.
                if (bil.IsService && bil.NTotalFee != null)
                {
                    dto.ErrNum = initErrIndex;
                    return new ValidationResult($"明细表中第{initErrIndex + 1}行信息错误：服务商品不能分摊费用金额！");
                }
                if (bil.IsService && !string.IsNullOrEmpty(bil.Serial))
                {
                    dto.ErrNum = initErrIndex;
                    return new ValidationResult($"明细表中第{initErrIndex + 1}行信息错误：服务商品，不能输入序列号!");
                }
                if (UserConfigSetting.IsFreeItem && bil.ItemTypeID > 0 && bil.ItemID <= 0)
                {
                    dto.ErrNum = initErrIndex;
                    return new ValidationResult($"明细表中第{initErrIndex + 1}行信息错误：该商品必须填写正确的自由项");
                }
                if (bil.NTotalFee != null)
                {
                    if (((decimal)bil.NTotalFee + bil.NTaxTotal) < 0)
                    {
                        dto.ErrNum = initErrIndex;
                        return new ValidationResult($"明细表中第{initErrIndex + 1}行信息错误：分摊后金额不能小于0");
                    }
                    if (bil.NTotalFee.ToString().IndexOf('.') > 0)
                    {
                        // Counts the digits after the point in the decimal's text, scale included.
                        // For example, with digit 2, "12.345" gives 6 - 2 - 1 = 3, which fails.
                        if (bil.NTotalFee.ToString().Length - bil.NTotalFee.ToString().IndexOf('.') - 1 > digit)
                        {
                            dto.ErrNum = initErrIndex;
                            return new ValidationResult($"明细表中第{initErrIndex + 1}行信息错误：费用金额小数位数不能超过系统配置金额小数位数");
                        }
                    }
                }

                // Checks production date, batch and expiry for the row's product, passing the
                // 1-based row number, and returns the first result that has a message.
                var results = CommonAppValidator.CheckProduceValiGoods(dbContext, (int)bil.PID, bil.ProduceDate, bil.GoodsNumber, bil.ValidDate, initErrIndex + 1);
                if (results.HasError())
                {
                    dto.ErrNum = initErrIndex;
                    return results.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }
                initErrIndex++;
            }

            //费用验证
            initErrIndex = 1;
            // The counter restarts at 1 and runs across the payment lines of all shares together,
            // so ErrNum here is a position among those lines, not among detail rows.
            foreach (WholeFeeShare fre in dto.FeeSharelist ?? Enumerable.Empty<WholeFeeShare>())
            {
                if (fre.feeaccountlist != null && fre.feeaccountlist.Count > 0)
                {
                    foreach (WholeFeeAccount accou in fre.feeaccountlist)
                    {
                        if (accou.NFeeTotalInMoney.ToString().IndexOf('.') > 0)
                        {
                            if (accou.NFeeTotalInMoney.ToString().Length - accou.NFeeTotalInMoney.ToString().IndexOf('.') - 1 > digit)
                            {
                                dto.ErrNum = initErrIndex - 1;
                                return new ValidationResult($"表尾费用第{initErrIndex}行信息错误：费用实付金额小数位数不能超过系统配置金额小数位数");
                            }
                        }
                        initErrIndex++;
                    }
                }

            }

            // Null signals success to Verify and AddValidResult.
            return null;
        }
    }
}
