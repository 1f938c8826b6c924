/*
 * Checks a self-made cost bill save DTO in a fixed order: header references first (branch,
 * handler, department, then the optional units and warehouse), then product and material rows
 * against a product lookup, then procedure rows when the process feature is on. Each step returns
 * the first error set it hits, so one call reports at most one failure. Row checks open one
 * database context per step and report rows by one-based position. Only when every custom check
 * passes does it return the base validator's result.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Procedure;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit
{
    public class SelfMadeProfitDtoValidator : ValidatorBase
    {
        /// <summary>
        /// None of these validators is set by the constructor, yet Validate calls them, so they
        /// must be assigned before Validate runs.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillProcedureValidator procedureValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        /// <summary>
        /// Used to open a short-lived context in DetailsValidate and ProcedureValidate; each
        /// context is disposed before that method returns.
        /// </summary>
        IDbContextFactory dbConnectionFactory;
        public SelfMadeProfitDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Casts the target to the bill save DTO and runs each check in turn, returning on the
        /// first one that reports an error.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as SelfMadeProfitBillIndex_SaveDto;

            var errors = stypeValidator.Validate(dto.SID, dto.SFullName, "sid");
            if (errors.HasError())
            {
                return errors;
            }

            errors = EtypeValidator.Validate(dto.EID, -1, dto.EFullName, "eid", "经手人");
            if (errors.HasError())
            {
                return errors;
            }
            errors = DtypeValidator.Validate(dto.DID, dto.DFullName, "did");
            if (errors.HasError())
            {
                return errors;
            }

            // A value of 0 means the field was left empty, so the unit and warehouse checks run
            // only for non-zero ids.
            if (dto.DealBID != 0)
            {
                errors = BtypeValidator.Validate(dto.DealBID, -1, dto.DealBFullName, "dealbid", "往来单位", BillType.NOT_VCHTYPE);
                if (errors.HasError())
                {
                    return errors;
                }
            }
            if (dto.BID != 0)
            {
                errors = BtypeValidator.Validate(dto.BID, -1, dto.BFullName, "bid", "结算单位", BillType.NOT_VCHTYPE);
                if (errors.HasError())
                {
                    return errors;
                }
            }
            if (dto.KID != 0)
            {
                // The warehouse is checked against the header SID, so a warehouse is judged within
                // the bill's branch.
                errors = StockValidator.Validate(dto.KID, dto.SID, -1, dto.KFullName, "kid", "仓库", BillType.NOT_VCHTYPE);
                if (errors.HasError())
                {
                    return errors;
                }
            }

            //表体（明细）数据验证
            errors = DetailsValidate(dto);
            if (errors.HasError())
            {
                return errors;
            }
            // Procedure rows are checked only when the process feature is enabled in user
            // settings; otherwise any ProcedureFlows sent are not checked here.
            if (UserConfigSetting.allowprocessfunction)
            {
                errors = ProcedureValidate(dto);
                if (errors.HasError())
                {
                    return errors;
                }
            }

            // Reached only when every check above passes.
            return base.Validate(target);
        }


        /// <summary>
        /// 费用明细表体数据验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> FeeValidate(SelfMadeProfitBillIndex_SaveDto target)
        {
            foreach (var row in target.Fees)
            {
                // __RowIndex is zero-based, so the first row is reported as row 1.
                var rowIndex = row.__RowIndex + 1;
                var errors = AtypeValidator.Validate(row.AID, row.FullName, "aid", 1);
                if (errors.HasError())
                {
                    var error = new List<ValidationResult>();
                    return error.AddGridFeeError(errors[0].ErrorMessage, rowIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// 表体（明细）数据验证
        /// </summary>
        /// <param name="target"></param>
        private List<ValidationResult> DetailsValidate(SelfMadeProfitBillIndex_SaveDto target)
        {
            using (var db = this.dbConnectionFactory.Create())
            {
                var errors = new List<ValidationResult>();

                // 产成品
                var productBaseInfos = target.Products;
                var materialBaseInfos = target.Details;

                // A null or empty product list fails at once and points at row 1 of the Product
                // grid.
                if (productBaseInfos == null || productBaseInfos.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择产成品相关明细数据", GridIDList.Product, 1);
                }

                // Non-positive PIDs are left out of the lookup.
                List<int> pids = productBaseInfos.Select(selector => selector.PID).Where(pre => pre > 0).ToList();

                List<PtypeValidationEntity> pValidators = this.ptypeValidator.Validate(db, pids);

                // This rejects when none of the products is valid; each product row is then
                // matched against the lookup below.
                if (pValidators == null || pValidators.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请选择一个有效的产成品", 1);
                }

                // Keys the lookup results by Pid so each row can be matched in constant time.
                var productIds = pValidators.ToDictionary(key => key.Pid);

                foreach (var row in productBaseInfos)
                {
                    int rowIndex = row.__RowIndex + 1;
                    // A row fails if its PID is not in the lookup, is marked Deleted, or has a
                    // positive Sonnum; for example, PID 0 is never looked up, so it is not found.
                    if (!productIds.ContainsKey(row.PID) || productIds[row.PID].Deleted || productIds[row.PID].Sonnum > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}行产成品不是一个有效的产成品！", rowIndex), rowIndex);
                    }
                    // Both MQty and Qty must be positive; the error targets the "mqty" column even
                    // when only Qty is zero.
                    if (row.MQty <= 0m || row.Qty <= 0m)
                    {
                        return new List<ValidationResult>().AddGridProductError(string.Format("产成品表体第{0}行商品没有填写数量！", rowIndex), rowIndex, "mqty");
                    }
                    // At most 600 characters are allowed: 600 passes and 601 fails.
                    if (!string.IsNullOrEmpty(row.Remarks) && row.Remarks.Length > 600)
                    {
                        return new List<ValidationResult>().AddGridProductError("产成品表体备注填写的值长度为【" + row.Remarks.Length.ToString() + "】，大于最大长度【600】，请重新填写!", rowIndex, "remarks");
                    }
                }


                // 验证物料
                List<int> ptypeIds = materialBaseInfos.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
                // Material rows are checked only when this lookup returns at least one entry; if
                // it returns nothing, the loops below are skipped.
                pValidators = this.ptypeValidator.Validate(db, ptypeIds);
                if (pValidators != null && pValidators.Count > 0)
                {
                    var pIds = pValidators.ToDictionary(key => key.Pid);

                    foreach (var row in materialBaseInfos)
                    {
                        int rowIndex = row.__RowIndex + 1;
                        // A PID that is missing from the lookup or not positive is reported as no
                        // material selected.
                        if (!pIds.ContainsKey(row.PID) || row.PID <= 0)
                        {
                            return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}请选择物料！", rowIndex), rowIndex);
                        }

                        var p = pIds[row.PID];

                        // Same validity rule as for products: a Deleted entry or a positive Sonnum
                        // rejects the row.
                        if (p.Deleted || p.Sonnum > 0)
                        {
                            return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}行产成品 [{1}] 不是一个有效的物料！", rowIndex, row.FullName.FormatPFullName()), rowIndex);
                        }

                        if (!string.IsNullOrEmpty(row.Remarks) && row.Remarks.Length > 600)
                        {
                            return errors.AddGridMaterialError("产成品表体备注填写的值长度为【" + row.Remarks.Length.ToString() + "】，大于最大长度【600】，请重新填写!", rowIndex, "remarks");
                        }
                    }

                    // Quantities are checked in a second pass after every row has passed the type
                    // checks, so an invalid material on row 3 is reported before a zero quantity
                    // on row 1.
                    foreach (var row in target.Details)
                    {
                        int rowIndex = row.__RowIndex + 1;
                        if (row.Qty <= 0m)
                        {
                            return new List<ValidationResult>().AddGridMaterialError(string.Format("物料表体第{0}行商品没有填写数量！", rowIndex), rowIndex, "qty");
                        }
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Checks each procedure row in order: it must be linked to a product, name a known
        /// procedure that is not deleted and has no positive Sonnum, and keep Remarks within 600
        /// characters. Returns null when no row fails.
        /// </summary>
        private List<ValidationResult> ProcedureValidate(SelfMadeProfitBillIndex_SaveDto target)
        {
            var errors = new List<ValidationResult>();
            var procedures = target.ProcedureFlows;
            var products = target.Products;
            // 按照关联产成品分组
            var lookupProduct = products.ToLookup(s => s.RelativeProductRowID);
            List<int> ptypeIds = procedures.Select(selector => selector.ProcedureID).Where(pre => pre > 0).ToList();
            using (var db = this.dbConnectionFactory.Create())
            {
                List<ProcedureValidationEntity> pValidators = this.procedureValidator.ValidateDetail(db, ptypeIds);
                // A null result is treated as empty, so every procedure row then fails the
                // "procedure cannot be empty" check.
                if (pValidators == null)
                {
                    pValidators = new List<ProcedureValidationEntity>();
                }
                var pIds = pValidators.ToDictionary(key => key.ProcedureID);

                foreach (var row in procedures)
                {
                    int rowIndex = row.__RowIndex + 1;
                    var livekonps = lookupProduct[row.RelativeProductRowID];
                    if (livekonps == null || livekonps.Count() <= 0)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError(string.Format("工序没有关联产成品，请确认!"), rowIndex, "fullname");
                    }
                    if (!pIds.ContainsKey(row.ProcedureID) || row.ProcedureID <= 0)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError(string.Format("第{0}行加工工序不能为空，请检查!", rowIndex), rowIndex, "fullname");
                    }

                    var p = pIds[row.ProcedureID];
                    if (p.Deleted || p.Sonnum > 0)
                    {
                        return errors.AddGridProcedureFlowError(string.Format("单据第{0}行工序 [{1}] 不是一个有效的工序！", rowIndex, p.ProcedureName.FormatProcedureFullName()), rowIndex);
                    }

                    if (!string.IsNullOrEmpty(row.Remarks) && row.Remarks.Length > 600)
                    {
                        return errors.AddGridProcedureFlowError("单据表体备注填写的值长度为【" + row.Remarks.Length.ToString() + "】，大于最大长度【600】，请重新填写!", rowIndex, "remarks");
                    }
                }
                return null;
            }
        }
    }


}
