/*
 * Checks a subcontract-back bill save request before it is stored and reports the first problem
 * found. Validate runs the header checks in a fixed order through the injected per-field
 * validators. It then calls ProductsValidate for the finished-product grid and DetailsValidate for
 * the material grid. Each step returns a list of validation results, and the first list with an
 * error is returned at once, so later checks never run. A null return means every check passed.
 * The two grid checks cross-reference each other through RelativeProductRowID and query earlier
 * receive and task bills through a connection from the injected factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Cargo;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    /// <summary>
    /// Validator for SubcontractBackBillIndex_SaveDto. Its checks are not independent: the grid
    /// checks assume the header passed, and DetailsValidate assumes ProductsValidate passed.
    /// </summary>
    public class SubcontractBackDtoValidator : ValidatorBase
    {
        /// <summary>
        /// The eight validator properties are public and settable and are not set by the
        /// constructor. They must be assigned before Validate runs. Most are dereferenced without a
        /// null check; AtypeValidator is used only when MultAType has entries, and CargoValidator
        /// only inside the product loop.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// Used both to open connections for the grid queries and, as the factory itself, for the
        /// currency and goods-number checks.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;
        private readonly ITelriDorSession session;
        /// <summary>
        /// Read once in the constructor and kept for the validator's lifetime. ProductsValidate
        /// reads its Isfreeitem flag from this snapshot.
        /// </summary>
        private UserconfigNameEntity userconfig;

        public SubcontractBackDtoValidator(
            ICacheDefineManager cacheManager,
            ITelriDorSession session,
            IDbContextFactory dbConnectionFactory
            )
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            this.userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// Returns null when every check passes; otherwise it returns the first non-empty error
        /// list. The order is: header base data, currency and money fields, product grid, material
        /// grid.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var targetDto = target as SubcontractBackBillIndex_SaveDto;
            // A target that is not the expected DTO also yields null, which the caller cannot tell
            // apart from a bill that passed.
            if (targetDto == null)
            {
                return null;
            }

            #region 表头栏目-校验

            #region 验证表头基础资料

            // Each validator returns a result list, and HasError decides whether to stop. The
            // string argument is the field key the error binds to.
            var stypeNameValidate = stypeValidator.Validate(targetDto.SID, targetDto.SFullName, "sid");
            if (stypeNameValidate.HasError())
            {
                return stypeNameValidate;
            }

            // The same BtypeValidator runs twice with different IDs, names, field keys and
            // captions. The -1 argument is the row index used for header fields.
            var dBtypeNameValidate = BtypeValidator.Validate(targetDto.DealBID, -1, targetDto.DealBName, "dealbid", "委外加工单位", targetDto.BillType);
            if (dBtypeNameValidate.HasError())
            {
                return dBtypeNameValidate;
            }

            var btypeNameValidate = BtypeValidator.Validate(targetDto.BID, -1, targetDto.BFullName, "bid", "委外结算单位", targetDto.BillType);
            if (btypeNameValidate.HasError())
            {
                return btypeNameValidate;
            }

            // The header outbound stock is checked against SID and the subcontract-back bill type
            // constant. The product loop later repeats the check per row for KID.
            var StockFullNameValidate = StockValidator.Validate(targetDto.KOutID, targetDto.SID, -1, targetDto.KOutFullName, "koutid", "出库仓库", BillType.SUBCONTRACT_BACKBILL_VCHTYPE);
            if (StockFullNameValidate.HasError())
            {
                return StockFullNameValidate;
            }

            var eTypeFullNameValidate = EtypeValidator.Validate(targetDto.EID, -1, targetDto.EFullName, "eid", "经手人");
            if (eTypeFullNameValidate.HasError())
            {
                return eTypeFullNameValidate;
            }

            var dtypeValidate = DtypeValidator.Validate(targetDto.DID, targetDto.DFullName, "did");
            if (dtypeValidate.HasError())
            {
                return dtypeValidate;
            }

            #endregion 验证表头基础资料

            #region 币种名称验证

            // Currency is checked through the connection factory rather than an open connection.
            // The -1 row index marks it as a header field.
            var CurrencyValidator = CommonAppValidator.CheckCurrencyalidate(dbConnectionFactory, targetDto.CID, targetDto.CFullName, -1, "cid");
            if (CurrencyValidator.HasError())
            {
                return CurrencyValidator;
            }

            // Shared list for the header errors below. Each AddError result is returned
            // immediately, so the list never holds more than one header error.
            var dbErrors = new List<ValidationResult>();

            // A null Rate and a zero or negative Rate are rejected by the same message.
            if (targetDto.Rate == null || targetDto.Rate <= 0)
            {
                return dbErrors.AddError("汇率不能为空，请确认后重试！", "rate");
            }
            if (targetDto.NTotalInMoney < 0)
            {
                return dbErrors.AddError("实收金额不能小于零！", "ntotalinmoney");
            }
            // AID and NTotalInMoney must agree. With AID 0 and money 50, the error binds to aid.
            // With AID 7 and money 0 or null, the next check binds the error to ntotalinmoney.
            // With AID 0 and money 0, both checks pass.
            if ((targetDto.AID == null || targetDto.AID == 0) && targetDto.NTotalInMoney > 0)
            {
                return dbErrors.AddError("收款账户不能为空！", "aid");
            }
            if (targetDto.AID != null && targetDto.AID != 0 && (targetDto.NTotalInMoney == null || targetDto.NTotalInMoney <= 0))
            {
                return dbErrors.AddError("实收金额不能为空或者小于等于零！", "ntotalinmoney");
            }
            // Each entry in MultAType is checked in list order, and the first failing entry's
            // result is returned. A null or empty list skips this step.
            if (targetDto.MultAType != null && targetDto.MultAType.Count > 0)
            {
                foreach (var detail in targetDto.MultAType)
                {
                    // The trailing 0 is passed as the row index for every entry, so all these
                    // errors point at header row 0.
                    var Atype = AtypeValidator.Validate(detail.AID, detail.AFullName, "aid", 0);
                    if (Atype.HasError())
                    {
                        return Atype;
                    }
                }
            }

            // Only the upper bound of AlertDay is checked here.
            if (targetDto.AlertDay > 9999){
                 return dbErrors.AddError("付款期限不能大于9999！", "alertday");
            }

            #endregion 币种名称验证

            #endregion 表头栏目-校验

            #region 产成品明细表-校验
            // The product grid is checked before the material grid. If a product error is found,
            // no material row is examined.
            var ProductsValidError = ProductsValidate(targetDto);
            if (ProductsValidError.HasError())
            {
                return ProductsValidError;
            }
            #endregion 产成品明细表-校验

            #region 物料明细表主信息-校验
            var DetailValidError = DetailsValidate(targetDto);
            if (DetailValidError.HasError())
            {
                return DetailValidError;
            }
            #endregion 物料明细表主信息-校验

            // Null is the success signal, matching what the callers test with HasError.
            return null;
        }
        #region  验证产成品
        /// <summary>
        /// 验证产成品
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> ProductsValidate(SubcontractBackBillIndex_SaveDto target)
        {
            // Converting 100.1m to int rounds to 100, so max is 100 and min is 1. Together they
            // form the tax range [0, 100) and the 1 + Tax/100 factor in the tax-total tolerance.
            int max = Convert.ToInt32((decimal)100.1);//最大税率
            int min = 1;

            var dbErrors = new List<ValidationResult>();

            #region 相关的开发建议

            List<SubcontractBackBill_Product_SaveDto> products = target.Products;

            // An empty product grid reports against row 1 on usercode.
            if (products == null || products.Count == 0)
            {
                return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "请选择产成品相关明细数据", 1, "usercode");
            }

            //验证同一关联序号只对应一个产成品
            if ((from a in products
                 where a.ProductType == 1
                 group a by new { a.RelativeProductRowID, a.PID } into item
                 group item by item.Key.RelativeProductRowID into item
                 where item.Count() > 1
                 select item).Count() > 0)
            {
                // The query takes only rows with ProductType 1 and groups them by the pair
                // (RelativeProductRowID, PID). It then regroups those pairs by
                // RelativeProductRowID. A relative ID mapped to two different PIDs fails. For
                // example, rows (R1,P5) and (R1,P5) pass, while (R1,P5) and (R1,P6) fail. Rows
                // with any other ProductType are ignored.
                return dbErrors.AddError("产成品关联关系数据异常，请检查后重试！", "");
            }

            //判断产成品的关联序号在物料明细里是否存在
            List<int> relativeProductRowIds = (from data in target.Details
                                               select data.RelativeProductRowID).Distinct().ToList();

            #endregion 相关的开发建议

            #region 合法性检验

            // Every product row must be referenced by at least one material row's
            // RelativeProductRowID. DetailsValidate later applies the reverse rule.
            foreach (var item in products)
            {
                // __RowIndex is zero-based, and messages and error binders use one-based row
                // numbers.
                var num = item.__RowIndex + 1;

                if (!relativeProductRowIds.Contains(item.RelativeProductRowID))
                {
                    return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, $"单据第{num}行产成品 [{item.FullName}] 没有关联的物料，请确认！", num, "usercode");
                }
            }

            #endregion 合法性检验

            // Only positive PIDs are sent for lookup. A row whose PID is zero or negative has no
            // dictionary entry, so it fails the ContainsKey test below.
            List<int> pids = (from selector in products select selector.PID into pre where pre > 0 select pre).ToList();
            // One connection serves every query in the loop and is disposed when the loop ends or
            // returns early.
            using (var dbConnection = this.dbConnectionFactory.Create())
            {
                var PTypeNameIfValidates = ptypeValidator.Validate(dbConnection, pids);
                // If no submitted PID resolves, the error is reported against row 1 instead of a
                // specific row.
                if (PTypeNameIfValidates == null || PTypeNameIfValidates.Count <= 0)
                {
                    return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "请选择一个有效的产成品", 1, "usercode");
                }
                // Keyed by Pid so each row can find its lookup entry. The same list is passed
                // again to the cost-method check.
                var resultPTypeNameIfValidates = PTypeNameIfValidates.ToDictionary(key => key.Pid);

                foreach (var item1 in products)
                {
                    //判断产成品ID
                    var num1 = item1.__RowIndex + 1;
                    if (!resultPTypeNameIfValidates.ContainsKey(item1.PID))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), string.Format("单据第{0}请选择产成品！", num1), num1, "usercode");
                    }

                    //判断是否关联总表不合法，单据不存在或者不是过账状态
                    if (item1.ReceiveBillID <= 0)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "上表体调入的委外完工验收单不存在，请重新引入单据再保存！", -1, "");
                    }
                    // The referenced receive-bill product row must exist with the same number,
                    // type and ID, and must have Draft 0 and RedWord 0.
                    if (dbConnection.SelectFirstRow("SELECT * FROM dbo.Bill_SubcontractReceiveBill_Product " +
                                             "WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID AND Draft=0 AND RedWord=0",
                                             new
                                             {
                                                 BillNumberId = item1.ReceiveBillNumberID,
                                                 BillType = item1.ReceiveBillType,
                                                 ID = item1.ReceiveBillID
                                             }) == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "调入的委外完工验收单【" + item1.ReceiveBillCode + "】【" + item1.FullName + "】不存在或不是过账单据，请重新引入单据再保存！", -1, "");
                    }

                    //判断调入的委外完工验收单的单据日期是否晚于本单的单据日期
                    var subcontractBillInfo = dbConnection.SelectFirstRow("SELECT billdate,BillTime FROM dbo.Bill_SubcontractIndex " +
                                                        "WHERE BillNumberId=@BillNumberId AND BillType=@BillType",
                                              new
                                              {
                                                  BillNumberId = item1.ReceiveBillNumberID,
                                                  BillType = item1.ReceiveBillType,
                                              });
                    // If the header row or its billdate column is missing, the date check is
                    // skipped. Otherwise a receive bill dated later than this bill's BillDate
                    // fails. A receive bill dated the same day passes.
                    if (subcontractBillInfo != null && subcontractBillInfo.ContainsKey("billdate") &&
                        subcontractBillInfo.GetValue<DateTime>("billdate") > Convert.ToDateTime(target.BillDate))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "委外完工退货单的单据日期不能小于调入的委外完工验收单【" + item1.ReceiveBillCode + "】的单据日期" + subcontractBillInfo.GetValue<DateTime>("billdate").ToString("yyyy-MM-dd") + "，请重新修改单据再保存！", -1, "");
                    }

                    //判断是否参照委外加工任务单
                    if (item1.TaskBillID > 0)
                    {
                        //委外加工任务单必须存在且已审核且未中止
                        var bill1 = dbConnection.SelectFirstRow("SELECT * FROM dbo.Bill_SubcontractOrderIndex " +
                                                                "WHERE BillNumberId=@BillNumberId AND BillType=801 AND IfAudit=1 AND IsStop=0",
                                                                new
                                                                {
                                                                    BillNumberId = item1.TaskBillNumberID,
                                                                });
                        if (bill1 == null)
                        {
                            return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "调入的委外加工任务单【" + item1.TaskBillCode + "】不存在或不是审核状态，请重新引入单据再保存！", -1, "");
                        }

                        //任务单明细必须存在且未中止
                        var bill2 = dbConnection.SelectFirstRow("SELECT * FROM dbo.Bill_SubcontractTaskBill_Product " +
                                                                "WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID AND IsStop=0",
                                                                new
                                                                {
                                                                    BillNumberId = item1.TaskBillNumberID,
                                                                    BillType = item1.TaskBillType,
                                                                    ID = item1.TaskBillID
                                                                });
                        // The task-bill product row is matched by number, type and ID, and must
                        // have IsStop 0.
                        if (bill2 == null)
                        {
                            return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "调入的委外加工任务单【" + item1.TaskBillCode + "】【" + item1.FullName + "】不存在或已中止，请重新引入单据再保存！", -1, "");
                        }
                        if (Convert.ToInt64(bill2["isstop"]) == 1)
                        {
                            return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "调入的委外加工任务单【" + item1.TaskBillCode + "】【" + item1.FullName + "】明细已中止，不能保存！", -1, "");
                        }
                    }

                    //判断产成品是否有效
                    PtypeValidationEntity pinfo = resultPTypeNameIfValidates[item1.PID];
                    // A product is rejected if the lookup marks it Deleted or if Sonnum is greater
                    // than zero.
                    if (pinfo.Deleted || pinfo.Sonnum > 0)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, $"单据第{num1}行产成品 [{item1.FullName}] 不是一个有效的产成品！", num1, "usercode");
                    }

                    //判断成本算法是否为移动加权或全月平均
                    var ifCostMethodIsMemorandumAndPrecautions = ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(PTypeNameIfValidates, item1.PID);
                    // A non-empty result means the cost method failed the check. Its first element
                    // is substituted into the message after the row number.
                    if (ifCostMethodIsMemorandumAndPrecautions.Count > 0)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(new List<ValidationResult>(), "单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(num1.ToString(), ifCostMethodIsMemorandumAndPrecautions.FirstOrDefault()), num1, "usercode");
                    }

                    //判断商品自由项是否存在
                    if (userconfig.Isfreeitem)
                    {
                        // dbErrors is replaced with this result. Later AddGridProductError calls
                        // in this iteration therefore receive the list returned here, not the list
                        // created at the top of the method.
                        dbErrors = CommonAppValidator.CheckFreeItem(dbConnection, item1.PID, item1.ItemID??0, item1.__RowIndex + 1, item1.FullName, "itemid").WithGridProductBinder(item1.__RowIndex + 1, "");
                        if (dbErrors.HasError())
                        {
                            return dbErrors;
                        }
                    }

                    //判断存在货位
                    var goodsNumberErrors = CommonAppValidator.CheckGoodsNumber(dbConnectionFactory, target.Draft, item1.PID, item1.CostingMethod, item1.GoodsNumber, item1.__RowIndex + 1, item1.FullName, "goodsnumber", false).WithGridProductBinder(item1.__RowIndex + 1, "");
                    // The goods-number check receives the Draft flag and the row's CostingMethod.
                    // Its errors are rebound to the product grid row.
                    if (goodsNumberErrors.HasError())
                    {
                        return goodsNumberErrors;
                    }

                    //验证出库仓库
                    var stockErrors = StockValidator.Validate(item1.KID??0, target.SID, item1.__RowIndex + 1, item1.KFullName, "kid", "出库仓库", BillType.SUBCONTRACT_BACKBILL_VCHTYPE).WithGridProductBinder(item1.__RowIndex + 1, "");
                    if (stockErrors.HasError())
                    {
                        return stockErrors;
                    }

                    //验证货位
                    var cargoErrors = CargoValidator.Validate(item1.CargoID, item1.__RowIndex + 1, item1.KID??0, item1.CargoFullName, "cargoid", "货位").WithGridProductBinder(item1.__RowIndex + 1, "");
                    if (cargoErrors.HasError())
                    {
                        return cargoErrors;
                    }

                    //验证序列号
                    var serialQz = true;
                    var serialErrors = CommonAppValidator.CheckSeriaDetails(dbConnection, target.Draft, target.BillType, item1.PID, item1.FullName, item1.Serial, item1.__RowIndex + 1, serialQz, item1.Qty, false, false, true).WithGridProductBinder(item1.__RowIndex + 1, "");
                    if (serialErrors.HasError())
                    {
                        return serialErrors;
                    }

                    #region 基础币别以及本位币相关数据验证


                    // The shared message prefix is completed with the name of the missing field.
                    string error1 = string.Format("产成品明细表体第{0}行商品没有填写", num1);
                    if (string.IsNullOrEmpty(item1.UserCode))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "商品！", item1.__RowIndex + 1, "usercode");
                    }
                    // Only exactly zero is caught here. A negative Qty passes this check and is
                    // rejected later with a different message.
                    if (item1.Qty == decimal.Zero)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "完工退货数量！", item1.__RowIndex + 1, "qty");
                    }

                    if (item1.NPrice == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "加工单价！", item1.__RowIndex + 1, "nprice");
                    }
                    if (item1.NTaxPrice == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "加工含税单价！", item1.__RowIndex + 1, "ntaxprice");
                    }
                    if (item1.Tax == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "加工税率！", item1.__RowIndex + 1, "tax");
                    }

                    // The tax rate must lie in [0, 100). For example, 13 passes, while 100 and -1
                    // fail.
                    if (item1.Tax < 0 || item1.Tax >= max)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, $"单据表体第{item1.__RowIndex + 1}行商品税率不能小于0或者大于等于100！", item1.__RowIndex + 1, "tax");
                    }
                    if (item1.NTotal == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "加工金额！", item1.__RowIndex + 1, "ntotal");
                    }

                    if (item1.NTaxTotal == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error1 + "加工价税合计！", item1.__RowIndex + 1, "ntaxtotal");
                    }

                    // CheckFloatQty returns null on success, so here a non-null result, not
                    // HasError, signals failure.
                    var floatQtyErrors = CommonAppValidator.CheckFloatQty(item1, num1, "产成品明细表体");
                    if (floatQtyErrors != null)
                    {
                        return floatQtyErrors.WithGridProductBinder(num1, "");
                    }

                    #region 更改后的数量金额等校验
                    var error = String.Format("产成品表体第{0}行商品，", item1.__RowIndex + 1);

                    // This check rejects a negative Qty, because zero was already rejected above.
                    if (item1.Qty <= decimal.Zero)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "数量不能为 0 或负数，请确认后重试！", item1.__RowIndex + 1, "qty");
                    }
                    if ((item1.Total < decimal.Zero) || (item1.TaxTotal < decimal.Zero))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "存在加工金额为负数的情况，请确认后重试！", item1.__RowIndex + 1, "ntotal");
                    }

                    if ((item1.Price < decimal.Zero) || (item1.TaxPrice < decimal.Zero))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "存在加工单价为负数的情况，请确认后重试！", item1.__RowIndex + 1, "nprice");
                    }

                    // Total and TaxTotal must be both zero or both non-zero. For example, Total 0
                    // with TaxTotal 11.3 fails, and the error binds to ntotal.
                    if ((item1.Total == decimal.Zero && item1.TaxTotal == decimal.Zero) ||
                        (item1.Total != decimal.Zero && item1.TaxTotal != decimal.Zero))
                    {
                        //正常进入下步校验，跳出
                    }
                    else
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "加工金额 或 加工价税合计 存在零和非零同时存在的情况，请确认后重试！", item1.__RowIndex + 1, "ntotal");
                    }

                    // The same both-or-neither rule applies to Price and TaxPrice.
                    if ((item1.Price == decimal.Zero && item1.TaxPrice == decimal.Zero) ||
                        (item1.Price != decimal.Zero && item1.TaxPrice != decimal.Zero))
                    {
                        //正常进入下步校验，跳出
                    }
                    else
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "加工单价 或 加工含税单价 存在零和非零同时存在的情况，请确认后重试！", item1.__RowIndex + 1, "nprice");
                    }

                    #endregion

                    #region 原币相关数据验证

                    // The tolerance is BillMoneyBalance percent of Qty × NPrice, and a null price
                    // or total counts as zero. With Qty 10, NPrice 5 and a balance of 1, the
                    // allowed gap is 0.5. NTotal 49.6 then passes and 49.4 fails. When NPrice is
                    // 0, NTotal must be exactly 0.
                    if (item1.Qty * (item1.NPrice??decimal.Zero) * UserConfigSetting.BillMoneyBalance / 100 <
                        Math.Abs(item1.Qty * (item1.NPrice??decimal.Zero) - (item1.NTotal??decimal.Zero)))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "原币（完工验收数量×加工单价）与加工金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！", item1.__RowIndex + 1, "ntotal");
                    }
                    if (item1.Qty * (item1.NTaxPrice??decimal.Zero) * UserConfigSetting.BillMoneyBalance / 100 <
                        Math.Abs(item1.Qty * (item1.NTaxPrice??decimal.Zero) - (item1.NTaxTotal??decimal.Zero)))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "原币（完工验收数量×加工含税单价）与加工价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！", item1.__RowIndex + 1, "ntaxtotal");
                    }

                    // The left side equals NTotal × (1 + Tax/100) × BillPriceBalance / 100, which
                    // is a percentage of the expected tax total. With NTotal 100, Tax 13 and a
                    // balance of 1, the allowed gap is 1.13. NTaxTotal 112.5 passes and 111.5
                    // fails.
                    if (item1.NTotal * (min + item1.Tax / max) * UserConfigSetting.BillPriceBalance / max <
                        Math.Abs((item1.NTotal??decimal.Zero) * (decimal.One + (item1.Tax??decimal.Zero) / 100) - (item1.NTaxTotal??decimal.Zero)))
                    {
                        // The row number is already inside error, so only the {1} placeholder is
                        // filled, with BillPriceBalance.
                        ManufactureValidationResultExtesions.AddGridProductError(dbErrors, String.Format(error + "原币（加工金额×税率）与加工价税合计相差大于{1}％，请确认后重试！", item1.__RowIndex + 1, UserConfigSetting.BillPriceBalance), item1.__RowIndex + 1, "ntotal");
                        return dbErrors;
                    }

                    // This is an absolute tolerance, not a percentage. With NTaxTotal 113, NTotal
                    // 100 and NTaxMoney 12.9, the gap is 0.1, which passes if BillTaxTotalBalance
                    // is at least 0.1.
                    if (Math.Abs((item1.NTaxTotal??decimal.Zero) - (item1.NTotal??decimal.Zero) - (item1.NTaxMoney??decimal.Zero)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        ManufactureValidationResultExtesions.AddGridProductError(dbErrors, String.Format(error + "原币（加工价税合计-加工金额）与税额相差大于{1}，请确认后重试！", item1.__RowIndex + 1, UserConfigSetting.BillTaxTotalBalance), item1.__RowIndex + 1, "ntotal");
                        return dbErrors;
                    }

                    // The fixed absolute tolerance is 0.5. With NTotal 100 and Tax 13, the
                    // expected value is 13, so NTaxMoney 12.6 passes and 12.4 fails.
                    if (0.5M < Math.Abs((item1.NTotal??decimal.Zero) * (item1.Tax??decimal.Zero) / 100 - (item1.NTaxMoney??decimal.Zero)))
                    {
                        ManufactureValidationResultExtesions.AddGridProductError(dbErrors, String.Format(error + "原币更改后的加工税额与加工金额*税率的值相差大于0.5，请确认后重试！", item1.__RowIndex + 1), item1.__RowIndex + 1, "Tax");
                        return dbErrors;
                    }
                    #endregion

                    #region 本币相关数据验证
                    // The base-currency fields repeat the original-currency rules. Price, TaxPrice
                    // and TaxMoney are never checked for null, so a null value counts as zero
                    // here.
                    if (item1.Qty * (item1.Price??decimal.Zero) * UserConfigSetting.BillMoneyBalance / 100 <
                        Math.Abs(item1.Qty * (item1.Price??decimal.Zero) - (item1.Total??decimal.Zero)))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "本币（完工验收数量×加工单价）与加工金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！", item1.__RowIndex + 1, "ntotal");
                    }
                    if (item1.Qty * (item1.TaxPrice??decimal.Zero) * UserConfigSetting.BillMoneyBalance / 100 <
                        Math.Abs(item1.Qty * (item1.TaxPrice??decimal.Zero) - (item1.TaxTotal??decimal.Zero)))
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "本币（完工验收数量×加工含税单价）与加工价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！", item1.__RowIndex + 1, "ntaxtotal");
                    }

                    // If Total is null, the left side is null and the comparison is false, so this
                    // check passes. The remaining checks then treat Total as zero.
                    if (item1.Total * (min + item1.Tax / max) * UserConfigSetting.BillPriceBalance / max <
                        Math.Abs((item1.Total??decimal.Zero) * (decimal.One + (item1.Tax??decimal.Zero) / 100) - (item1.TaxTotal??decimal.Zero)))
                    {
                        ManufactureValidationResultExtesions.AddGridProductError(dbErrors, String.Format(error + "本币（加工金额×税率）与加工价税合计相差大于{1}％，请确认后重试！", item1.__RowIndex + 1, UserConfigSetting.BillPriceBalance), item1.__RowIndex + 1, "ntotal");
                        return dbErrors;
                    }

                    if (Math.Abs((item1.TaxTotal??decimal.Zero) - (item1.Total??decimal.Zero) - (item1.TaxMoney??decimal.Zero)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        ManufactureValidationResultExtesions.AddGridProductError(dbErrors, String.Format(error + "本币（加工价税合计-加工金额）与税额相差大于{1}，请确认后重试！", item1.__RowIndex + 1, UserConfigSetting.BillTaxTotalBalance), item1.__RowIndex + 1, "ntotal");
                        return dbErrors;
                    }

                    if (0.5M < Math.Abs((item1.Total??decimal.Zero) * (item1.Tax??decimal.Zero) / 100 - (item1.TaxMoney??decimal.Zero)))
                    {
                        ManufactureValidationResultExtesions.AddGridProductError(dbErrors, String.Format(error + "本币更改后的加工税额与加工金额*税率的值相差大于0.5，请确认后重试！", item1.__RowIndex + 1), item1.__RowIndex + 1, "Tax");
                        return dbErrors;
                    }
                    #endregion

                    // The row passes only when OtherFee plus Total equals TotalFee exactly, with a
                    // null Total counted as zero. For example, 5 + 100 against 105 passes, and
                    // against 104.99 it fails.
                    var ifQueryTotal = !(item1.OtherFee + (item1.Total??decimal.Zero) != item1.TotalFee);
                    if (!ifQueryTotal)
                    {
                        return ManufactureValidationResultExtesions.AddGridProductError(dbErrors, error + "加工金额与其他费用的合计不等于费用合计，请确认后重试！", item1.__RowIndex + 1, "ntotal");
                    }

                    #endregion 基础币别以及本位币相关数据验证
                }
            }

            // Null means every product row passed.
            return null;
        }
        #endregion 验证产成品


        #region  验证明细
        /// <summary>
        /// 验证明细
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> DetailsValidate(SubcontractBackBillIndex_SaveDto target)
        {
            var dbErrors = new List<ValidationResult>();
            var details = target.Details;

            #region 相关的开发建议

            // An empty material grid reports against row 1 on usercode.
            if (details == null || details.Count == 0)
            {
                return ManufactureValidationResultExtesions.AddGridMaterialError(new List<ValidationResult>(), "请选择物料相关明细数据", 1, "usercode");
            }

            //判断物料明细的关联序号在产成品列表里是否存在
            List<int> relativeProductRowIds = (from data in target.Products
                                               select data.RelativeProductRowID).Distinct().ToList();

            #endregion 相关的开发建议

            #region 合法性检验
            // Validate calls this method only after ProductsValidate has passed, so Products is
            // non-empty here. Each material row's RelativeProductRowID must appear among the
            // product rows.
            foreach (var item in details)
                {
                    var num = item.__RowIndex + 1;

                    if (!relativeProductRowIds.Contains(item.RelativeProductRowID))
                    {
                        return ManufactureValidationResultExtesions.AddGridMaterialError(dbErrors, $"单据第{num}行物料 [{item.FullName}] 没有关联的产成品，请确认！", num, "usercode");
                    }
            }
            #endregion 合法性检验

            // A separate connection serves the receive-bill queries and the serial checks for
            // every material row.
            using (var dbConnection = this.dbConnectionFactory.Create())
            {
                foreach (var item in details)
                {
                    var num = item.__RowIndex + 1;
                    //判断是否关联总表不合法，单据不存在或者不是过账状态
                    if (item.ReceiveBillID <= 0)
                    {
                        // A missing receive bill ID is a bill-level error, with row -1 and no
                        // field key.
                        return ManufactureValidationResultExtesions.AddGridMaterialError(new List<ValidationResult>(), "下表体调入的委外完工验收单不存在，请重新引入单据再保存！", -1, "");
                    }
                    // Material rows are checked against the receive-bill table itself, not its
                    // product table. They use the same Draft 0 and RedWord 0 conditions.
                    if (dbConnection.SelectFirstRow("SELECT * FROM dbo.Bill_SubcontractReceiveBill " +
                                             "WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID AND Draft=0 AND RedWord=0",
                                             new
                                             {
                                                 BillNumberId = item.ReceiveBillNumberID,
                                                 BillType = item.ReceiveBillType,
                                                 ID = item.ReceiveBillID
                                             }) == null)
                    {
                        return ManufactureValidationResultExtesions.AddGridMaterialError(new List<ValidationResult>(), "调入的委外完工验收单【" + item.ReceiveBillCode + "】【" + item.FullName + "】不存在或不是过账单据，请重新引入单据再保存！", -1, "");
                    }

                    string error1 = string.Format("物料表体第{0}行商品没有填写", (item.__RowIndex + 1));

                    // Both MQty and Qty must be strictly positive. MQty is tested first, so a row
                    // with both at zero reports mqty.
                    if (item.MQty <= decimal.Zero)
                    {
                        return ManufactureValidationResultExtesions.AddGridMaterialError(dbErrors, error1 + "本次退货数量或数量小于等于零！", item.__RowIndex + 1, "mqty");
                    }
                    if (item.Qty <= decimal.Zero)
                    {
                        return ManufactureValidationResultExtesions.AddGridMaterialError(dbErrors, error1 + "基本单位数量或数量小于等于零！", item.__RowIndex + 1, "qty");
                    }

                    // This check runs only after both quantities are known to be positive.
                    // CheckQtyEq adds the unit-rate equality rule.
                    var qtyEqErrors = CheckQtyEq(item, num);
                    if (qtyEqErrors != null)
                    {
                        return qtyEqErrors;
                    }

                    // As in the product grid, a non-null result signals failure, and it is rebound
                    // to the material row.
                    var floatQtyErrors = CommonAppValidator.CheckFloatQty(item, num, "物料明细表体");
                    if (floatQtyErrors != null)
                    {
                        return floatQtyErrors.WithGridMaterialBinder(num, "");
                    }

                    var ifQueryR1 = false;

                    // The serial-check flag is set only when the row's MUID equals its UID. The
                    // product grid always sets it.
                    if (item.MUID == item.UID)
                    {
                        ifQueryR1 = true;
                    }

                    // The last flag is false here and true for product rows. Otherwise the call
                    // matches the product-grid serial check.
                    var serialErrors = CommonAppValidator.CheckSeriaDetails(dbConnection, target.Draft, target.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex + 1, ifQueryR1, item.Qty, false, false, false).WithGridMaterialBinder(item.__RowIndex + 1, "");
                    if (serialErrors.HasError())
                    {
                        return serialErrors;
                    }
                }
            }

            // Null means every material row passed.
            return null;
        }


        /// <summary>
        /// 验证数量换算率和数量
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckQtyEq(SubcontractBackBill_Material_SaveDto dto, int rowIndex)
        {
            // The rule applies only when MUnitRate is exactly 1. For example, MQty 3 with Qty 3
            // passes and Qty 2 fails. With a rate of 12, this method does not compare the
            // quantities.
            if (dto.MUnitRate == decimal.One && dto.Qty != dto.MQty)
            {
                return ManufactureValidationResultExtesions.AddGridMaterialError(new List<ValidationResult>(), $"单据第{rowIndex}的物料换算率为1的情况下，数量必须相等！", rowIndex, "mqty");
            }
            return null;
        }
        #endregion 验证明细
    }
}
