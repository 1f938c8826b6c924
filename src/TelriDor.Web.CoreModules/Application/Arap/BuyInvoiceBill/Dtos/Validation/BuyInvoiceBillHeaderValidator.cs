/*
 * Checks the header fields of a purchase invoice input through injected validators for the
 * department, trading unit, settlement unit, handler and shipping company, in that order, and
 * returns the first reported error or null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill.Dtos.Validation
{
    /// <summary>
    /// 购货发票验证单据头验证器
    /// </summary>
    public class BuyInvoiceBillHeaderValidator: ValidatorBase
    {

        /// <summary>
        /// 仓库验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 业务员验证器
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 经手人验证验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 发货公司验证器
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 往来单位验证验证器
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// This stops at the first failing check, so at most one header error reaches the caller. A
        /// target that is not a BuyInvoiceBillInput returns null, just like a header that passes.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {

            BuyInvoiceBillInput result = target as BuyInvoiceBillInput;


            //转换判空处理
            if (result == null) return null;

            var validatorResult = new List<ValidationResult>();

            #region 验证部门

            // The department is checked by SID with "sid" as the field key.
            var stypeValidator = StypeValidator.Validate(result.SID, result.SFullName, "sid");

            if (stypeValidator.HasError()) return stypeValidator;
            #endregion

            #region 验证往来单位
            // DealBID and BID go through the same unit validator and differ only in field key and
            // label, so the message shows which of the two failed. Both pass -1 as the second
            // argument.
            var dtypeValidator = BtypeValidator.Validate(result.DealBID, -1, result.DealBName, "dealbid", "往来单位");

            if (dtypeValidator.HasError()) return dtypeValidator;
            #endregion

            #region 验证结算单位
            var btypeValidator = BtypeValidator.Validate(result.BID, -1, result.BFullName, "bid", "结算单位");

            if (btypeValidator.HasError()) return btypeValidator;
            #endregion

            #region 验证经手人
            // The handler check passes -1 in the same position as the unit checks.
            var etypeValidator = EtypeValidator.Validate(result.EID, -1, result.EFullName, "eid", "经手人");

            if (etypeValidator.HasError()) return etypeValidator;
            #endregion

            #region 验证发货公司
            // The shipping company is checked last, by DID with "did" as the field key.
            var mdtypeValidator = DtypeValidator.Validate(result.DID, result.DFullName, "did");

            if (mdtypeValidator.HasError()) return mdtypeValidator;
            #endregion



            // This is reached only when all five checks pass.
            return null;
        }

    }
}
