/*
 * Imports whole bills from spreadsheet rows, where each WholeIndexModelDto is one buy-back bill
 * header carrying DetailNum detail rows. Verify checks every bill and returns one ResultData per
 * detail row, writing the first failure into the bill's ErrMsg. SaveExcelData then walks the same
 * list, skips bills with a non-empty ErrMsg, maps the rest to BuyBackBillEntity, fills import
 * defaults through PackageModel and saves through the domain service. Both methods step through
 * rows in list order, so the result positions line up only when the list and resultList are not
 * reordered between the calls.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyBackBill
{
    [IocServiceNamed("BuyBackBillImportProvider")]
    public class BuyBackBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Performs the actual bill import in SaveExcelData, using the inherited dbContext.
        /// </summary>
        private IBuyBackBillDomainService domainService;

        /// <summary>
        /// Mapper configured per call inside SaveExcelData rather than once at construction.
        /// </summary>
        private ICreateMapper mapper { get; set; }

        public BuyBackBillImportProvider(IBuyBackBillDomainService domainService,
            ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// resultList is written by index, not appended, so it must already hold at least as many
        /// entries as the sum of all DetailNum values.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            var bill = new BuyBackBillEntity();
            var listData = data as List<WholeIndexModelDto>;
            // Flat position in resultList across all bills. For example, a failed bill with 3
            // details moves index to 3, and a following good bill with 2 details writes slots 3
            // and 4.
            var index = 0;
            for (var i = 0; i < listData.Count; i++)
            {
                var input = listData[i];
                if (!string.IsNullOrEmpty(input.ErrMsg))
                {
                    index += input.DetailNum;
                    continue;
                }
                // A fresh entity instance is created for every bill; mapping fills it from the
                // input, and PackageModel then sets the import defaults.
                bill = new BuyBackBillEntity();
                // The map set covers the header, detail lines, both kinds of user-defined entries
                // and account entries, so nested collections are copied along with the header.
                mapper.Map(input, bill, t =>
                {
                    t.CreateMap<WholeIndexModelDto, BuyBackBillEntity>();
                    t.CreateMap<WholeBillModelDto, BuyBackBillDetailEntity>();
                    t.CreateMap<WholeUserDefineIndexDto, UserDefineBillIndexEntity>();
                    t.CreateMap<WholeUserDefineIndexDto, UserDefineBillDetailEntity>();
                    t.CreateMap<WholeImportAccount, ATypeDetailEntity>();
                });
                // KID.Value throws when KID is null, so every bill that reaches this point needs a
                // KID.
                bill.KOutID = input.KID.Value;
                PackageModel(bill);
                // Runs after PackageModel and overwrites any mapped TotalInMoney with the deposit,
                // or 0 when there is none.
                bill.TotalInMoney = input.Deposit.HasValue ? input.Deposit.Value : 0;
                bill.NTotalInMoney = input.NDeposit.HasValue ? input.NDeposit.Value : 0;
                var result = domainService.ImportBill(dbContext, bill);
                var msg = "导入验证失败!";
                if (result.IsSuccess())
                {
                    msg = "";
                }
                else
                {
                    msg = result.Msg;
                }
                // Every detail row of the bill receives the same outcome. RowID here is the flat
                // index, unlike Verify, where RowID is the one-based bill number.
                for (var k = 0; k < input.DetailNum; k++)
                {
                    resultList[index] = new ResultData()
                    {
                        ErrMsg = msg,
                        ReturnID = result.IsSuccess() ? 0 : -2,
                        RowID = index
                    };
                    index++;
                }
            }
        }

        /// <summary>
        /// Expects Details, MultAType and UserDefineDetail to be non-null; only a null bill is
        /// guarded.
        /// </summary>
        public void PackageModel(BuyBackBillEntity bill)
        {
            if (bill == null) return;
            bill.BillNumberID = -1;
            bill.PackWay = "";
            bill.Draft = true;

            bill.Maker = SessionManager.EID;
            bill.ArticlesNumber = "";
            bill.WayBillcode = bill.WayBillcode ?? "";
            bill.RedReason = bill.RedReason ?? "";
            bill.DeliveryAddress = bill.DeliveryAddress ?? "";
            // Header tax totals are the sums over all detail lines.
            bill.TaxMoney = bill.Details.Sum(t => t.TaxMoney);
            bill.NTaxMoney = bill.Details.Sum(t => t.NTaxMoney);

            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;
            bill.IsImport = 1;
            bill.PrePriceNum = 0;

            // Discounts are split by IsService. For example, a service line with 5 and goods lines
            // with 10 and 20 give ServiceDiscountMoney 5 and DiscountMoney 30.
            bill.ServiceDiscountMoney = bill.Details.Where(t => t.IsService).Sum(t => t.DiscountTotal);
            bill.NServiceDiscountMoney = bill.Details.Where(t => t.IsService).Sum(t => t.NDiscountTotal);
            bill.DiscountMoney = bill.Details.Where(t => !t.IsService).Sum(t => t.DiscountTotal);
            bill.NDiscountMoney = bill.Details.Where(t => !t.IsService).Sum(t => t.NDiscountTotal);

            var index = 0; //为避免ShowOrder重复导致的明细排序混乱问题，添加顺序序号
            foreach (var t in bill.Details)
            {
                t.MUnitMsg = "";
                t.FloatUnitMsg = "";
                t.PriceSource = "excel导入";
                t.ShowOrder = index;
                t.__RowIndex = index ++;
                // A FloatUID of 0 is stored as -1.
                t.FloatUID = t.FloatUID == 0 ? -1 : t.FloatUID;
            }
            index = 0;
            foreach (var item in bill.MultAType)
            {
                // Each account entry's Total is copied from its TotalInMoney.
                item.Total = item.TotalInMoney;
            }

            var index1 = 0;
            foreach (var userDefine in bill.UserDefineDetail)
            {
                userDefine.__RowIndex = index1;
                index1++;
            }
        }

        /// <summary>
        /// Returns null when every check passes, otherwise the first failure. Header checks run
        /// before any detail check and leave ErrNum unset.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto)
        {
            var i = 0;
            if (dto.AlertDay == null)
            {
                // A missing payment term is given the value 9999, so only an explicit negative
                // value fails.
                dto.AlertDay = 9999;
            }
            else
            {
                if (dto.AlertDay < 0)
                {
                    return new ValidationResult("单据付款期限不能小于0！");
                }
            }
            //判断业务单据收款是否正确
            if (UserConfigSetting.PaymentSreceived == 0)
            {
                // Applies only when the PaymentSreceived setting is 0: the summed NTotalInMoney of
                // the account entries may not exceed the bill's NTotalMoney.
                if (dto.NTotalMoney < dto.MultAType.Sum(t => t.NTotalInMoney))
                {
                    return new ValidationResult("系统不允许原业务单据收付款大于本单金额");
                }
            }
            // Checks run in a fixed order per detail, and the first failing one sets ErrNum to the
            // zero-based detail position and stops the loop.
            foreach (var t in list)
            {
                var errs = CommonAppValidator.CheckProduceValiGoods(dbContext,
                    t.PID.Value,
                    t.ProduceDate, t.GoodsNumber, t.ValidDate, i+1);
                if (errs.HasError())
                {
                    dto.ErrNum = i;
                    return errs.FirstOrDefault(m => !string.IsNullOrEmpty(m.ErrorMessage));
                }
                var results = CommonAppValidator.CheckPtypeValidate(t.ValidDate, i, "", "usercode");
                if (results.HasError())
                {
                    dto.ErrNum = i;
                    return results.FirstOrDefault(m => !string.IsNullOrEmpty(m.ErrorMessage));
                }
                if (t.IsService && !string.IsNullOrEmpty(t.Serial))
                {
                    dto.ErrNum = i;
                    return new ValidationResult("服务商品，不能输入序列号!");
                }
                // With free items enabled, a detail whose ItemTypeID is above 0 must have an
                // ItemID above 0.
                if (UserConfigSetting.IsFreeItem && t.ItemTypeID >0 && t.ItemID<=0)
                {
                    dto.ErrNum = i;
                    return new ValidationResult("该商品必须填写正确的自由项");
                }
                i++;
            }

            return null;
        }

        /// <summary>
        /// Adds detailNum rows for one bill. If errorNum is set, only the row at that position gets
        /// the specific message and the others get a generic failure. Otherwise every row gets the
        /// specific message.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (var i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
            }
            else
            {
                for (var i = 0; i < detailNum; i++)
                {
                    var msg = errorNum.HasValue ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2, i == errorNum?input.ErrorMessage:msg));
                }
            }
        }

        /// <summary>
        /// Bills with no earlier ErrMsg are validated now. Bills already carrying an error skip
        /// validation but still produce one failed row per detail, following the same errorNum rule
        /// as AddValidResult.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            var outputValue = new List<ResultData>();
            var list = data as List<WholeIndexModelDto>;
            var rowId = 1;
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    var result = VerifyDetaiData(item.Details, item);
                    // Storing the message or an empty string is what SaveExcelData later uses to
                    // decide which bills to skip.
                    item.ErrMsg = result != null ? result.ErrorMessage : "";
                    AddValidResult(outputValue, result, rowId, item.DetailNum, item.ErrNum);
                }
                else
                {
                    for (var i = 0; i < item.DetailNum; i++)
                    {
                        var errMsg = item.ErrNum.HasValue ? "导入验证失败!" : item.ErrMsg;
                        if (item.ErrNum.HasValue && i == item.ErrNum)
                        {
                            errMsg = item.ErrMsg;
                        }
                        var obj = new ResultData(rowId, -2, errMsg);
                        outputValue.Add(obj);
                    }
                }
                rowId++;
            }
            return outputValue;
        }
    }
}
