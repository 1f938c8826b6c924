/*
 * Validates a subcontract receive save request in stages and returns the first failing result
 * list. Validate casts the target, then checks the header fields through the injected validators
 * and CommonAppValidator. It then checks header amounts, payment accounts and AlertDay, and calls
 * ProductsValidate for finished-product rows and DetailsValidate for material rows. The base
 * validation runs last. The constructor reads the user configuration once into userconfig, while
 * other switches come from the static UserConfigSetting. The row checks open connections from
 * dbConnectionFactory, query the task tables directly, and tag each error with a field key and a
 * one-based row number through the grid binder helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// Each check returns as soon as its result list has an error, so a caller sees one problem at
    /// a time, in the order the checks appear below.
    /// </summary>
    public class SubcontractReceiveDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Every database access in the row checks goes through this factory: one connection per
        /// row stage, plus short-lived ones for the service-product test.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;
        /// <summary>
        /// This is kept from construction, but only the constructor reads it in the code shown.
        /// </summary>
        private readonly ITelriDorSession session;
        /// <summary>
        /// This is a per-instance snapshot taken in the constructor. Only its Isfreeitem flag is
        /// read here, and it decides whether free items are validated on product and material rows.
        /// </summary>
        private UserconfigNameEntity userconfig;
        /// <summary>
        /// These validators are assigned through properties rather than the constructor. Validate
        /// dereferences them without checks, so each must be set before the first call.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        /// <summary>
        /// User configuration is read once, when the validator is constructed.
        /// </summary>
        public SubcontractReceiveDtoValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            // A change to the cached user config after construction is not seen by this instance.
            // UserConfigSetting switches, by contrast, are read at each use.
            this.userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// The stages are header references, then header amounts and accounts, then product rows,
        /// then material rows, then base. A later stage runs only when every earlier one passed.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // target must be a SubcontractReceiveBillIndex_SaveDto. Any other type gives null
            // here, and the first member access below then throws.
            var data = target as SubcontractReceiveBillIndex_SaveDto;
            //供应商
            var results = stypeValidator.Validate(data.SID, data.SFullName, "sid");
            // Each validator returns a fresh list that replaces results. A header-level error is
            // returned as is, without a grid row binder.
            if (results.HasError()) return results;
            //验证仓库
            results = StockValidator.Validate(data.KInId, data.SID, -1, data.KInFullName, "kinid", "入库仓库");
            if (results.HasError()) return results;

            //验证经手人
            results = EtypeValidator.Validate(data.EID, -1, data.EFullName, "eid", "经手人");
            if (results.HasError()) return results;

            //验证部门
            results = DtypeValidator.Validate(data.DID, data.DFullName, "did");
            if (results.HasError()) return results;

            //验证委外加工单位
            results = this.BtypeValidator.Validate(data.DealBID, -1, data.DealBName, "dealbid", "委外加工单位", data.BillType);
            if (results.HasError()) return results;
            //验证委外结算单位
            results = this.BtypeValidator.Validate(data.BID, -1, data.BFullName, "bid", "委外结算单位", data.BillType);
            if (results.HasError()) return results;

            //验证币别
            results = CommonAppValidator.CheckCurrencyalidate(this.dbConnectionFactory, data.CID, data.CFullName, -1, "cid");
            if (results.HasError()) return results;

            //验证业务类型
            results = CommonAppValidator.CheckBusinessType(this.dbConnectionFactory, data.BillType, data.OtherInOutType, "otherinouttype");
            if (results.HasError()) return results;

            //如果配置自动生成出库单，并且进项含出的情况下， 需要验证出库仓库是否正确
            if (data.IsAutoGenerateMaterBill)
            {
                // The out-warehouse is checked against the same supplier SID as the in-warehouse.
                // The row argument is -1, which marks a header field, whereas grid rows pass their
                // one-based index.
                results = StockValidator.Validate(data.KOutID, data.SID, -1, data.KOutFullName, "koutid", "出库仓库");
                if (results.HasError()) return results;

                //如果启用货位
                if (UserConfigSetting.mngcargospace)
                {
                    // Cargo is validated against KOutID, the outgoing warehouse, and not against
                    // KInId.
                    results = CargoValidator.Validate(data.CargoID, -1, data.KOutID, data.CargoFullName, "cargoid", "货位");
                    if (results.HasError()) return results;
                }
            }

            // Header amount errors go into a fresh list, so a failing amount check returns only
            // that error.
            var mainresults = new List<ValidationResult>();
            //汇率验证
            if (data.Rate <= 0)
                return mainresults.AddError("汇率不能为0或为空，请确认后重试！", "rate");

            //税率验证
            if (data.Tax < 0)
                return mainresults.AddError("税率不能为空，请确认后重试！", "tax");

            // NTotalInMoney is nullable. A null value fails none of the comparisons on this line
            // and the next check, and is caught only by the AID != 0 rule.
            if (data.NTotalInMoney < 0)
                return mainresults.AddError("实付金额不能小于零！", "ntotalinmoney");

            //账户为空，则不支持输入付款金额，所以要验证账户为空的时候也没有输入实付金额
            if (data.AID == 0 && data.NTotalInMoney > 0)
                return mainresults.AddError("付款账户不能为空！", "aid");

            //如果账户不为空，则实付金额必须大于0，如果实付金额小于等于0，账户信息也应该为空，从而也不应该会先前的条件里面
            if (data.AID != 0 && (data.NTotalInMoney == null || data.NTotalInMoney <= 0))
                return mainresults.AddError("实付金额不能为空或者小于等于零！", "ntotalinmoney");

            // Every account in MultAType is validated in list order, and the first failure is
            // returned. A null or empty list skips this block.
            if (data.MultAType != null && data.MultAType.Count > 0)
            {
                foreach (var item in data.MultAType)
                {
                    results = this.AtypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (results.HasError())
                    {
                        return results;
                    }
                }
            }

            // A missing payment term defaults to 9999, so only explicit values above 9999 are
            // rejected.
            data.AlertDay = data.AlertDay == null ? 9999 : data.AlertDay;
            if (data.AlertDay > 9999)
                return mainresults.AddError("付款期限不能大于9999！", "alertday");

            // Products are validated before materials. ProductsValidate reads target.Details to
            // confirm that each product has linked material rows.
            results = ProductsValidate(data);
            if (results.HasError())
            {
                return results;
            }

            // DetailsValidate returns null on success, as ProductsValidate does. A null result
            // falls through to the base validation.
            results = DetailsValidate(data);
            if (results.HasError())
            {
                return results;
            }

            // Base validation runs only after every custom check has passed. Each stage stops at
            // its first error.
            return base.Validate(target);
        }

        /// <summary>
        /// This checks finished-product rows, covering links, share rates, the task, product state,
        /// stock, units, batches, serials and amount tolerances. It returns the first error, or
        /// null when all rows pass.
        /// </summary>
        private List<ValidationResult> ProductsValidate(SubcontractReceiveBillIndex_SaveDto target)
        {
            // 100 is used both as the percent divisor and as the exclusive upper bound for the tax
            // rate.
            var submit = 100;
            // one is the 1 in NTotal × (1 + Tax / 100) below.
            var one = 1;

            //产成品
            var materials = target.Products;
            // Having no product rows is reported against grid row 1 and the usercode column.
            if (materials == null || materials.Count == 0)
                return new List<ValidationResult>().AddGridProductError("请调入产成品相关明细数据", 1, "usercode");

            // This list is reused for the link and service errors below, and is replaced per row
            // later in the loop.
            var tempResults = new List<ValidationResult>();

            //校验关联关系
            if (materials.GroupBy(item => new { item.RelativeProductRowID, item.TaskBillID })
                         .GroupBy(item => item.Key.RelativeProductRowID).Where(item => item.Count() > 1).Count() > 0)
            {
                // The inner grouping gives one group per distinct (RelativeProductRowID,
                // TaskBillID) pair, and the outer grouping counts pairs per link id. For example,
                // rows linked to 7 with task ids 10 and 11 give a count of 2 and fail, while two
                // rows with link 7 and task 10 pass.
                return tempResults.AddError("产成品关联关系数据异常，请检查后重试！");
            }
            // The same rule applies to ProductType 1 rows, keyed by PID. Each link id may carry
            // only one distinct product of that type.
            if (materials.Where(a => a.ProductType == 1).GroupBy(item => new { item.RelativeProductRowID, item.PID })
                         .GroupBy(item => item.Key.RelativeProductRowID).Where(item => item.Count() > 1).Count() > 0)
            {
                return tempResults.AddError("产成品关联关系数据异常，请检查后重试！");
            }

            //校验关联的物料是否都有产成品
            var relativeproductrowids = (from data in target.Details select data.RelativeProductRowID).Distinct().ToList();
            // This pass runs before any other row check. It rejects service products and any
            // product whose link id no material row carries, using the distinct list built just
            // above.
            foreach (var material in materials)
            {
                // Each call creates its own connection from the factory. The DetailsValidate
                // equivalent reuses its open connection instead.
                if(new CommonDomainValidator(dbConnectionFactory.Create()).IsServicePType(material.PID))
                {
                    return tempResults.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", material.__RowIndex + 1), material.__RowIndex + 1, "usercode").WithGridProductBinder(material.__RowIndex + 1, "");
                }
                // realindex is the one-based row number that users see. __RowIndex is zero-based
                // throughout.
                var realindex = material.__RowIndex + 1;
                // Every finished product must be referenced by at least one material row through
                // its link id.
                if (!relativeproductrowids.Contains(material.RelativeProductRowID))
                {
                    return tempResults.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", realindex, material.FullName), realindex, "usercode");
                }
            }

            //分摊的费用全部按照总和进行运算（不包含不入库费用）
            var valProducts = target.IfTrashInStock ? materials.Where(a => a.FinishType != 2).GroupBy(a => a.RelativeProductRowID).Select(a => new { key=a.Key ,total = a.Sum(b => b.ShareRate) }) : materials.GroupBy(a => a.RelativeProductRowID).Select(a => new {key=a.Key , total = a.Sum(b => b.ShareRate) });
            // With IfTrashInStock set, rows with FinishType 2 are left out of the sums. For
            // example, shares of 60 and 40 under one link id total 100 and pass, while 60 and 30
            // total 90 and fail. If every row is FinishType 2, no groups remain and the check is
            // skipped. The totals are compared exactly with 100.0M, so 99.99 fails.
            if (valProducts.Any())
            {
                if (valProducts.Any(a => a.total != 100.0M))
                {
                    // The error points at the first product row whose link id has the first
                    // failing total.
                    return new List<ValidationResult>().AddGridProductError("成本分摊比率合计需要为100%", materials.FirstOrDefault(a => a.RelativeProductRowID == valProducts.FirstOrDefault(b => b.total != 100.0M).key).__RowIndex + 1, "usercode");
                }
            }
            // Only positive PIDs are looked up. A row with PID 0 then fails the dictionary check
            // below.
            var productids = materials.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            // One connection serves the product lookups, the task queries and all
            // CommonAppValidator row checks in the loop.
            using (var conn = dbConnectionFactory.Create())
            {
                // If none of the positive PIDs resolves to a product, the whole stage fails at
                // grid row 1 before any row is examined.
                var ptypes = this.ptypeValidator.Validate(conn, productids);
                if (ptypes == null || ptypes.Count <= 0)
                    return new List<ValidationResult>().AddGridProductError("请调入一个有效的产成品明细", 1, "usercode");

                //来自单据
                var ptypesDictionary = ptypes.ToDictionary(key => key.Pid);
                foreach (var data in materials)
                {
                    // This local is the one-based row number. Later checks use it and
                    // data.__RowIndex + 1 interchangeably.
                    var __RowIndex = data.__RowIndex + 1;
                    if (!ptypesDictionary.ContainsKey(data.PID))
                    {
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}请调入产成品！", data.__RowIndex + 1), data.__RowIndex + 1, "usercode");
                    }
                    // Only ProductType 1 rows tied to a task are checked against the database. The
                    // task header must be type 801, audited and not stopped, and the product line
                    // itself must exist and not be stopped.
                    if (data.TaskBillID > 0 && data.ProductType == 1)
                    {
                        // The header is looked up by TaskBillNumberID alone. The product-line
                        // query that follows also uses TaskBillType and TaskBillID.
                        var vsql = $@"SELECT * FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=801 AND IfAudit=1 AND IsStop=0";
                        var vparams = new { BillNumberId = data.TaskBillNumberID };
                        var vrow = conn.SelectFirstRow(vsql, vparams);
                        if (vrow == null)
                        {
                            // Task errors are passed row -1 and an empty field key, so they are
                            // not bound to a grid cell.
                            return new List<ValidationResult>().AddGridProductError($"调入的委外加工任务单【{data.TaskBillCode}】不存在或不是审核状态，请重新引入单据再保存！", -1, "");
                        }
                        vsql = $@"SELECT * FROM dbo.Bill_SubcontractTaskBill_Product WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID AND IsStop=0";
                        var vparams2 = new { BillNumberId = data.TaskBillNumberID, BillType = data.TaskBillType, ID = data.TaskBillID };
                        vrow = conn.SelectFirstRow(vsql, vparams2);
                        if (vrow == null)
                        {
                            return new List<ValidationResult>().AddGridProductError($"调入的委外加工任务单【{data.TaskBillCode}】【{data.FullName}】不存在或已中止，请重新引入单据再保存！", -1, "");
                        }
                        // The row's isstop column is read back from the returned row and compared
                        // as a long.
                        if (Convert.ToInt64(vrow["isstop"]) == (long)1)
                        {
                            return new List<ValidationResult>().AddGridProductError($"调入的委外加工任务单【{data.TaskBillCode}】【{data.FullName}】明细已中止，不能保存！", -1, "");
                        }

                        // When self-made QC is on, a task line whose pqtype is 1 or 2 must go
                        // through inspection first. Such a line is accepted only when the row
                        // comes from a SubcontractReceiveBill.
                        if (UserConfigSetting.AllowSelfMadeQC && data.FromBillType != BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE.ToInt())
                        {
                            if (Convert.ToInt64(vrow["pqtype"]) == 1 || Convert.ToInt64(vrow["pqtype"]) == 2)
                            {
                                return new List<ValidationResult>().AddGridProductError($"调入的委外任务单【{data.TaskBillCode}】【{data.FullName}】对应的委外任务单明细需要送检！请重新调单处理！", -1, "");
                            }
                        }
                    }
                    // This lookup cannot miss, because the ContainsKey check above has already
                    // returned for missing PIDs.
                    var productvalid = ptypesDictionary[data.PID];
                    // A deleted product, or one with Sonnum above zero, cannot be received as a
                    // finished product.
                    if (productvalid.Deleted || productvalid.Sonnum > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}行调入的产成品 [{1}] 不是一个有效的产成品！", data.__RowIndex + 1, data.FullName), data.__RowIndex + 1, "usercode");
                    }
                    // The checker is given the whole ptypes list plus this PID. The first entry it
                    // returns is placed into the message as the product name.
                    var notmatchs = this.ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypes, data.PID);
                    if (notmatchs.Count > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError(@"单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(__RowIndex.ToString(), notmatchs.FirstOrDefault()), __RowIndex, "usercode");
                    }
                    //校验仓库
                    var kresults = StockValidator.Validate(data.KID, target.SID, data.__RowIndex + 1, data.KFullName, "kid", "入库仓库")
                        .WithGridProductBinder(data.__RowIndex + 1);
                    // The row's KID is checked against the header supplier SID. Cargo is then
                    // checked within that row warehouse, not the header's out-warehouse.
                    if (kresults.HasError()) return kresults;

                    //验证货位
                    var cresults = CargoValidator.Validate(data.CargoID, data.__RowIndex + 1, data.KID, data.CargoFullName, "cargoid", "货位")
                        .WithGridProductBinder(data.__RowIndex + 1);
                    if (cresults.HasError()) return cresults;

                    //验证单位
                    var results = CommonAppValidator.CheckUnit(conn, data.PID, data.UID, data.__RowIndex + 1, data.FullName, "usercode", false, true)
                        .WithGridProductBinder(data.__RowIndex + 1);
                    // Product rows pass true as the last CheckUnit flag, while material rows pass
                    // false. That flag is the only difference between the two unit calls.
                    if (results.HasError()) return results;

                    // Free items are checked only when the user configuration read at construction
                    // has Isfreeitem enabled.
                    if (userconfig.Isfreeitem)
                    {
                        results = CommonAppValidator.CheckFreeItem(conn, data.PID, data.ItemID, data.__RowIndex + 1, data.FullName, "itemid")
                            .WithGridProductBinder(data.__RowIndex + 1);
                        if (results.HasError()) return results;
                    }

                    // Batch numbers are checked with target.Draft and the row CostingMethod. The
                    // trailing flag is true here and false for materials.
                    var goodsNumberResults = CommonAppValidator.CheckGoodsNumber(conn, target.Draft, data.PID, data.CostingMethod, data.GoodsNumber, data.__RowIndex + 1, data.FullName, "goodsnumber", true)
                        .WithGridProductBinder(data.__RowIndex + 1);
                    if (goodsNumberResults.HasError()) return goodsNumberResults;

                    var produceDateResults = CommonAppValidator.CheckProducedateValidate(data.CostingMethod, data.ProduceDate, data.__RowIndex + 1, data.FullName, "producedate")
                        .WithGridProductBinder(data.__RowIndex + 1);
                    if (produceDateResults.HasError()) return produceDateResults;

                    var validDateResults = CommonAppValidator.CheckValiddateValidate(data.CostingMethod, data.ValidDate, data.__RowIndex + 1, data.FullName, "validdate")
                        .WithGridProductBinder(data.__RowIndex + 1);
                    if (validDateResults.HasError()) return validDateResults;

                    //验证序列号
                    if (!target.IfTrashInStock || data.FinishType != 2)
                    {
                        // Serials are checked for every row except FinishType 2 rows on a bill
                        // with IfTrashInStock set. The same rows are also left out of the
                        // share-rate totals.
                        var serial = CommonAppValidator.CheckSeriaDetails(conn, target.Draft, target.BillType, data.PID, data.FullName, data.Serial, data.__RowIndex + 1, true, data.Qty, false, false, true)
                            .WithGridProductBinder(data.__RowIndex + 1);
                        if (serial.HasError()) return serial;
                    }

                    //重用列表
                    tempResults = new List<ValidationResult>();
                    // str and strend prefix the messages below with the one-based row. strend adds
                    // the phrase for a field that was not filled in.
                    var str = string.Format("单据表体第{0}行商品", data.__RowIndex + 1);
                    var strend = string.Format("单据表体第{0}行商品没有填写", data.__RowIndex + 1);
                    if (string.IsNullOrEmpty(data.UserCode))
                    {
                        return tempResults.AddError(strend + "商品！", data.__RowIndex + 1, "usercode");
                    }
                    // The dates are compared only when both are present. For example, a produce
                    // date of 2 March with a valid date of 1 March fails. DateTime.Parse throws on
                    // text it cannot read.
                    if (!string.IsNullOrEmpty(data.ProduceDate) && !string.IsNullOrEmpty(data.ValidDate))
                    {
                        if (DateTime.Parse(data.ProduceDate) > DateTime.Parse(data.ValidDate))
                            return tempResults.AddError(string.Format("单据表体第{0}行商品有效期不能小于生产日期", data.__RowIndex + 1), data.__RowIndex + 1, "validdate").WithGridProductBinder(data.__RowIndex + 1);
                    }
                    // A zero quantity and a negative quantity get separate messages, and zero is
                    // checked first.
                    if(data.Qty == (decimal)0)
                    {
                        return tempResults.AddError(strend + "数量！", data.__RowIndex + 1, "qty")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }
                    if (data.Qty < (decimal)0)
                    {
                        return tempResults.AddError(string.Format("产成品表体第{0}行商品数量不能为负数！", data.__RowIndex + 1), data.__RowIndex + 1, "qty")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }
                    // The original-currency money fields are nullable. These null checks allow the
                    // tolerance formulas below to use them, and NTaxMoney is not null-checked
                    // here.
                    if (data.NPrice == null)
                    {
                        return tempResults.AddError(strend + "单价！", data.__RowIndex + 1, "nprice")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }

                    if (data.NTaxPrice == null)
                    {
                        return tempResults.AddError(strend + "税后单价！", data.__RowIndex + 1, "ntaxprice")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }

                    if (data.Tax == null)
                    {
                        return tempResults.AddError(strend + "税率！", data.__RowIndex + 1, "tax")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }

                    // The tax rate must lie in the range from 0 up to, but not including, 100.
                    if (data.Tax < 0 || data.Tax >= submit)
                    {
                        return tempResults.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", data.__RowIndex + 1), data.__RowIndex + 1, "tax")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }

                    if (data.NTotal == null)
                    {
                        return tempResults.AddError(strend + "金额！", data.__RowIndex + 1, "ntotal")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }

                    if (data.NTaxTotal == null)
                    {
                        return tempResults.AddError(strend + "含税金额！", data.__RowIndex + 1, "ntaxtotal")
                               .WithGridProductBinder(data.__RowIndex + 1);
                    }

                    // CheckFloatQty returns null when the row passes. Any list it returns is bound
                    // to this product row before being returned.
                    var retresult1 = CommonAppValidator.CheckFloatQty(data, __RowIndex, "产成品明细表体");
                    if (retresult1 != null)
                    {
                        return retresult1.WithGridProductBinder(__RowIndex);
                    }
                    #region 校验精度
                    str = string.Format("单据表体第{0}行商品", data.__RowIndex + 1);

                    // The allowed gap is BillMoneyBalance percent of Qty × NPrice. For example,
                    // with a balance of 1, Qty 10 and NPrice 5, the limit is 0.5, so an NTotal of
                    // 50.6 fails.
                    if ((UserConfigSetting.BillMoneyBalance * data.Qty * data.NPrice.GetValueOrDefault()) / 100 < Math.Abs(data.Qty * data.NPrice.GetValueOrDefault() - data.NTotal.GetValueOrDefault()))
                    {
                        // This error is keyed to ntotal. The taxed variant below is keyed to
                        // ntaxtotal.
                        return tempResults.
                               AddGridProductError(str + "原币（完工验收数量×加工单价）与加工金额相差大于" + UserConfigSetting.BillMoneyBalance.ToString() + "％，请确认后重试！", data.__RowIndex + 1, "ntotal");
                    }

                    // This is the taxed counterpart of the check above and uses the same
                    // BillMoneyBalance percentage. For example, with a balance of 1, Qty 10 and
                    // NTaxPrice 5.65, the limit is 0.565, so an NTaxTotal of 57.1 fails.
                    if ((UserConfigSetting.BillMoneyBalance * data.Qty * data.NTaxPrice.GetValueOrDefault()) / 100 < Math.Abs(data.Qty * data.NTaxPrice.GetValueOrDefault() - data.NTaxTotal.GetValueOrDefault()))
                    {
                        return tempResults.
                               AddGridProductError(str + "原币（完工验收数量×加工含税单价）与加工价税合计相差大于" + UserConfigSetting.BillMoneyBalance.ToString() + "％，请确认后重试！", data.__RowIndex + 1, "ntaxtotal");
                    }

                    //加工金额×(1+税率)与加工价税合计的差额不能超出允许比例
                    var tempresult = (data.NTotal * (one + (data.Tax / submit))) * UserConfigSetting.BillPriceBalance / submit;
                    // tempresult is the allowed gap of BillPriceBalance percent of NTotal × (1 +
                    // Tax / 100). For example, NTotal 100, Tax 13 and a balance of 1 allow 1.13,
                    // so an NTaxTotal of 114.5, which is 1.5 away, fails.
                    var result = Math.Abs((data.NTotal == null ? 0 : data.NTotal.Value) * (1 + ((data.Tax == null ? 0 : data.Tax.Value) / 100)) - (data.NTaxTotal == null ? 0 : data.NTaxTotal.Value));
                    if (tempresult < result)
                    {
                        // These three checks add to tempResults and then return it. They report
                        // __RowIndex, which is already one-based.
                        tempResults.AddGridProductError(string.Format("产成品明细表体,第{0}行的商品，原币（加工金额×税率）与加工价税合计相差大于{1}％，请确认后重试！", __RowIndex, UserConfigSetting.BillPriceBalance), __RowIndex, "ntotal");
                        return tempResults;
                    }
                    // This limit is an absolute amount, not a percentage. NTaxTotal − NTotal must
                    // match NTaxMoney within BillTaxTotalBalance.
                    if (Math.Abs((data.NTaxTotal == null ? 0 : data.NTaxTotal.Value) - (data.NTotal == null ? 0 : data.NTotal.Value) - (data.NTaxMoney == null ? 0 : data.NTaxMoney.Value)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        tempResults.AddGridProductError(string.Format("产成品明细表体,第{0}行的商品，原币（加工价税合计-加工金额）与税额相差大于{1}，请确认后重试！", __RowIndex, UserConfigSetting.BillTaxTotalBalance), __RowIndex, "ntotal");
                        return tempResults;
                    }

                    // The limit here is a fixed 0.5. For example, NTotal 100 at Tax 13 gives 13,
                    // so an NTaxMoney of 13.6 fails.
                    if (0.5M < Math.Abs((data.NTotal == null ? 0 : data.NTotal.Value) * ((data.Tax == null ? 0 : data.Tax.Value) / 100) - (data.NTaxMoney == null ? 0 : data.NTaxMoney.Value)))
                    {
                        // This error is keyed to the Tax field with a capital T, unlike the
                        // lowercase keys used elsewhere.
                        tempResults.AddGridProductError(string.Format("产成品明细表体,第{0}行的商品，原币更改后的加工税额与加工金额*税率的值相差大于0.5，请确认后重试！", __RowIndex), __RowIndex, "Tax");
                        return tempResults;
                    }

                    // The same four checks are repeated on the local-currency fields Price, Total,
                    // TaxPrice, TaxTotal and TaxMoney. The Tax rate is shared with the
                    // original-currency checks.
                    if ((UserConfigSetting.BillMoneyBalance * data.Qty * data.Price.GetValueOrDefault()) / 100 < Math.Abs(data.Qty * data.Price.GetValueOrDefault() - data.Total.GetValueOrDefault()))
                    {
                        // Local-currency errors use the same ntotal and ntaxtotal field keys as
                        // the original-currency errors, and are told apart only by their message
                        // text.
                        return tempResults.
                               AddGridProductError(str + "本币（完工验收数量×加工单价）与加工金额相差大于" + UserConfigSetting.BillMoneyBalance.ToString() + "％，请确认后重试！", data.__RowIndex + 1, "ntotal");
                    }

                    if ((UserConfigSetting.BillMoneyBalance * data.Qty * data.TaxPrice.GetValueOrDefault()) / 100 < Math.Abs(data.Qty * data.TaxPrice.GetValueOrDefault() - data.TaxTotal.GetValueOrDefault()))
                    {
                        return tempResults.
                               AddGridProductError(str + "本币（完工验收数量×加工含税单价）与加工价税合计相差大于" + UserConfigSetting.BillMoneyBalance.ToString() + "％，请确认后重试！", data.__RowIndex + 1, "ntaxtotal");
                    }

                    //加工金额×(1+税率)与加工价税合计的差额不能超出允许比例
                    tempresult = (data.Total * (one + (data.Tax / submit))) * UserConfigSetting.BillPriceBalance / submit;
                    // Total and TaxTotal are not null-checked above. A null Total makes the lifted
                    // tempresult null, the comparison is then false, and this check passes.
                    result = Math.Abs((data.Total == null ? 0 : data.Total.Value) * (1 + ((data.Tax == null ? 0 : data.Tax.Value) / 100)) - (data.TaxTotal == null ? 0 : data.TaxTotal.Value));
                    if (tempresult < result)
                    {
                        tempResults.AddGridProductError(string.Format("产成品明细表体,第{0}行的商品，本币（加工金额×税率）与加工价税合计相差大于{1}％，请确认后重试！", __RowIndex, UserConfigSetting.BillPriceBalance), __RowIndex, "ntotal");
                        return tempResults;
                    }

                    // A null TaxTotal, Total or TaxMoney counts as 0 here. For example, TaxTotal
                    // 113, Total 100 and TaxMoney 12 differ by 1 and fail when BillTaxTotalBalance
                    // is below 1.
                    if (Math.Abs((data.TaxTotal == null ? 0 : data.TaxTotal.Value) - (data.Total == null ? 0 : data.Total.Value) - (data.TaxMoney == null ? 0 : data.TaxMoney.Value)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        tempResults.AddGridProductError(string.Format("产成品明细表体,第{0}行的商品，本币（加工价税合计-加工金额）与税额相差大于{1}，请确认后重试！", __RowIndex, UserConfigSetting.BillTaxTotalBalance), __RowIndex, "ntotal");
                        return tempResults;
                    }

                    if (0.5M < Math.Abs((data.Total == null ? 0 : data.Total.Value) * ((data.Tax == null ? 0 : data.Tax.Value) / 100) - (data.TaxMoney == null ? 0 : data.TaxMoney.Value)))
                    {
                        tempResults.AddGridProductError(string.Format("产成品明细表体,第{0}行的商品，本币更改后的加工税额与加工金额*税率的值相差大于0.5，请确认后重试！", __RowIndex), __RowIndex, "Tax");
                        return tempResults;
                    }
                    #endregion
                }
            }
            // A null result means every product row passed. Validate then goes on to the material
            // rows.
            return null;
        }

        /// <summary>
        /// This checks material rows for task, units, batches, serials and quantities. It returns
        /// the first error, or null when all rows pass.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SubcontractReceiveBillIndex_SaveDto target)
        {
            // results is replaced by each CommonAppValidator call, and it also collects the direct
            // row errors added below.
            var results = new List<ValidationResult>();

            //物料
            var materials = target.Details;
            // Having no material rows is reported against row 1 and the usercode column.
            if (materials == null || materials.Count == 0)
                return new List<ValidationResult>().AddError("请选择物料相关明细数据", GridIDList.Product, 1, "usercode");

            // One connection serves every material row, including the service-product test.
            using (var conn = dbConnectionFactory.Create())
            {
                foreach (var data in materials)
                {
                    // This local is the one-based row number passed to CheckQtyEq and
                    // CheckFloatQty.
                    var __RowIndex = data.__RowIndex + 1;

                    if (new CommonDomainValidator(conn).IsServicePType(data.PID))
                    {
                        return results.AddError(string.Format("单据第{0}行物料是服务商品，不能保存！", data.__RowIndex + 1), data.__RowIndex + 1, "usercode").WithGridMaterialBinder(data.__RowIndex + 1, "");
                    }

                    // The task header must still be audited and not stopped. Unlike product rows,
                    // the task line here is not filtered on IsStop.
                    if (data.TaskBillID > 0) {
                        // Unlike product rows, material rows are checked whenever TaskBillID is
                        // positive, with no ProductType filter. Errors here are also built with
                        // AddGridProductError and row -1.
                        var vsql = $@"SELECT * FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=801 AND IfAudit=1 AND IsStop=0";
                        var vparams = new { BillNumberId = data.TaskBillNumberID };
                        var vrow = conn.SelectFirstRow(vsql, vparams);
                        if(vrow == null)
                        {
                            return new List<ValidationResult>().AddGridProductError($"调入的委外加工任务单【{data.TaskBillCode}】不存在或不是审核状态，请重新引入单据再保存！", -1, "");
                        }
                        vsql = $@"SELECT * FROM dbo.Bill_SubcontractTaskBill WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var vparams2 = new { BillNumberId = data.TaskBillNumberID, BillType = data.TaskBillType, ID = data.TaskBillID };
                        // The line is looked up in Bill_SubcontractTaskBill, not the _Product
                        // table, by number, bill type and id.
                        vrow = conn.SelectFirstRow(vsql, vparams2);
                        if (vrow == null)
                        {
                            return new List<ValidationResult>().AddGridProductError($"调入的委外加工任务单【{data.TaskBillCode}】【{data.FullName}】不存在，请重新引入单据再保存！", -1, "");
                        }
                    }

                    //验证单位
                    results = CommonAppValidator.CheckUnit(conn, data.PID, data.UID, data.__RowIndex + 1, data.FullName, "usercode", false, false)
                        .WithGridMaterialBinder(data.__RowIndex + 1);
                    // Both the base unit UID and the usage unit MUID must belong to the row PID,
                    // and they are checked one after the other with the same flags.
                    if (results.HasError()) return results;

                    //验证单位
                    results = CommonAppValidator.CheckUnit(conn, data.PID, data.MUID, data.__RowIndex + 1, data.FullName, "usercode", false, false)
                        .WithGridMaterialBinder(data.__RowIndex + 1);
                    if (results.HasError()) return results;

                    // Free items are checked only when the constructor-time user config enables
                    // them, as with product rows.
                    if (userconfig.Isfreeitem)
                    {
                        var presults = CommonAppValidator.CheckFreeItem(conn, data.PID, data.ItemID, data.__RowIndex + 1, data.FullName, "itemid")
                            .WithGridMaterialBinder(data.__RowIndex + 1);
                        if (presults.HasError()) return presults;
                    }

                    // The trailing false separates material batch checks from the product call,
                    // which passes true.
                    var goodsNumberResults = CommonAppValidator.CheckGoodsNumber(conn, target.Draft, data.PID, data.CostingMethod, data.GoodsNumber, data.__RowIndex + 1, data.FullName, "goodsnumber", false)
                        .WithGridMaterialBinder(data.__RowIndex + 1);
                    if (goodsNumberResults.HasError()) return goodsNumberResults;

                    var produceDateResults = CommonAppValidator.CheckProducedateValidate(data.CostingMethod, data.ProduceDate, data.__RowIndex + 1, data.FullName, "producedate")
                        .WithGridMaterialBinder(data.__RowIndex + 1);
                    if (produceDateResults.HasError()) return produceDateResults;

                    var validDateResults = CommonAppValidator.CheckValiddateValidate(data.CostingMethod, data.ValidDate, data.__RowIndex + 1, data.FullName, "validdate")
                        .WithGridMaterialBinder(data.__RowIndex + 1);
                    if (validDateResults.HasError()) return validDateResults;


                    // The serial check treats quantities as matching only when the usage unit
                    // equals the base unit.
                    var serial = CommonAppValidator.CheckSeriaDetails(conn, target.Draft, target.BillType, data.PID, data.FullName, data.Serial, data.__RowIndex + 1, data.MUID == data.UID, data.Qty, false, false, false)
                        .WithGridMaterialBinder(data.__RowIndex + 1);
                    // Unlike product rows, material serials are checked on every row, with no
                    // FinishType exclusion.
                    if (serial.HasError()) return serial;

                    var strend = string.Format("单据表体第{0}行商品没有填写", data.__RowIndex + 1);

                    if (string.IsNullOrEmpty(data.UserCode))
                    {
                        return results.AddError(strend + "商品！", data.__RowIndex + 1, "usercode")
                               .WithGridMaterialBinder(data.__RowIndex + 1);
                    }

                    // Qty is the base-unit quantity and MQty is the usage quantity. Both must be
                    // non-zero, and MQty must also be non-negative.
                    if (data.Qty == 0)
                    {
                        return results.AddError(strend + "基本单位数量！", data.__RowIndex + 1, "qty")
                               .WithGridMaterialBinder(data.__RowIndex + 1);
                    }

                    // A zero usage quantity and a negative usage quantity get separate messages.
                    if (data.MQty == 0)
                    {
                        return results.AddError(strend + "本次使用数量！", data.__RowIndex + 1, "mqty")
                               .WithGridMaterialBinder(data.__RowIndex + 1);
                    }

                    if (data.MQty < (decimal)0)
                    {
                        return results.AddError("本次使用数量不能小于0！", data.__RowIndex + 1, "mqty")
                               .WithGridMaterialBinder(data.__RowIndex + 1);
                    }

                    // The equality check runs after the quantity range checks, so it only ever
                    // sees a non-zero MQty.
                    var eqresults = CheckQtyEq(data, __RowIndex);
                    if (eqresults != null)
                    {
                        return eqresults;
                    }

                    // CheckFloatQty returns null when the row passes, and any error is bound to
                    // this material row.
                    var retresult1 = CommonAppValidator.CheckFloatQty(data, __RowIndex, "物料明细表体");
                    if (retresult1 != null)
                    {
                        return retresult1.WithGridMaterialBinder(__RowIndex);
                    }
                }
            }

            // A null result means every material row passed.
            return null;
        }

        /// <summary>
        /// This returns an error list when the quantities disagree and null otherwise. rowIndex is
        /// expected to be already one-based.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SubcontractReceiveBill_Material_SaveDto dto, int rowIndex)
        {
            // With a conversion rate of 1, the base quantity and the usage quantity must be equal.
            // For example, MQty 5 requires Qty 5.
            if (dto.MUnitRate == 1 && dto.Qty != dto.MQty)
            {
                // The error is keyed to mqty, so the usage quantity cell is flagged even when Qty
                // is the one that differs.
                return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}的物料换算率为1的情况下，数量必须相等！", rowIndex), rowIndex, "mqty");
            }

            return null;
        }
    }
}
