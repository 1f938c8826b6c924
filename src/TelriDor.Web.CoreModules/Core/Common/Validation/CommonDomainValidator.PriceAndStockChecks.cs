/*
 * Runs pricing and stock checks for bills. It checks sale prices against average cost, looks up
 * product flags and employee minimum discounts, and builds a discount table. It also collects
 * stock entries and hands them to the validator, and warns when posting would make stock negative.
 * Every query runs through IDbContext inside its current transaction.
 */
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using TelriDor.Web.Languages;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// Gifts skip the check. A costprice of -1 means no cost was supplied, so one is derived.
        /// Below-cost prices go to BillHandleResultException.ThrowError with the negated
        /// LIMIT_SALE_PRICEBELOWCOST setting. The message shows each price only when its
        /// LIMIT_CHECK setting is on, and shows "***" otherwise.
        /// </summary>
        public void ValidLowerCostPrice(bool isgift, decimal goodscostprice, decimal discountprice, int pid, int kid, string fullname, int CostingMethod, decimal costprice = -1, string operation = "保存")
        {
            if (isgift)
            {
                return;
            }
            if (costprice == -1)
            {
                costprice = goodscostprice;
                // When CostingMethod is 3, goodscostprice is kept. Any other method takes the
                // store's weighted average, for example CostTotal 120 over QTY 10 gives 12.
                if (CostingMethod != 3)
                {
                    // The CASE turns a zero quantity into NULL, so the division yields NULL
                    // instead of failing, and ISNULL then returns 0.
                    var costpriceObj = IDbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice =\r\n                                                CAST(ISNULL((SUM(CostTotal)/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END),0)\r\n                                                AS NUMERIC(32,10)) FROM main_GoodsStocks WHERE pid=@pid AND kid=@kid", new { pid = pid, kid = kid }, IDbContext.Transaction);
                    if (costpriceObj != null)
                    {
                        costprice = costpriceObj.CostPrice;
                    }
                }
            }
            // A price equal to cost passes, so with a cost of 12, a price of 12 returns and 11.99
            // goes on to the limit check.
            if (discountprice >= costprice)
            {
                return;
            }
            BillHandleResultException.ThrowError(!LimitSetting.LIMIT_SALE_PRICEBELOWCOST, string.Format("商品:{0}，售价{1}低于当前成本均价{2},请修改单价后再{3}！", fullname, LimitSetting.LIMIT_CHECKSALEPRICE ? discountprice.ToPriceDisplay() : "***", LimitSetting.LIMIT_CHECKCOSTPRICE ? costprice.ToPriceDisplay() : "***", operation));
        }

        public bool IsServicePType(int pid)
        {
            // Only whether a matching row exists matters; the selected value is ignored.
            var obj = IDbContext.QueryFirstOrDefault("SELECT 1 FROM bas_Ptype WHERE pid=@pid AND IsService=1", new { pid = pid }, IDbContext.Transaction);
            return obj != null;
        }

        public bool IsCombinationPType(int pid)
        {
            var obj = IDbContext.QueryFirstOrDefault("SELECT 1 FROM bas_Ptype WHERE pid=@pid AND Iscombinationproduct=1", new { pid = pid }, IDbContext.Transaction);
            return obj != null;
        }

        public decimal GetMinDiscountByEmployee(int eid, int type)//type sale buyer 
        {
            // A type of 2 reads the sale column and any other value reads the buyer column. Only
            // these two literals are inserted into the SQL.
            var typestr = type == 2 ? "SaleMinvalue" : "BuyerMinvalue";
            var minvalue = IDbContext.QueryFirstOrDefault(string.Format("SELECT {0} AS Minvalue FROM dbo.Bas_Employee_Assist WHERE eid = @eid", typestr), new { eid = eid }, IDbContext.Transaction);
            if (minvalue != null)
            {
                return (decimal)minvalue.Minvalue;
            }
            else
            {
                // An employee without an assist row gets a minimum of 0.
                return 0;
            }
        }

        public DataTable CreateMinDiscountTable()
        {
            // The columns are added by name only, so each one has the default string type.
            var dtDiscount = new DataTable("MinDiscountDetail");
            dtDiscount.Columns.Add("RowIndex");
            dtDiscount.Columns.Add("PtypeCode");
            dtDiscount.Columns.Add("PtypeFullName");
            dtDiscount.Columns.Add("MinDiscount");
            dtDiscount.Columns.Add("Discount");

            return dtDiscount;
        }

        public void AppendVirtualToTable( List<VirtualStockEntity> virtualDt, int kid, int pid, string producedate, string validdate, int itemid, string goodsnumber, int cargoid, decimal qty, int unit, int munit, decimal costprice, int orderid = 0)
        {
            // Null dates and goods numbers are stored as empty strings. Unit is 0 when munit
            // equals unit and 1 otherwise. An orderid of 0 is stored as -1.
            virtualDt.Add(new VirtualStockEntity
            {
                KID = kid,
                PID = pid,
                ProduceDate = string.IsNullOrEmpty(producedate) ? string.Empty : producedate,
                ValidDate = string.IsNullOrEmpty(validdate) ? string.Empty : validdate,
                ItemID = itemid,
                GoodsNumber = string.IsNullOrEmpty(goodsnumber) ? string.Empty : goodsnumber,
                CargoID = cargoid,
                Qty = qty,
                Unit = munit == unit ? 0 : 1,
                CostPrice = costprice,
                OrderId = orderid == 0 ? -1 : orderid
            });
        }

        /// <summary>
        /// 检查单据库存是否足够（保存前）
        /// </summary>
        public void CheckVirtualStock(Int64 billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            // The current session's employee id is passed along with the bill.
            this.Validator.CheckVirtualStock(SessionManager.EID, billnumberid, billtype, virtualdetails);
        }

        /// <summary>
        /// 检查单据库存是否足够（保存后）
        /// </summary>
        public void CheckVirtualStockAfterSave(Int64 billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            // With no entries the post-save check is skipped entirely.
            if (virtualdetails.Count > 0)
            {
                this.Validator.CheckVirtualStockAfterSave(billnumberid, billtype, virtualdetails);
            }
        }

        public string CheckUnderGoodsStocks(int ptypecosting, bool isini, int pid, int kid, decimal qty, ref bool allownegativestock)
        {
            // Service products return here before the ref flag is touched, so the caller's value
            // is kept.
            if (IsServicePType(pid))
            {
                return string.Empty;
            }

            // A store with no Bas_Stock row counts as not allowing negative stock. The flag is
            // only reported back and does not change the warning below.
            allownegativestock = false;
            var negative = IDbContext.QueryFirstOrDefault("SELECT AllowNegativeStock FROM dbo.Bas_Stock WHERE KID=@kid", new { kid = kid }, IDbContext.Transaction);
            if (negative == null)
            {
                allownegativestock = false;
            }
            else
            {
                allownegativestock = (bool)negative.AllowNegativeStock;
            }

            // The warning applies only when the alert setting is on and the bill is not an initial
            // one. The global Costing must be 0 or 2, or 4 when the product's own costing is 0 or
            // 2.
            if (UserConfigSetting.AlertSalePriceUnderGoodsStocks && (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 || (UserConfigSetting.Costing == 4 && (ptypecosting == 0 || ptypecosting == 2))) && !isini)
            {
                var invQtyObject = IDbContext.QueryFirstOrDefault("SELECT ISNULL(SUM(Qty),0) AS Qty FROM Main_GoodsStocks WHERE pid=@pid AND kid=@kid", new { pid = pid, kid = kid }, IDbContext.Transaction);
                decimal invQty;
                if (invQtyObject == null)
                {
                    invQty = 0;
                }
                else
                {
                    invQty = (decimal)invQtyObject.Qty;
                }
                // With 5 in stock, a quantity of 6 warns and 5 does not. Zero or negative stock
                // warns for any quantity. The result is text returned to the caller; nothing is
                // thrown.
                if (invQty <= 0 || qty > invQty)
                {
                    return "◆ 过账后，会造成库存数量为负！    \n\n";
                }
            }
            return string.Empty;
        }
    }
}
