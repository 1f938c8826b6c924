/*
 * Validates the header of a transfer bill. Injected validators check the store, the outbound and
 * inbound warehouses, the handler and the counterparty, in that order. The first check that
 * reports an error ends validation and returns its results. If all pass and IfCargo is false, the
 * two warehouses must also differ. A null return means either a header with no errors or a target
 * that is not an AllotBillInput.
 */
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Models;
using JalviTec.Standard;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos.Validation
{
    /// <summary>
    /// 调拨单主表验证类
    /// </summary>
    public class AllotBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// These four validators are set from outside rather than by the constructor. All four must
        /// be assigned before Validate runs, because it calls each one directly.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AllotBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 验证调拨单头表
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // A target of any other type yields null, the same result as a header with no errors.
            AllotBillInput input = target as AllotBillInput;

            if (input == null)
            {
                return null;
            }
            //验证门店
            var errors = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (errors.HasError()) return errors;

            //验证出货仓库
            errors = StockValidator.Validate(input.KOutID, input.SID, -1, input.KOutFullName, "koutid", "出库仓库", input.BillType);
            if (errors.HasError()) return errors;

            //验证入货仓库
            errors = StockValidator.Validate(input.KInID, input.SID, -1, input.KInFullName, "kinid", "入库仓库", input.BillType);
            if (errors.HasError()) return errors;

            //验证经手人
            errors = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (errors.HasError()) return errors;

            //验证往来单位
            errors = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (errors.HasError()) return errors;


            //只有当非进销存账套指时验证
            if (!input.IfCargo && input.KInID == input.KOutID)
            {
                var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                return results.AddError("出货仓库和入货仓库不能相同", "koutid");
            }

            return null;
        }


    }
}
