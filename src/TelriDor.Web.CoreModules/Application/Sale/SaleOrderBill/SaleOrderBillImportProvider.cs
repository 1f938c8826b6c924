/*
 * Imports sale orders from spreadsheet rows in two passes. Verify runs VerifyDetaiData on each
 * order not already flagged, then AddValidResult turns the outcome into one ResultData per detail
 * row. SaveExcelData walks the same orders and skips any that carry an ErrMsg. For each remaining
 * order it maps a save entity, adds fee-sharing and multi-account lines converted by the order's
 * rate, lets DetailFeeTotal and PackageModel fill fee details and import defaults, and passes the
 * entity to the domain service. The ErrMsg field on each order links the two passes, and results
 * stay aligned with detail rows because each order accounts for DetailNum entries.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill
{
    /// <summary>
    /// 销售订单整单导入提供类
    /// </summary>
    [IocServiceNamed("SaleOrderBillImportProvider")]
    public class SaleOrderBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Domain service that performs the actual save of each mapped order in SaveExcelData.
        /// </summary>
        ISaleOrderBillDomainService domainService;

        IGalbeniaObjectMapper mapper { get; set; }
        public SaleOrderBillImportProvider(ISaleOrderBillDomainService domainService, IGalbeniaObjectMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }
        /// <summary>
        /// 保存整单数据
        /// </summary>
        /// <param name="data">excle数据</param>
        /// <param name="resultList">操作记录</param>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // Add is 1 so that Add / item.Rate gives the reciprocal of the rate when calcType is
            // 0.
            int Add = 1;
            // num is a flat index over the detail rows of all orders; resultList holds one entry
            // per detail row, so num must advance by DetailNum for every order, whether it is
            // saved or skipped.
            int num = 0;
            List<WholeIndexModelDto> Index = data as List<WholeIndexModelDto>;
            var saveEntity = new SaleOrder_SaveBillEntity();
            saveEntity.Details = new List<SaleOrderBillDetailEntity>();
            saveEntity.UserDefineDetail = new List<UserDefineBillDetailEntity>();
            saveEntity.UserDefineIndex = new UserDefineBillIndexEntity();
            saveEntity.MultAType = new List<ATypeDetailEntity>();
            try
            {
                //循环单据，掉用保存
                for (int i = 0; i < Index.Count(); i++)
                {
                    WholeIndexModelDto item = Index[i];
                    //单据外层数据验证失败
                    if (!string.IsNullOrEmpty(item.ErrMsg))
                    {
                        // Skipped orders still move num past their rows and leave those resultList
                        // entries unchanged.
                        num += item.DetailNum;
                        continue;
                    }

                    // With calcType 0 the code divides by the rate instead of multiplying: with
                    // Rate 4, an NTotalFee of 100 becomes 100 × 0.25 = 25 before ToTotal rounding,
                    // and any other calcType gives 400. Rate.Value throws when the order has no
                    // rate, and the catch below then reports that exception.
                    decimal? Rate = item.calcType == 0 ? Add / item.Rate : item.Rate;
                    // The entity is replaced by the mapper's result for each order, so everything
                    // below fills the entity of the current order.
                    saveEntity = mapper.Map<SaleOrder_SaveBillEntity>(item);

                    //构建 费用分摊数据
                    saveEntity.FeeAccount = saveEntity.FeeAccount ?? new List<FeeAccountEntity>();
                    // Each fee-share line becomes a FeeAccountEntity that holds the original
                    // amount and the rate-converted amount; FeeAID falls back to 0 when it is
                    // missing.
                    foreach (var acc in item.FeeSharelist)
                    {
                        var dto = new FeeAccountEntity()
                        {
                            FeeAID = acc.FeeAID ?? 0,
                            FeeBID = acc.FeeBID.Value,
                            NTotalFee = acc.NTotalFee,
                            TotalFee = (acc.NTotalFee * Rate.Value).ToTotal()
                        };

                        //构建费用分摊多账号数据
                        foreach (var api in acc.feeaccountlist)
                        {
                            // Every pay account under a fee-share line is added with the same rate
                            // conversion; PackageModel later folds these into the account's own
                            // FeePayAID and totals.
                            FeeMulAccountDetailEntity feeMulAccount = new FeeMulAccountDetailEntity()
                            {
                                FeePayAID = (long)api.FeePayAID.Value,
                                NTotalInMoney = api.NFeeTotalInMoney,
                                TotalInMoney = (api.NFeeTotalInMoney * Rate.Value).ToTotal()
                            };
                            dto.FeeMulAccountDetails.Add(feeMulAccount);
                        }
                        saveEntity.FeeAccount.Add(dto);
                    }

                    //构建 费用数据
                    this.DetailFeeTotal(item, saveEntity);

                    //打包model，进入保存数据逻辑
                    PackageModel(saveEntity);

                    // Before this save, DetailFeeTotal has used FeeAccount[0] for fee details and
                    // PackageModel has summed FeeAccount into the bill totals, so the fee-share
                    // data must be complete before both calls.
                    var result = domainService.ImportBill(dbContext, saveEntity);
                    var ValidMsg = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        ValidMsg = "";
                    }
                    else
                    {
                        ValidMsg = result.Msg;
                    }
                    // Every detail row of the order receives the same outcome: ReturnID 0 on
                    // success or -2 on failure, with the domain service's message.
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        resultList[num] = new ResultData() { ErrMsg = result.Msg, ReturnID = result.IsSuccess() ? 0 : -2, RowID = num };
                        num++;
                    }
                }
            }
            catch (Exception ex)
            {
                // One exception marks the current order's rows and all later rows as failed;
                // orders already saved earlier in the loop keep their results.
                for (int j = num; j < resultList.Count; j++)
                {
                    resultList[j].ErrMsg = ex.Message;
                    resultList[j].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// 构建保存实体数据
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="dto"></param>
        public void DetailFeeTotal(WholeIndexModelDto dto,
            SaleOrder_SaveBillEntity bill)
        {
            int Add = 1;
            bill.FeeDetails = new List<FeeDetailEntity>();
            decimal? Rate = dto.calcType == 0 ? Add / dto.Rate : dto.Rate; //费用分摊 考虑换算方式带来的计算后金额精度丢失问题
            // Fee details are built only when the first fee-share line is "我方支付", at least one
            // detail has a fee amount and at least one fee account exists; each such detail is
            // tied to the first account's FeeAID.
            if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付"
                && dto.Details.Any(t => t.NTotalFee != null) && bill.FeeAccount.Count > 0)
            {
                foreach (var item in dto.Details.Where(t => t.NTotalFee != null))
                {
                    var fee = new FeeDetailEntity() { FeeAID = bill.FeeAccount[0].FeeAID };
                    fee.NTotalFee = item.NTotalFee.Value;
                    // __RowIndex is the detail's position in dto.Details, and the position counts
                    // rows without a fee as well.
                    fee.__RowIndex = dto.Details.IndexOf(item);
                    fee.TotalFee = (item.NTotalFee.Value * Rate.Value).ToTotal();
                    bill.FeeDetails.Add(fee);
                }
            }
            // When the first share is "我方支付", every non-zero detail fee gets its converted
            // TotalFee; for any other pay type, or when there are no fee-share lines, detail fees
            // are set to zero.
            if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType == "我方支付")
            {
                foreach (var detail in bill.Details)
                {
                    if (detail.NTotalFee != 0)
                        detail.TotalFee = (detail.NTotalFee * Rate).ToTotalFormatting();
                }
            }
            else
            {
                foreach (var item in bill.Details)
                {
                    item.NTotalFee = 0;
                }
            }

            if (dto.FeeSharelist.Count > 0)
            {
                // Only the first fee-share line decides the pay type: "代客垫付" gives ValetAdvances
                // and any other text gives WePay; with no lines, FeePayType keeps its mapped
                // value.
                bill.FeePayType = dto.FeeSharelist[0].FeePayType == "代客垫付" ? FeePayType.ValetAdvances : FeePayType.WePay;
            }

        }

        /// <summary>
        /// 打包模型
        /// </summary>
        /// <param name="bill">数据模型</param>
        public void PackageModel(SaleOrder_SaveBillEntity bill)
        {
            // Fills the defaults needed for an imported bill; a null bill is left alone.
            if (bill == null)
                return;
            bill.BillNumberId = -1;
            bill.WayBillCode = "";
            bill.WayMode = "";
            bill.PackWay = "";
            bill.Maker = SessionManager.EID;
            bill.ArticlesNumber = "";
            bill.SID = TelriDor.Web.Config.UserInfoSetting.SID;
            bill.VipId = -1;
            bill.IsImport = 1;
            bill.PrePriceNum = 0;
            // TotalFee sums the rate-converted account amounts and NTotalFee sums the original
            // ones, so FeeAccount must be filled before this call.
            bill.TotalFee = bill.FeeAccount != null ? bill.FeeAccount.Sum(t => t.TotalFee) : 0;
            bill.NTotalFee = bill.FeeAccount != null ? bill.FeeAccount.Sum(t => t.NTotalFee) : 0;
            int i = 0;
            // ShowOrder and __RowIndex are renumbered 0, 1, 2… in list order, and a FloatUID of 0
            // is stored as -1.
            foreach (var item in bill.Details)
            {
                item.MUnitMsg = "";
                item.ShowOrder = i;
                item.__RowIndex = i++;
                item.FloatUnitMsg = "";
                item.StopReason = "";
                item.PriceSource = "excel导入";
                item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;
            }
            foreach (var item in bill.MultAType)
            {
                item.Total = item.TotalInMoney;
            }
            int index = 0;
            // User-defined detail lines get 0-based row indexes and an InOrOut of 1.
            foreach (var item in bill.UserDefineDetail)
            {
                item.InOrOut = 1;
                item.__RowIndex = index;
                index++;
            }

            index = 0;
            if (bill.FeeAccount?.Count() > 0)
            {
                foreach (var item in bill.FeeAccount)
                {
                    if (item.FeeMulAccountDetails?.Count() > 0)
                    {
                        // A single pay account is copied onto the fee account; several accounts
                        // are marked with FeePayAID -9999 and summed, so accounts paying 30 and 70
                        // give an NTotalInMoney of 100. Fee accounts without pay details are left
                        // unchanged.
                        if (item.FeeMulAccountDetails.Count() == 1)
                        {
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
        /// 验证单据是否符合系统数据
        /// </summary>
        /// <param name="list">明细</param>
        /// <param name="dto">单据</param>
        /// <returns></returns>
        public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto)
        {
            // Checks stop at the first failure and return it, and null means the order passed. Row
            // checks also record the failing row's 0-based index in dto.ErrNum, which Verify uses
            // to place the message.
            List<ValidationResult> VList = new List<ValidationResult>();

            //1. 【标头】【交货日期】(不能小于单据日期)
            if (!string.IsNullOrEmpty(dto.ReachDate))
            {
                // This check runs only when a delivery date is given; Convert.ToDateTime throws on
                // text it cannot parse.
                if (Convert.ToDateTime(dto.ReachDate) < Convert.ToDateTime(dto.BillDate))
                {
                    return new ValidationResult(string.Format("交货时间不能小于单据日期！"));
                }
            }

            //2. 【费用信息】【比率】验证/是否为0或者空
            if (dto.Details.Any(t => t.NTotalFee != null && t.NTotalFee != 0) || dto.FeeSharelist?.Count > 0)
            {
                if (dto.FeeSharelist != null && dto.FeeSharelist.Count > 0)
                    if (dto.FeeSharelist[0].FeePayType == "我方支付")
                    {
                        // For "我方支付" orders the fee-share total must equal the sum of detail fees,
                        // where null detail fees add nothing: shares of 50 + 50 against details of
                        // 60 + 30 fail.
                        decimal fee = dto.FeeSharelist.Sum(t => t.NTotalFee);
                        decimal? total = dto.Details.Sum(t => t.NTotalFee);
                        if (fee != total)
                            return new ValidationResult("表体“费用金额”的和与表尾“费用金额”的值不等！");
                    }
            }

            //2. 【费用信息】
            if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].FeePayType != "我方支付")
            {
                // For any other pay type only the first fee-share line is checked, and its amount
                // must cover its accounts: 100 against accounts of 60 and 50 fails.
                if (dto.FeeSharelist.Count > 0 && dto.FeeSharelist[0].feeaccountlist.Count > 0)
                {
                    if (dto.FeeSharelist[0].NTotalFee < dto.FeeSharelist[0].feeaccountlist.Sum(t => t.NFeeTotalInMoney))
                    {
                        return new ValidationResult("代客垫付：费用金额合计不能小于费用实付金额");
                    }
                }
            }

            int index = 0;
            // Number of decimal places allowed for amounts, used by the precision check at the end
            // of the loop.
            int NTotalFeeFormat = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Total);
            foreach (var item in list)
            {
                // index is 0-based; messages pass index + 1 as a 1-based row number.
                var validationResults = CommonAppValidator.CheckProduceValiGoods(dbContext, item.PID.Value, item.ProduceDate, item.GoodsNumber, item.ValidDate, index + 1);
                if (validationResults.HasError())
                {
                    dto.ErrNum = index;
                    return validationResults.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }
                var ptypeValidate = CommonAppValidator.CheckPtypeValidate(item.ValidDate, index + 1, "", "usercode");
                if (ptypeValidate.HasError())
                {
                    dto.ErrNum = index;
                    return ptypeValidate.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }
                if (!string.IsNullOrEmpty(item.BoomType))
                {
                    // Because of ToUpper, "bom" written in lower case also matches; an empty type
                    // defaults to 1.
                    if (item.BoomType.ToUpper() == "标准BOM")
                    {
                        item.BomType = 1;
                    }
                    else if (item.BoomType.ToUpper() == "订单BOM")
                    {
                        item.BomType = 2;
                    }
                    else
                    {
                        dto.ErrNum = index;
                        return new ValidationResult(string.Format("验证失败：第{0}行明细BOM类型必须为标准BOM 或 订单BOM!", index + 1));
                    }
                }
                else
                {
                    item.BomType = 1;
                }
                if (item.IsService && !string.IsNullOrEmpty(item.Serial))
                {
                    dto.ErrNum = index;
                    return new ValidationResult(string.Format("服务商品，不能输入序列号!"));
                }
                // When free items are enabled, a product whose item type has free items must carry
                // a positive ItemID.
                if (UserConfigSetting.IsFreeItem && item.ItemID <= 0 && item.ItemTypeID > 0)
                {
                    dto.ErrNum = index;
                    return new ValidationResult(string.Format("该商品必须填写正确的自由项"));
                }

                //表体【费用金额】(5)验证是否考虑负数
                if (item.NTotalFee < 0 && (dto.FeeSharelist.Count == 0 || dto.FeeSharelist[0].FeePayType != "我方支付"))
                {
                    dto.ErrNum = index;
                    return new ValidationResult("明细表中第" + (index + 1) + "行信息错误：费用金额不能小于0");
                }
                //表体【费用金额】(5)验证精度是否大于系统精度
                string NTotalFeeString = item.NTotalFee.ToString();
                if (NTotalFeeString.IndexOf('.') > 0)
                {
                    if (NTotalFeeString.Length - NTotalFeeString.IndexOf('.') - 1 > NTotalFeeFormat)
                    {
                        dto.ErrNum = index;
                        return new ValidationResult("明细表中第" + (index + 1) + "行信息错误：费用金额小数位数不能超过系统配置金额小数位数");
                    }
                }
                index++;
            }
            return null;
        }
        /// <summary>
        /// 验证导入的json数据格式
        /// </summary>
        /// <param name="data">json数据</param>
        /// <returns></returns>
        public override List<ResultData> Verify(object data)
        {
            List<ResultData> output = new List<ResultData>();
            List<WholeIndexModelDto> dtoList = data as List<WholeIndexModelDto>;
            // rowId counts orders from 1, not detail rows, but each order still adds DetailNum
            // entries.
            int rowId = 1;
            foreach (var item in dtoList)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    //1. 公式字段验证
                    var input = VerifyDetaiData(item.Details, item);
                    // An empty message marks the order as passed, so SaveExcelData saves it; a
                    // non-empty message makes SaveExcelData skip it.
                    item.ErrMsg = input != null ? input.ErrorMessage : "";
                    AddValidResult(output, input, rowId, item.DetailNum, item.ErrNum);
                }
                else
                {
                    for (int i = 0; i < item.DetailNum; i++)
                    {
                        // For orders flagged before this pass: with ErrNum set, only that row
                        // shows the real message and the others show a generic one; without
                        // ErrNum, every row shows ErrMsg.
                        string msg = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
                        if (i == item.ErrNum)
                        {
                            msg = item.ErrMsg;
                        }
                        ResultData res = new ResultData(rowId, -2, msg);
                        output.Add(res);
                    }
                }
                rowId++;
            }
            return output;
        }


        /// <summary>
        /// 验证结果转换
        /// </summary>
        /// <param name="output">验证结果</param>
        /// <param name="input">验证值</param>
        /// <param name="rowId">行数</param>
        /// <param name="detailNum">明细数量</param>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            // A passed order gets DetailNum success entries with ReturnID 0 and no message.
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
                    // With errorNum 1 and three rows, rows 0 and 2 read "导入验证失败" and row 1 gets
                    // the real message; a null errorNum puts the real message on all rows.
                    string msg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : msg));
                }
            }
        }
    }
}
