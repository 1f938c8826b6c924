/*
 * Checks the detail rows of an AllotApplyBillInput before it is saved. Rows are checked in list
 * order, and each row goes through a fixed chain: product, units, out and in warehouse, optional
 * cargo space, then field rules. The first failure found is returned at once, so at most one error
 * is ever reported.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos.Validation
{
    /// <summary>
    /// The injected product, stock, cargo and employee validators are properties and are not set by
    /// the constructor. They must be assigned before Validate runs; EtypeValidator is never used
    /// here.
    /// </summary>
    public class AllotApplyBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Keeps the factory so Validate can open database contexts for the domain helper and for
        /// each stock check.
        /// </summary>
        public AllotApplyBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// A null result means either that target is not an AllotApplyBillInput or that every row
        /// passed. Otherwise the list holds a single error.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var domain = new CommonDomainValidator(_dbConnectionFactory.Create());

            var input = target as AllotApplyBillInput;
            if (input == null) return null;

            //检查明细是否为空
            if (input.Details == null || input.Details.Count == 0)
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");

            foreach (var detail in input.Details)
            {
                var results = PTypeValidator.Validate((int)input.BillType, true, detail.PID, null, detail.CostingMethod,
                    detail.__RowIndex + 1, detail.FullName, "usercode");

                // Stops at the first failing row, so later rows are not checked until this one is
                // corrected.
                if (results.HasError()) return results;

                // UID is checked with the final argument true and MUID with false. Both fall back
                // to 0 when null.
                results = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.UID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode", true);
                if (results.HasError()) return results;
                results = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.MUID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode", false);
                if (results.HasError()) return results;

                // Reads input.KOutID.Value here and input.KInID.Value below. Both header ids must
                // be non-null, which the [Required] attributes on AllotApplyBillInput ask for.
                results = StockValidator.ValidateConsistent(_dbConnectionFactory.Create(),
                    detail.KOutID ?? 0, input.SID, detail.__RowIndex + 1, detail.KInFullName,
                    "koutid", "出库仓库", input.BillType, input.KOutID.Value);

                if (results.HasError()) return results;

                results = StockValidator.NewValidate(_dbConnectionFactory.Create(),
                   detail.KInID ?? 0, input.SID, detail.__RowIndex + 1, detail.KInFullName,
                   "kinid", "入库仓库", input.BillType, input.KInID.Value);

                if (results.HasError()) return results;

                // The cargo-space check runs only when the mngcargospace setting is on. It is
                // checked against the row's in warehouse.
                if (UserConfigSetting.mngcargospace)//启用了货位管理?
                {
                    results = CargoValidator.Validate(detail.InCargoID, detail.__RowIndex + 1, detail.KInID ?? 0,
                        detail.InCargoFullName, "incargoid", "货位");

                    if (results.HasError()) return results;
                }

                var errorResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

                //  异地调拨部分
                if (domain.IsServicePType(detail.PID ?? 0))
                {
                    return errorResults.AddError($"单据第{detail.__RowIndex + 1}行商品是服务商品，不能保存！", detail.__RowIndex + 1, "usercode");
                }
                if (UserConfigSetting.mngcargospace && detail.IfCargo && detail.InCargoID == detail.OutCargoID)
                {
                    return errorResults.AddError($"单据第{detail.__RowIndex + 1}行调出货位与调入货位不能相同，不能保存！", detail.__RowIndex + 1, "incargoid");
                }

                // Row numbers shown to the user are one-based: a row with __RowIndex 0 is reported
                // as row 1.
                string n1 = $"单据表体第{detail.__RowIndex + 1}行商品";
                string n2 = $"单据表体第{detail.__RowIndex + 1}行商品没有填写";
                // Rows not marked IfCargo must use the header's out warehouse and must not move
                // stock into the same warehouse. IfCargo rows skip both rules.
                if (!detail.IfCargo && detail.KOutID != input.KOutID)
                {
                    // Unlike the other errors, this one is added without a row number, only the
                    // "koutid" field.
                    return errorResults.AddError($"单据表体第{detail.__RowIndex + 1}行出库仓库和表头出库仓库不一致，请重新选择表头出库仓库", "koutid");
                }
                if (!detail.IfCargo && detail.KOutID == detail.KInID)
                {
                    return errorResults.AddError($"单据表体第{detail.__RowIndex + 1}行出库仓库和入库仓库不能相同", detail.__RowIndex + 1, "kinid");
                }
                if (string.IsNullOrEmpty(detail.UserCode))
                {
                    return errorResults.AddError(n2 + "商品！", detail.__RowIndex + 1, "usercode");
                }
                // A quantity of null or 0 is rejected. A negative MQty passes this check.
                if (detail.MQty == null || detail.MQty == 0)
                {
                    return errorResults.AddError(n2 + "数量！", detail.__RowIndex + 1, "mqty");
                }
                // Floating-unit rate and quantity are required only when double units are on and
                // the row has a FloatUID above 0. For example, FloatUID 0 skips both checks.
                if (UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                {
                    if (detail.FloatUnitRate == null)
                    {
                        return errorResults.AddError(n2 + "浮动换算率！", detail.__RowIndex + 1, "floatunitrate");
                    }
                    if (detail.FloatQty == null)
                    {
                        return errorResults.AddError(n2 + "浮动单位数量！", detail.__RowIndex + 1, "floatqty");
                    }
                }
                // VerifyMQty only has to be present: 0 is accepted.
                if (detail.VerifyMQty == null)
                {
                    return errorResults.AddError(n2 + "出库仓库确认调拨数量！", detail.__RowIndex + 1, "verifymqty");
                }

            }
            // Reached only when every row has passed every check.
            return null;
        }
    }
}
