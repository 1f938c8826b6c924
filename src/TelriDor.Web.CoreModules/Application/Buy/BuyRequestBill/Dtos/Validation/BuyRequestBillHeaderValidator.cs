/*
 * Validates the header of a BuyRequestBillInput by checking, in order, the store, the handler, the
 * department and, when one is set, the supplier through injected lookup validators. It returns the
 * first failing result and returns null when all checks pass or when the target is not a
 * BuyRequestBillInput.
 */
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos.Validation
{
    /// <summary>
    /// 采购申请单表头验证器
    /// </summary>
    public class BuyRequestBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Stored by the constructor, but Validate below does not use it.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// 验证门店Id
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 验证采购员
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public BuyRequestBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 表单实体验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            var model = target as BuyRequestBillInput;
            if (null == model)
            {
                return null;
            }
            var checkstype = StypeValidator.Validate(model.SID, model.SFullName, "sid");
            if (checkstype.HasError()) return checkstype;

            // EID is checked with -1 passed in the position where the detail validator passes a
            // row number.
            var checkbtype = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            if (checkbtype.HasError()) return checkbtype;

            var checkdtype = DtypeValidator.Validate(model.DID, model.DFullName, "did");
            if (checkdtype.HasError()) return checkdtype;

            // The header supplier is optional; a null, zero or negative DealBID skips the lookup.
            if (model.DealBID != null && model.DealBID > 0)
            {
                var checkbtypedetail = BtypeValidator.Validate(model.DealBID, -1, model.DealBName, "dealbid", "往来单位");
                if (checkbtypedetail.HasError()) return checkbtypedetail;
            }
            // Null signals that the header passed; the detail rows are checked separately by
            // BuyRequestBillDetailValidator.
            return null;
        }
    }
}
