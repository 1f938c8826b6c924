/*
 * Checks a self-made plan order before it is saved and stops at the first failure, so at most one
 * error comes back. Validate checks the header branch and workshop, then runs DetailsValidate over
 * the detail rows, and only then falls through to the base validation. DetailsValidate looks up
 * all products and workshops in one batch each. It then walks the rows in order against those
 * lookups, plus per-row domain, unit and quantity checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    public class SelfMadePlanOrderIndexValidator : ValidatorBase
    {
        private readonly IDbContextFactory dbConnectionFactory;
        /// <summary>
        /// This and the other two validator properties are used without null checks, so all three
        /// must be assigned before Validate is called.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillWtypeValidator WtypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }

        private readonly ITelriDorSession session;
        private UserconfigNameEntity userconfig;

        /// <summary>
        /// The user configuration is read from the cache once here, for the session given at
        /// construction.
        /// </summary>
        public SelfMadePlanOrderIndexValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            this.userconfig = cacheManager.UserConfig(session);
        }

        public override List<ValidationResult> Validate(object target)
        {
            // Any target that is not a plan order gives a single error keyed to "billdate".
            var billdto = target as SelfMadePlanOrderIndexDto;
            if (billdto == null)
            {
                return new List<ValidationResult>().AddError("单据数据异常", "billdate");
            }
            var temp = StypeValidator.Validate(billdto.SID, billdto.SFullName, "sid");
            if (temp.HasError())
            {
                return temp;
            }
            // This context is disposed right after the workshop check. DetailsValidate opens its
            // own context for the row checks.
            using (var context = this.dbConnectionFactory.Create())
            {
                temp = this.WtypeValidator.Validate(context, billdto.WID, billdto.WFullName, billdto.SID);
                if (temp.HasError())
                {
                    return temp;
                }
            }
            // DetailsValidate returns null when every row passes, and control then reaches the
            // base validation.
            var dres = DetailsValidate(billdto);
            if (dres.HasError())
            {
                return dres;
            }
           
            return base.Validate(target);
        }

        /// <summary>
        /// Lookups run once per distinct call with all row PIDs and WIDs, and their results are
        /// indexed by Pid and WID. ToDictionary throws ArgumentException if a lookup returns two
        /// entries with the same key. The loop then returns the first failing row's error. Rows
        /// with a missing or foreign product or workshop are caught by the ContainsKey checks, not
        /// by the empty-result checks.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadePlanOrderIndexDto target)
        {
            var result = new List<ValidationResult>();
            List<SelfMadePlanBillDetailDto> billdetails = target.Details;
            if (billdetails == null || billdetails.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            }

            List<int> pids = billdetails.Select(selector => selector.PID).ToList();
            List<int> wids = billdetails.Select(selector => selector.WID).ToList();

            using (var context = this.dbConnectionFactory.Create())
            {
                var pinfos = this.ptypeValidator.Validate(context, pids);
                // An empty lookup fails the whole bill and is reported against row 1, whichever
                // row is actually wrong.
                if (pinfos == null || pinfos.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请选择一个有效的产成品", 1, "usercode");
                }

                var pidCacheEntity = pinfos.ToDictionary(key => key.Pid);

                var windowInfos = this.WtypeValidator.Validate(context, wids);
                if (windowInfos == null || windowInfos.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请选择一个有效的生产车间", 1, "wid");
                }

                var widCacheEntity = windowInfos.ToDictionary(key => key.WID);

                foreach (var item in billdetails)
                {
                    // rindex is one-based: a __RowIndex of 0 gives row 1 in the messages.
                    var rindex = item.__RowIndex + 1;

                    // The row checks share the context opened for the bulk lookups above.
                    var domainValidator = new CommonDomainValidator(context);
                    // The service-product check runs before the PID <= 0 check, so a row with PID
                    // 0 is still passed to IsServicePType first.
                    if (domainValidator.IsServicePType(item.PID))
                    {
                        return result.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    }

                    // The dates are compared only when both are set, and equal start and end dates
                    // pass.
                    if (item.StartDate.HasValue && item.EndDate.HasValue && item.EndDate.Value < item.StartDate.Value)
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{rindex}的计划完工日期必须大于计划开工日期！", rindex, "enddate");
                    }
                    if (item.PID <= 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{rindex}请选择产成品！", rindex, "usercode");
                    }
                    if (!pidCacheEntity.ContainsKey(item.PID))
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{rindex}请选择产成品！", rindex, "usercode");
                    }

                    // The whole lookup list is passed along with this row's PID, and the first
                    // warning text is put into the message.
                    var warning = ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(pinfos, item.PID);
                    if (warning.Count > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError("单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(rindex.ToString(), warning.FirstOrDefault()), rindex, "usercode");
                    }
                    if (item.WID <= 0)
                    {
                        return result.AddGridProductError($"单据第{rindex}行车间不能为空！", rindex, "wid");
                    }
                    var entity = pidCacheEntity[item.PID];
                    // A product entry that is marked deleted or has a nonzero Sonnum is rejected.
                    if (entity.Deleted || entity.Sonnum > 0)
                    {
                        return result.AddGridProductError($"单据第{rindex}行产成品 [{item.FullName}] 不是一个有效的产成品！", rindex, "usercode");
                    }
                    if (!widCacheEntity.ContainsKey(item.WID))
                    {
                        return result.AddGridProductError($"单据第{rindex}行车间 [{item.WFullname}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", rindex, item.WFullname);
                    }
                    // The workshop must belong to the same branch (SID) as the bill header.
                    if (widCacheEntity[item.WID].SID != target.SID)
                    {
                        return result.AddGridProductError($"单据第{rindex}行车间 [{item.WFullname}] 不属于当前分支机构！", rindex, item.WFullname);

                    }
                  
                    // CheckUnit receives rindex + 1, while the binder receives __RowIndex + 1. For
                    // __RowIndex 0 these are 2 and 1. Assigning to result here replaces the list
                    // created at the top of the method.
                    result = CommonAppValidator.CheckUnit(context, item.PID, item.UID, rindex + 1, item.FullName, "usercode", false, true).WithGridProductBinder(item.__RowIndex + 1);
                    if (result.HasError())
                    {
                        return result;
                    }
                    //数量为0的不给过
                    if (item.Qty <= 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{rindex}的产成品数量不能小于等于零！", rindex, "qty");
                    }

                    // CheckFloatQty returns null when the quantity passes, and any other result is
                    // returned with the row binder attached.
                    var floatResult = CommonAppValidator.CheckFloatQty(item, rindex, "产成品明细表体");
                    if (floatResult != null)
                    {
                        return floatResult.WithGridProductBinder(item.__RowIndex + 1);
                    }
                }
            }
            // null means every row passed. Validate reads this as success.
            return null;
        }
    }
}
