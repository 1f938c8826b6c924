/*
 * Imports sale-return bills from spreadsheet data in two passes over a list of WholeIndexModelDto
 * bills, each covering DetailNum spreadsheet rows. Verify checks each bill that has no ErrMsg yet,
 * writes any failure back into the dto's ErrMsg and ErrNum, and adds one ResultData per detail
 * row. SaveExcelData then skips bills carrying ErrMsg and maps the rest onto SaleBackBillEntity.
 * It fills defaults and totals through PackageModel, saves each bill through the domain service,
 * and overwrites the per-row results by flat row position. SaveExcelData therefore relies on
 * Verify having run first and on resultList already holding an entry for every detail row.
 */
using System.Linq;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
using Galbenia.AutoMappers;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Repository;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Config;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
namespace TelriDor.Web.CoreModules.Application.Application.Sale.SaleBackBill
{
    [IocServiceNamed("SaleBackBillImportProvider")]
    public class SaleBackBillImportProvider : WholeBillImport, ITransientDependency
    {
        private ISaleBackBillDomainService domainService;
        private ICreateMapper mapper { get; set; }
        public SaleBackBillImportProvider(
            ISaleBackBillDomainService domainService,

            ICreateMapper mapper
            )
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存验证后得数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="resultList"></param>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // A fresh entity instance is created for every bill; Map fills it from each dto
            // before it is saved.
            var model = new SaleBackBillEntity();
            // data must be a List<WholeIndexModelDto>; any other type gives null here, and reading
            // list.Count then throws.
            var list = data as List<WholeIndexModelDto>;

            // Flat index into resultList across the detail rows of all bills, starting at 0. It
            // advances by DetailNum for every bill, skipped or saved, so bills with 2 and 3
            // details use indexes 0-1 and 2-4.
            int rowId = 0;
            for (int i = 0; i < list.Count; i++)
            {

                WholeIndexModelDto dto = list[i];
                //插入数据库（判断验证完成后有没有错误信息，没有才插入，有错误信息的）
                if (!string.IsNullOrEmpty(dto.ErrMsg))
                {
                    rowId += dto.DetailNum;
                    continue;
                }
                model = new SaleBackBillEntity();
                // Maps are registered for the detail, user-defined and account dto types as well
                // as the header, so the nested collections are converted in the same call.
                mapper.Map<WholeIndexModelDto, SaleBackBillEntity>(dto, model, ex =>
                {
                    ex.CreateMap<WholeIndexModelDto, SaleBackBillEntity>();
                    ex.CreateMap<WholeBillModelDto, SaleBackBillDetailEntity>();
                    ex.CreateMap<WholeUserDefineIndexDto, UserDefineBillIndexEntity>();
                    ex.CreateMap<WholeUserDefineIndexDto, UserDefineBillDetailEntity>();
                    ex.CreateMap<WholeImportAccount, ATypeDetailEntity>();
                });
                model.KInID = (int)dto.KID;
                // Runs after mapping because it sums the mapped Details and overwrites some mapped
                // fields with import defaults.
                PackageModel(model);
                model.TotalInMoney = dto.Deposit.HasValue ? dto.Deposit.Value : 0;
                model.NTotalInMoney = dto.NDeposit.HasValue ? dto.NDeposit.Value : 0;
                ResultInfo result = domainService.ImportBill(dbContext, model);
                string err = "导入验证失败!";
                if (result.IsSuccess())
                {
                    err = "";
                }
                else
                {
                    err = result.Msg;
                }
                //赋值返回验证值
                for (int j = 0; j < dto.DetailNum; j++)
                {
                    // Every detail row of the bill gets the same outcome: an empty message with
                    // ReturnID 0 on success, or the service message with -2 on failure.
                    resultList[rowId] = new ResultData()
                    {
                        ErrMsg = err,
                        ReturnID = result.IsSuccess() ? 0 : -2,
                        RowID = rowId
                    };
                    rowId++;
                }
            }
        }

        /// <summary>
        /// Fills fields the spreadsheet does not supply and recomputes totals from the details; a
        /// null bill is ignored. Details, MultAType and UserDefineDetail are enumerated without
        /// checks, so they must be non-null.
        /// </summary>
        public void PackageModel(SaleBackBillEntity bill) {
            if (bill == null) return;
            bill.BillNumberId = -1;
            bill.PackWay = "";
            bill.Draft = true;
            bill.Maker = TelriDor.Web.SessionManager.EID;
            bill.ArticlesNumber = "";
            bill.WayBillcode = bill.WayBillcode == null ? "" : bill.WayBillcode;
            bill.RedReason = bill.RedReason == null ? "" : bill.RedReason;
            bill.DeliveryAddress = bill.DeliveryAddress == null ? "" : bill.DeliveryAddress;
            bill.TaxMoney = bill.Details.Sum(t => t.TaxMoney);
            bill.NTaxMoney = bill.Details.Sum(t => t.NTaxMoney);
            bill.IfAudit = IfAuditStatus.TurnDown;
            bill.SID = UserInfoSetting.SID;
            bill.IsImport = 1;
            bill.PrePriceNum = 0;
            //服务商品折扣总和
            bill.ServiceDiscountMoney = bill.Details.Where(t => t.IsService == true).Sum(t => t.DiscountTotal);
            bill.NServiceDiscountMoney = bill.Details.Where(t => t.IsService == true).Sum(t => t.NDiscountTotal);
            //非服务商品折扣总和
            bill.DiscountMoney = bill.Details.Where(t => t.IsService == false).Sum(t => t.DiscountTotal);
            bill.NDiscountMoney = bill.Details.Where(t => t.IsService == false).Sum(t => t.NDiscountTotal);
            int i = 0;
            // Numbers details from 0 in enumeration order and copies that number into ShowOrder,
            // so three details get 0, 1 and 2. A FloatUID of 0 becomes -1 and other values are
            // kept.
            foreach (var entity in bill.Details)
            {
                entity.MUnitMsg = "";
                entity.FloatUnitMsg = "";
                entity.PriceSource = "excel导入";
                entity.__RowIndex = i++;
                entity.GoodsCostPrice = -1;
                entity.ShowOrder = entity.__RowIndex;
                entity.EID = bill.EID;
                entity.FloatUID = entity.FloatUID == 0 ? -1 : entity.FloatUID;
            }
            i = 0;
            foreach (var entity in bill.MultAType) {
                entity.Total = entity.TotalInMoney;
            }
            int j1 = 0;
            // User-defined detail rows are numbered from 0 in the same way.
            foreach (var entity in bill.UserDefineDetail)
            {
                entity.__RowIndex = j1;
                j1++;
            }
        }

        /// <summary>
        /// 业务验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override List<ResultData> Verify(object data)
        {
            //声明结果集合
            List<ResultData> result = new List<ResultData>();
            //类型检验
            var list = data as List<WholeIndexModelDto> ;
            // Counts bills from 1, and all detail rows of a bill share the value; SaveExcelData
            // later replaces RowID with the flat row position.
            int rowId = 1;
            foreach (var dto in list)
            {
                //验证
                if (string.IsNullOrEmpty(dto.ErrMsg))
                {
                    //判断明细中是否存在错误信息
                    ValidationResult validationResult = VerifyDetaiData(dto.Details, dto);
                    // Writing the message back into the dto is what makes SaveExcelData skip this
                    // bill.
                    dto.ErrMsg = validationResult == null ? "" : validationResult.ErrorMessage;
                    AddValidResult(result, validationResult, rowId, dto.DetailNum, dto.ErrNum);
                }
                else
                {
                    // For a bill that arrived with ErrMsg set: if ErrNum is set, only that detail
                    // position carries ErrMsg and the others carry the generic text; if it is
                    // null, every row carries ErrMsg. DetailNum 3 with ErrNum 1 gives generic,
                    // ErrMsg, generic.
                    for (int i = 0; i < dto.DetailNum; i++)
                    {
                        string msg = dto.ErrNum != null ? "导入验证失败!" : dto.ErrMsg;
                        if (dto.ErrNum != null && i == dto.ErrNum) msg = dto.ErrMsg;
                        var item = new ResultData(rowId,-2, msg);
                        result.Add(item);
                    }
                }
                rowId++;
            }
            return result;

        }
        /// <summary>
        /// Returns the first failing check, or null when the bill passes. Bill-level checks run
        /// first and leave ErrNum untouched. Detail checks store the 0-based position of the
        /// failing detail in ErrNum before returning.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto) {
            int i = 0;
            if (dto.AlertDay != null)
            {
                if (dto.AlertDay < 0)
                {
                    return new ValidationResult("单据付款期限不能小于0！");
                }
            }
            else
            {
                // A missing AlertDay is written onto the dto itself, not just checked.
                dto.AlertDay = 9999;
            }
            if (UserConfigSetting.PaymentSreceived == 0)
            {
                // With PaymentSreceived at 0, the sum of NTotalInMoney over the account entries
                // may not exceed NTotalMoney; equal amounts pass.
                if (dto.NTotalMoney < dto.MultAType.Sum(t => t.NTotalInMoney))
                {
                    return new ValidationResult("系统不允许原业务单据收付款大于本单金额");
                }
            }
            foreach (var model in list)
            {
                //生产日期效期验证
                List<ValidationResult> resultList = CommonAppValidator.CheckProduceValiGoods(dbContext, model.PID.Value, model.ProduceDate, model.GoodsNumber, model.ValidDate, i + 1);
                if (resultList.HasError())
                {
                    dto.ErrNum = i;
                    return resultList.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }
                List<ValidationResult> sss = CommonAppValidator.CheckPtypeValidate(model.ValidDate, i, "", "usercode");
                if (sss.HasError())
                {
                    dto.ErrNum = i;
                    return sss.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                }
                //服务商品验证
                if (model.IsService == true && !string.IsNullOrEmpty(model.Serial))
                {
                    dto.ErrNum = i;
                    return new ValidationResult("服务商品，不能输入序列号!");
                }
                // Only enforced when free items are enabled: a detail with a positive ItemTypeID
                // needs an ItemID above 0.
                if (UserConfigSetting.IsFreeItem && model.ItemTypeID > 0 && model.ItemID <= 0)
                {
                    dto.ErrNum = i;
                    return new ValidationResult("该商品必须填写正确的自由项");
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// 单据对象装载添加验证结果
        /// </summary>
        /// <param name="output"></param>
        /// <param name="input"></param>
        /// <param name="detailNum"></param>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            // A passing bill yields DetailNum success entries with ReturnID 0 and an empty
            // message.
            if (input == null)
            {
                for (var i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
            }
            else
            {
                // For a failing bill, the row at errorNum gets the real message and the rest get
                // the generic text. When errorNum is null, as after a bill-level failure, every
                // row gets the real message.
                for (var i = 0; i < detailNum; i++)
                {
                    string err = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : err));
                }
            }
        }
    }
}
