/*
 * Validates the header of a sales delivery bill input in a fixed order: supplier, dealing unit,
 * settlement unit, outbound warehouse, handler and department. It returns the first failing
 * result, or null when all checks pass or the target is not a WtSendBillInput. Each check comes
 * from a settable validator property.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos.Validation
{
    public class WtSendBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 仓库验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 供应商验证器
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 经手人验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 部门验证器类
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 往来单位验证器类
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 自定义属性验证器类
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        public WtSendBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Null signals success, and is also returned for a target of another type.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var model = target as WtSendBillInput;

            if (model == null) return null;


            #region 供应商
            var sidcontrast = StypeValidator.Validate(model.SID, model.SFullName, "sid");
            if (sidcontrast.HasError()) return sidcontrast;
            #endregion

            #region 客户
            // The same BtypeValidator checks both DealBID and BID, told apart only by field name
            // and label. The -1 sits where the detail validator passes a one-based row number.
            var dealbidcontrast = BtypeValidator.Validate(model.DealBID, -1, model.DealBName, "dealbid", "往来单位"); ;
            if (dealbidcontrast.HasError()) return dealbidcontrast;
            #endregion

            #region 结算单位
            var bidcontrast = BtypeValidator.Validate(model.BID, -1, model.BFullName, "bid", "结算单位");
            if (bidcontrast.HasError()) return bidcontrast;
            #endregion

            #region 出库仓库
            // The outbound warehouse is checked against the header SID, in the same way as the
            // detail rows' warehouses.
            var koutidcontrast = StockValidator.Validate(model.KOutID, model.SID, -1, model.KOutFullName, "koutid", "出库仓库");
            if (koutidcontrast.HasError()) return koutidcontrast;
            #endregion

            #region 经手人
            var eidcontrast = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            if (eidcontrast.HasError()) return eidcontrast;
            #endregion

            #region 部门
            // The department check takes no row argument, like the supplier check above.
            var didcontrast = DtypeValidator.Validate(model.DID, model.DFullName, "did");
            if (didcontrast.HasError()) return didcontrast;
            #endregion

            // Reached only when all six checks pass.
            return null;
        }
    }
}
