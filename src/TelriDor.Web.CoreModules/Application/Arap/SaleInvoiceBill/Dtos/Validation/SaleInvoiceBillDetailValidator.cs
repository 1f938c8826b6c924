/*
 * Checks the line items of a sale invoice bill before it is saved. Validate casts the target to
 * SaleInvoiceBillInput and rejects an empty item list. It then walks the items in order, running
 * the injected product, stock and cargo validators and then required-field checks, and returns the
 * first failing result. Null means the input passed or was not a SaleInvoiceBillInput. Three
 * private helpers each open a connection from the injected factory and run a single-row lookup to
 * check unit, batch-number and free-item rules for one product.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos.Validation
{
    public class SaleInvoiceBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Source of database connections for the private lookup helpers; each helper creates and
        /// disposes its own connection.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;


        /// <summary>
        /// Validate dereferences the product, stock and cargo validators without a null check, so
        /// these must be assigned before validation runs.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        public SaleInvoiceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // A target of any other type yields null, the same value a passing input returns.
            var input = target as SaleInvoiceBillInput;
            if (input == null)
            {
                return null;
            }
            //商品
            if (input.Details == null || input.Details.Count == 0)
            {
                // A null or empty Details list fails with a single error that carries no row
                // number or field key.
                return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddError("请选择商品");
            }


            // Rows are checked in list order and the method stops at the first failing row and
            // check, so at most one problem is reported per call.
            foreach (var item in input.Details)
            {
                // Row numbers passed on are one-based: an item whose __RowIndex is 0 is reported
                // as row 1.
                var ptypecheck = this.PTypeValidator.Validate((int)item.BillType, item.Draft, item.PID, null, item.CostingMethod, item.__RowIndex + 1, item.FullName);
                if (ptypecheck.HasError()) return ptypecheck;
                var stockcheck = this.StockValidator.Validate(item.KID, input.SID, item.__RowIndex + 1, item.KFullName);
                if (stockcheck.HasError()) return stockcheck;
                var cargocheck = this.CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, item.KID, item.CargoFullName, "cargofullname");
                if (cargocheck.HasError()) return cargocheck;

                var details = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                // The prefix carries the row number; each check below appends the missing field's
                // name and passes the column key so the error can point at that cell.
                var detail_msg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return details.AddError(detail_msg + "商品！", item.__RowIndex + 1, "usercode");
                }
                // Null and zero both fail here and in the price and total checks below, but a
                // negative value passes.
                if (!item.MQty.HasValue || item.MQty == 0)
                {
                    return details.AddError(detail_msg + "数量！", item.__RowIndex + 1, "mqty");
                }
                if (!item.NMPrice.HasValue || item.NMPrice == 0)
                {
                    return details.AddError(detail_msg + "单价！", item.__RowIndex + 1, "nmprice");
                }
                if (!item.NTotal.HasValue || item.NTotal == 0)
                {
                    return details.AddError(detail_msg + "金额！", item.__RowIndex + 1, "ntotal");
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an error only when both ids are positive and no in-use price row exists for that
        /// product and unit. Example: pid 5 and unitid 2 with no matching row where IsUse = 1 gives
        /// the error; a unitid of 0 skips the query and returns null.
        /// </summary>
        List<System.ComponentModel.DataAnnotations.ValidationResult> CheckUnit(int pid, int unitid, int rowindex, string name, string field)
        {
            var result = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // The connection is created before the id test, so it is opened even when no query
            // runs.
            using (var conn = this._dbConnectionFactory.Create())
            {
                if (unitid > 0 && pid > 0)
                {
                    var unitcnt = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_PType_Price WHERE pid = @pid AND UnitId = @unitid AND IsUse =  1", new { pid = pid, unitid = unitid });
                    if (unitcnt == null)
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 的单位不存在，请确认后重试！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Errors only when the goods-number setting is on, pid is positive, the product is flagged
        /// IfUseGoodsNum = 1, goodsnumber is null or empty, and the Costing setting is 0 or 3;
        /// every other case returns null.
        /// </summary>
        List<System.ComponentModel.DataAnnotations.ValidationResult> CheckGoodsNumber(int pid, string goodsnumber, int rowindex, string name, string field)
        {
            var result = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            using (var conn = this._dbConnectionFactory.Create())
            {
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
                {
                    var cnt = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid = pid });

                    if (cnt != null && string.IsNullOrEmpty(goodsnumber) && (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3))
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 采用批号管理，请双击“批号”选择批号信息！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Errors only when the free-item setting is on, pid is positive, the product's ItemTypeid
        /// is above zero and itemid is 0; otherwise returns null.
        /// </summary>
        List<System.ComponentModel.DataAnnotations.ValidationResult> CheckFreeItem(int pid, int itemid, int rowindex, string name, string field)
        {
            var result = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            using (var conn = this._dbConnectionFactory.Create())
            {
                if (UserConfigSetting.IsFreeItem && pid > 0)
                {
                    var cnt = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid = pid });

                    if (cnt != null && itemid == 0)
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 属于自由项管理，请填写自由项信息！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

    }
}
