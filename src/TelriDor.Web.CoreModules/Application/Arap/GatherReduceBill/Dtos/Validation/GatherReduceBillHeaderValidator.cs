/*
 * Checks the header of a GatherReduceBillInput, running four checks in a fixed order: branch,
 * handler, department, then currency. Each check returns a result list, and the method returns the
 * first list that holds an error, so fields after a failing one are not checked. A null result
 * means every check passed.
 */
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks.Runtime.Session;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos.Validation
{
    /// <summary>
    /// 收付款单--表头存储层验证器
    /// </summary>
    public class GatherReduceBillHeaderValidator : ValidatorBase
    {
        #region ==========构造及其依赖属性==========
        public IDbContextFactory _dbConnectionFactory;

        #region ---业务校验器---
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        #endregion
        /// <summary>
        /// The stored factory is used only by the currency check, which takes it as an argument.
        /// </summary>
        public GatherReduceBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        #endregion
        public override List<ValidationResult> Validate(object target)
        {
            var utarget = target as GatherReduceBillInput;
            if (utarget == null)
            {
                // A target of another type produces no errors.
                return null;
            }
            #region ===会计科目设置后的验证===
            #region 收款单单据头业务信息校验
            {
                // The branch check runs first, so an invalid branch is reported even when the
                // handler or department is also wrong.
                var results_s = StypeValidator.Validate(utarget.SID, utarget.SFullName, "sid");
                if (results_s.HasError()) return results_s;
            }
            {
                var results = EtypeValidator.Validate(utarget.EID,-1, utarget.EFullName, "eid", "经手人");
                if (results.HasError()) return results;
            }
            //部门存储层必须校验
            {
                var results = DtypeValidator.Validate(utarget.DID, utarget.DFullName, "did");
                if (results.HasError()) return results;
            }
            {
                // A null currency is passed as 0, so a bill with no currency still goes through
                // the check instead of skipping it.
                var results = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, utarget.CID ?? 0, utarget.CFullName, -1, "cid");
                if (results.HasError()) return results;
            }
            #endregion

            #endregion
            // Reached only when none of the four checks reports an error.
            return null;
        }

    }
}
