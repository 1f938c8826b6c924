/*
 * Checks a subcontract plan DTO before saving and stops at the first check that fails, returning
 * only that check's results. Header checks run in a fixed order: branch, subcontract unit,
 * handler, then department. After these, the detail rows are checked as a batch against product
 * and unit lookups and then row by row. The base class's attribute validation runs only when all
 * of these pass, and each database check opens its own connection from the factory.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Subcontract;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractPlan;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Caches;
using TelriDor;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{
    public class SubcontractPlanOrderIndexValidator : ValidatorBase
    {
        private readonly IDbContextFactory dbConnectionFactory;
        private readonly ITelriDorSession session;
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator etypeValidator { get; set; }
        public IBillDTypeValidator dtypeValidator { get; set; }
        public IBilSubcontractValidator subcontractValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        UserconfigNameEntity userconfig;
        public SubcontractPlanOrderIndexValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            this.userconfig = cacheManager.UserConfig(session);
        }
        public override List<ValidationResult> Validate(object target)
        {
            // target is cast with as; any object that is not this DTO gives null, and the first
            // property access then throws.
            var dto = target as SubcontractPlanOrderIndexDto;
            //验证分支机构
            List<ValidationResult> res = this.StypeValidator.Validate(dto.SID, dto.SFullName, "sid");
            // Each header check returns early, so at most one group of errors comes back per call.
            if (res.HasError())
            {
                return res;
            }
            using (var orm = this.dbConnectionFactory.Create())
            {
                //验证委外单位
                res = subcontractValidator.Validate(orm, dto.DealBID, dto.DealBName);

                if (res.HasError())
                {
                    return res;
                }

            }

            // 验证经手人信息
            res = etypeValidator.Validate(dto.EID, -1, dto.EFullName, "eid", "经手人");
            
            if (res.HasError())
            {
                return res;
            }
            // 验证部门信息
            res = dtypeValidator.Validate(dto.DID, dto.DFullName, "did");
            if (res.HasError())
            {
                return res;
            }

            // 验证明细信息
            var dresult = this.DetailsValidate(dto);
            if (dresult.HasError())
            {
                return dresult;
            }

            // The DTO's attribute rules are evaluated only after every custom check has passed.
            return base.Validate(target);
        }

        /// <summary>
        /// The first failing row ends the loop, and row numbers in messages are __RowIndex + 1, so
        /// index 0 is reported as row 1. Products and subcontract units are fetched once for all
        /// rows and indexed by id, so each row only needs dictionary lookups.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SubcontractPlanOrderIndexDto target)
        {
            var allresults = new List<ValidationResult>();
            var details = target.Details;
            if (details == null || details.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError($"请选择产成品相关明细数据", 1, "usercode");
            }
            var pidArray = details.Select(selector => selector.PID).ToList();
            var dealBIDs = details.Select(selector => selector.DealBID).ToList();
            using (var orm = this.dbConnectionFactory.Create())
            {
                var ptypes = this.ptypeValidator.Validate(orm, pidArray);
                // An empty product lookup rejects the whole grid and points at row 1, since no row
                // can be matched.
                if (ptypes == null || ptypes.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError($"请选择一个有效的产成品", 1, "usercode");
                }
                // ToDictionary throws on a duplicate key, so the lookup must return at most one
                // record per Pid even when several rows use the same product.
                var ptypesDict = ptypes.ToDictionary(key => key.Pid);
                var dealBHash = this.subcontractValidator.Validate(orm, dealBIDs);
                if (dealBHash == null || dealBHash.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError($"请选择一个有效的委外加工单位", 1, "dealbid");
                }
                // Units are keyed by their bid column, which must likewise be unique in the lookup
                // result.
                var dealbHashDict = dealBHash.ToDictionary(key => key.GetValue<int>("bid"));
                foreach (var entity in details)
                {

                    // A new CommonDomainValidator is created for each row to test whether the
                    // row's product is a service item.
                    if (new CommonDomainValidator(orm).IsServicePType(entity.PID))
                    {
                        return allresults.AddError($"单据第{entity.__RowIndex + 1}行产成品是服务商品，不能保存！", entity.__RowIndex + 1, "usercode").WithGridProductBinder(entity.__RowIndex + 1, "");
                    }
                    int currentRowIndex = entity.__RowIndex + 1;
                    // The dates are compared only when both are set, and equal dates pass; a row
                    // that starts and ends on the same day is accepted.
                    if (entity.StartDate != null && entity.EndDate != null && entity.EndDate < entity.StartDate)
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{currentRowIndex}的计划完工日期必须大于计划开工日期！", currentRowIndex, "enddate");
                    }
                    if (!ptypesDict.ContainsKey(entity.PID))
                    {
                        return new List<ValidationResult>().AddError($"单据第{currentRowIndex}请选择产成品！", currentRowIndex, "usercode");
                    }
                    var ptype = ptypesDict[entity.PID];
                    // A product that is deleted, or whose Sonnum is above 0, is rejected.
                    if (ptype.Deleted || ptype.Sonnum > 0)
                    {
                        return allresults.AddGridProductError($"单据第{currentRowIndex}行产成品 [{entity.FullName}] 不是一个有效的产成品！", currentRowIndex, "usercode");
                    }
                    // Receives the whole product list and the row's PID; any name it returns makes
                    // the row fail, and the first such name is shown.
                    var notincomestkids = this.ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypes, entity.PID);
                    if (notincomestkids.Count > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError("单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(currentRowIndex.ToString(), notincomestkids.FirstOrDefault()), currentRowIndex, "usercode");
                    }
                    // Each row carries its own subcontract unit, which must be positive and
                    // present among the units returned by the batch lookup.
                    if (entity.DealBID <= 0)
                    {
                        return allresults.AddGridProductError($"单据第{currentRowIndex}行请选择一个有效的委外加工单位！", currentRowIndex, "dealbid");
                    }
                    if (!dealbHashDict.ContainsKey(entity.DealBID))
                    {
                        return allresults.AddGridProductError($"单据第{currentRowIndex}行委外加工单位 [{entity.DealBName}] 不是一个有效的加工单位,或者该加工单位不在您的管辖范围内！", currentRowIndex, "dealbid");
                    }
                    // Checks the row's UID against its product; its results replace allresults,
                    // and any error stops the loop here.
                    allresults = CommonAppValidator.CheckUnit(orm, entity.PID, entity.UID, currentRowIndex, entity.FullName, "usercode", false, true).WithGridProductBinder(currentRowIndex, "");
                    if (allresults.HasError()) return allresults;
                    // A zero or negative quantity is rejected before the fractional-quantity check
                    // runs.
                    if (entity.Qty <= 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{entity.__RowIndex + 1}的产成品数量不能小于等于零！", entity.__RowIndex + 1, "qty");
                    }

                    // CheckFloatQty returns null when the row's quantity is acceptable, and
                    // anything else is that row's error.
                    var result = CommonAppValidator.CheckFloatQty(entity, currentRowIndex, "产成品明细表体");
                    if (result != null)
                    {
                        return result.WithGridProductBinder(currentRowIndex, "");
                    }
                }
            }
            // Null here means that no row failed.
            return null;
        }
    }
}
