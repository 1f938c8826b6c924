/*
 * Checks the line items of a purchase invoice input row by row and returns the first problem it
 * finds as a list of validation results, or null when nothing fails. Each row goes through the
 * injected product, warehouse and cargo-location validators in that order. It then goes through
 * local checks for product code, quantity, unit price and amount. The first failing check on the
 * first failing row ends the whole run, so later rows are not examined. Each private helper opens
 * its own connection from the stored factory and looks up one product rule in the database.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill.Dtos.Validation
{
    /// <summary>
    /// 购货发票验证明细行验证器
    /// </summary>
    public class BuyInvoiceBillDetailValidator: ValidatorBase
    {
        /// <summary>
        ///连接工厂对象
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证器
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 仓库验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 货位验证器
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 经手人验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public BuyInvoiceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            // The factory is kept so that each database check can create and dispose its own
            // connection.
            _dbConnectionFactory = dbConnectionFactory;
        }


        /// <summary>
        /// A null return means no error was found; a target of any other type than
        /// BuyInvoiceBillInput also gets null.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            BuyInvoiceBillInput result = target as BuyInvoiceBillInput;

            //转换判空处理
            if (result == null) return null;

            #region 验证明细行

            // A missing or empty detail list fails at once with a single error tied to no row or
            // field.
            if (result.Details == null || result.Details.Count == 0)
            {
                return new List<ValidationResult>()
                                .AddError("请选择商品", "");
            }

            foreach (var item in result.Details)
            {
                #region 验证商品信息

                // Row numbers in messages are one-based, so a row whose __RowIndex is 0 is
                // reported as row 1. The product check also gets the bill type, draft flag and
                // costing method, and "usercode" as the field to highlight.
                var ptypeValidator = PTypeValidator.Validate((int)item.BillType, item.Draft, item.PID, null, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 0);

                if (ptypeValidator.HasError()) return ptypeValidator;

                #endregion

                #region 验证仓库信息
                // The warehouse check pairs the row's KID with the header's SID, so whether a
                // warehouse passes can depend on the header.
                var stockValidator = StockValidator.Validate(item.KID, result.SID, item.__RowIndex + 1, item.KFullName, "kfullname", "入库仓库");

                if (stockValidator.HasError()) return stockValidator;
                #endregion

                #region 验证货位

                // The cargo location is checked against the row's own KID, after the warehouse
                // itself has passed.
                var cargoValidator = CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, item.KID, item.CargoFullName, "cargofullname", "货位");

                if (cargoValidator.HasError()) return cargoValidator;

                #endregion


                var validator = new List<ValidationResult>();
                #region 验证数量
                // This is the shared prefix for the four missing-value messages below; each one
                // appends what is missing and points at its own field.
                string validatformate = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                // Only the first missing value is reported, in the order code, quantity, unit
                // price, amount. Null and zero both count as not filled in, so a row with MQty 0
                // and NMPrice 0 reports only the quantity.
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return validator.AddError(validatformate + "商品！", item.__RowIndex + 1, "usercode");
                }
                else if (item.MQty == 0 || item.MQty == null)
                {
                    return validator.AddError(validatformate + "数量！", item.__RowIndex + 1, "mqty");
                }
                #endregion

                #region  验证单价

                else if (item.NMPrice == 0 || item.NMPrice == null)
                {
                    return validator.AddError(validatformate + "单价！", item.__RowIndex + 1, "nmprice");
                }
                #endregion

                #region 验证金额

                else if (item.NTotal == 0 || item.NTotal == null)
                {
                    return validator.AddError(validatformate + "金额！", item.__RowIndex + 1, "ntotal");
                }
                #endregion

            }
            #endregion

            // This is reached only when every row passes every check.
            return null;
        }

        #region 私有方法

        /// <summary>
        /// 校验单位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="unitid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckUnit(int pid, int unitid, int rowindex, string name, string field)
        {
            var validatorLst = new List<ValidationResult>();
            using (var conn = _dbConnectionFactory.Create())
            {
                // The lookup is skipped, and the check passes, when either id is zero or negative.
                if (unitid > 0 && pid > 0)
                {
                    // It looks for an in-use price row for this product and unit; if no row is
                    // found, the unit is reported as not existing for the product.
                    var identityUnitId = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_PType_Price WHERE pid = @pid AND UnitId = @unitid AND IsUse =  1", new { pid = pid, unitid = unitid });

                    if (identityUnitId == null)
                    {
                        return validatorLst.AddError(string.Format("单据第{0}商品 [{1}] 的单位不存在，请确认后重试！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 验证商品批次
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="goodsnumber"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckGoodsNumber(int pid, string goodsnumber, int rowindex, string name, string field)
        {
            var validatorLst = new List<ValidationResult>();
            using (var conn = _dbConnectionFactory.Create())
            {
                //如果是启用批号，验证如果没有填写批号，则给出提示！
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
                {
                    // This runs only when batch numbers are enabled in the user settings and pid
                    // is positive; it checks whether the product itself is flagged for batch
                    // numbers.
                    var goodsNumberPType = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid = pid });

                    // An error needs all three conditions: the product is flagged, no batch number
                    // was given, and the costing setting is 0 or 3. Any other costing value lets
                    // an empty batch number through.
                    if (goodsNumberPType != null && string.IsNullOrEmpty(goodsnumber) && (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3))
                    {
                        return validatorLst.AddError(string.Format("单据第{0}商品 [{1}] 采用批号管理，请双击“批号”选择批号信息！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 验证自由项商品
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="itemid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckFreeItem(int pid, int itemid, int rowindex, string name, string field)
        {
            var validatorLst = new List<ValidationResult>();
            using (var conn = _dbConnectionFactory.Create())
            {
                //如果是启用自由项管理，验证如果启用，则检验规格ID！
                if (UserConfigSetting.IsFreeItem && pid > 0)
                {
                    // This runs only when free-item management is enabled and pid is positive; a
                    // product with ItemTypeid above 0 counts as a free-item product.
                    var freeItemPType = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid = pid });

                    // For such a product, an itemid of 0 means no free-item entry was chosen, and
                    // the row fails.
                    if (freeItemPType != null && itemid == 0)
                    {
                        return validatorLst.AddError(string.Format("单据第{0}商品 [{1}] 属于自由项管理，请填写自由项信息！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
