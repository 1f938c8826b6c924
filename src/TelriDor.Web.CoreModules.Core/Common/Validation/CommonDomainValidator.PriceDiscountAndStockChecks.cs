/*
 * Validation helpers for bills: they enforce a price floor against cost, look up product and
 * employee flags, build a minimum-discount result table, collect virtual-stock rows and hand them
 * to the shared validator, and warn about negative stock. Every query runs through DbContext and
 * its current Transaction, so DbContext must be set before any method is called, and reads see
 * uncommitted changes from the same save. Price and discount failures surface through
 * BillHandleResultException. The negative-stock check returns a warning string instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 公共校验领域类
    /// </summary>
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 数据库链接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 公共对象
        /// </summary>
        protected readonly BillPublicService.CommonDomain.CommonDomainValidator Validator = new BillPublicService.CommonDomain.CommonDomainValidator();


        /// <summary>
        /// 检查单据明细是否超出最低限价
        /// </summary>
        /// <param name="isgift">是否赠品</param>
        /// <param name="goodscostprice">成本单价</param>
        /// <param name="discountprice">报价单价</param>
        /// <param name="pid">商品ID</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="fullname">商品名称</param>
        /// <param name="CostingMethod">商品核算方式</param>
        /// <param name="costprice">从列表中获取的商品成本</param>
        /// <param name="operation">操作</param>
        public void ValidLowerCostPrice(bool isgift, decimal goodscostprice, decimal discountprice, int pid, int kid,
            string fullname, int CostingMethod, decimal costprice = -1, string operation = "保存")
        {
            //赠送品不检查
            if (isgift)
            {
                // Gift lines skip the price-floor check entirely.
                return;
            }
            // -1 means the caller supplied no cost, so the cost is worked out here; any other
            // value is used as given.
            if (costprice == -1)
            {
                costprice = goodscostprice;
                //自动 2018-9-24 此处逻辑特别说明
                // 1自动时 如果有库存检查库存成本价否则检查当前成本价
                //2自动时 如果库存成本价<单据成本价 检查库存成本价
                //3从stock
                if (CostingMethod != 3)
                {
                    // The average cost is total cost divided by total quantity, for example 100 /
                    // 4 = 25. A zero quantity sum turns the divisor into NULL, and ISNULL then
                    // gives 0.
                    var sql =
                        @"SELECT TOP 1 CostPrice =
                                                CAST(ISNULL((SUM(CostTotal)/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END),0)
                                                AS NUMERIC(32,10)) FROM main_GoodsStocks WHERE pid=@pid AND kid=@kid";
                    // This runs inside the bill's transaction, so stock rows written earlier in
                    // the same save are counted.
                    var stockcp = DbContext.QueryFirstOrDefault(sql, new { pid, kid }, transaction: DbContext.Transaction);
                    if (stockcp != null)
                    {
                        // The stock average replaces goodscostprice only when a row comes back.
                        costprice = stockcp.CostPrice;
                    }
                }
            }
            //当成本价大于报价，终止保存进销存操作
            if (discountprice < costprice)
            {
                // The cost is shown in the message only when LIMIT_CHECKCOSTPRICE is on; otherwise
                // it is masked as ***. The operation text completes the sentence, for example 保存.
                BillHandleResultException.ThrowError(
                    !LimitSetting.LIMIT_SALE_PRICEBELOWCOST,
                    $"商品:{fullname}，售价{discountprice.ToPriceDisplay()}低于当前成本均价{(LimitSetting.LIMIT_CHECKCOSTPRICE ? costprice.ToPriceDisplay() : "***")},请修改单价后再{operation}！");
            }
        }


        /// <summary>
        /// 判断是否是服务
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public bool IsServicePType(Int64 pid)
        {
            // A row comes back only for a product flagged as a service. A missing product also
            // returns false.
            var val = DbContext.QueryFirstOrDefault("SELECT 1 FROM bas_Ptype WHERE pid=@pid AND IsService=1",
                new { pid = pid },
                DbContext.Transaction);
            if (val != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否是组合 暂时没用 以防以后判断组合
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public bool IsCombinationPType(int pid)
        {
            // This works the same way as IsServicePType, but tests the combination-product flag.
            var val = DbContext.QueryFirstOrDefault("SELECT 1 FROM bas_Ptype WHERE pid=@pid AND Iscombinationproduct=1",
                new { pid },
                DbContext.Transaction);
            if (val != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取单据操作员最大减让百分比
        /// </summary>
        /// <param name="eid">工号ID</param>
        /// <param name="type">类型 2销售 1采购</param>
        /// <returns></returns>
        public decimal GetMinDiscountByEmployee(int eid, int type)
        {
            // Type 2 selects the sale column, and any other type falls back to the purchase
            // column. The column name comes from one of two fixed literals, never from caller
            // text.
            var field = type == 2 ? "SaleMinvalue" : "BuyerMinvalue";
            var val = DbContext.QueryFirstOrDefault(
                $"SELECT {field} AS Minvalue FROM dbo.Bas_Employee_Assist WHERE eid = @eid", new { eid = eid },
                DbContext.Transaction);
            if (val != null)
            {
                // The value is aliased to Minvalue so that both columns are read the same way.
                return (decimal)val.Minvalue;
            }
            // An employee with no Bas_Employee_Assist row gets 0.
            return 0;
        }


        /// <summary>
        /// 创建一个最低减让 以便返回
        /// </summary>
        /// <returns></returns>
        public DataTable CreateMinDiscountTable()
        {
            // The columns are added without a type, so each one holds strings. Callers fill one
            // row per offending detail line.
            var outDatatable = new DataTable("MinDiscountDetail");
            outDatatable.Columns.Add("RowIndex");
            outDatatable.Columns.Add("PtypeCode");
            outDatatable.Columns.Add("PtypeFullName");
            outDatatable.Columns.Add("MinDiscount");
            outDatatable.Columns.Add("Discount");
            return outDatatable;
        }

        /// <summary>
        /// 到编单据基础上追加条码进虚拟库存
        /// </summary>
        /// <param name="virtualDt">虚拟库存DatatTable对象 引用类型</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="pid">款号ID</param>
        /// <param name="producedate">生产日期</param>
        /// <param name="validdate">有效日期</param>
        /// <param name="itemid">规格ID</param>
        /// <param name="goodsnumber">条码</param>
        /// <param name="cargoid">货道ID</param>
        /// <param name="qty">数量</param>
        /// <param name="unit">是否反单位 0否1是</param>
        /// <param name="munit">款号单位 如果与明细单位不相等则系统自动转换 使得数量相等</param>
        /// <param name="costprice">成本价格</param>
        /// <param name="orderid">订单号</param>
        public void AppendVirtualToTable(List<VirtualStockEntity> virtualDt, long kid, long pid, string producedate,
            string validdate, int itemid, string goodsnumber, int cargoid, decimal qty, int unit, int munit,
            decimal costprice, int orderid)
        {
            // The list is mutated in place, so the caller's list collects every appended row.
            virtualDt.Add(
                new VirtualStockEntity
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
        /// 审核校验虚拟库存
        /// </summary>
        /// <param name="billnumberid">注意：是否Convert出生成暑促</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="virtualdetails"></param>
        public void CheckVirtualStock(long billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            // The current session's employee id is passed along with the bill.
            Validator.CheckVirtualStock(SessionManager.EID, billnumberid, billtype, virtualdetails);
        }

        /// <summary>
        /// 保存后校验虚拟库存
        /// </summary>
        /// <param name="billnumberid">注意：是否Convert出生成暑促</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="virtualdetails"></param>
        public void CheckVirtualStockAfterSave(long billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            // An empty list skips the shared call. A null list throws here on Count.
            if (virtualdetails.Count > 0)
            { Validator.CheckVirtualStockAfterSave(billnumberid, billtype, virtualdetails); }
        }

        /// <summary>
        /// 验证是否负库存
        /// </summary>
        /// <param name="ptypecosting"></param>
        /// <param name="isini">是否初始化</param>
        /// <param name="pid">款号</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="qty">数量</param>
        /// <param name="allownegativestock"></param>
        /// <returns></returns>
        public string CheckUnderGoodsStocks(int ptypecosting, bool isini, int pid, int kid, decimal qty,
            ref bool allownegativestock)
        {
            //如果是服务直接不验证

            if (IsServicePType(pid))
            {
                // A service returns before allownegativestock is touched, so the caller's ref
                // value stays unchanged.
                return string.Empty;
            }

            allownegativestock = false;
            // The warehouse's AllowNegativeStock flag is written back through the ref parameter
            // whatever the outcome of the quantity check below.
            var val = DbContext.QueryFirstOrDefault(
                "SELECT AllowNegativeStock FROM dbo.Bas_Stock WHERE KID=@kid",
                new { kid = kid }, DbContext.Transaction);

            if (val == null)
            {
                // A warehouse with no Bas_Stock row is treated as not allowing negative stock.
                allownegativestock = false;
            }
            else
            {
                allownegativestock = (bool)val.AllowNegativeStock;
            }

            // The quantity warning is produced only when the user setting is on.
            if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
            {
                // The check applies when the global costing mode is 0 or 2. It also applies in
                // mode 4 when this product's own costing is 0 or 2.
                if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 ||
                    (UserConfigSetting.Costing == 4 && (ptypecosting == 0 || ptypecosting == 2)))
                {
                    // Initialisation bills are exempt.
                    if (!isini)
                    {
                        decimal stockqty;
                        //获取商品库存数量
                        var sql = "SELECT ISNULL(SUM(Qty),0) AS Qty " +
                                  "FROM Main_GoodsStocks WHERE pid=@pid AND kid=@kid";
                        // SUM with ISNULL returns 0 for a product with no stock rows in this
                        // warehouse.
                        var qtyobj = DbContext.QueryFirstOrDefault(sql, new { pid, kid },
                            DbContext.Transaction);
                        if (qtyobj == null)
                        {
                            stockqty = 0;
                        }
                        else
                        {
                            stockqty = (decimal)qtyobj.Qty;
                        }

                        // With 5 in stock, a qty of 6 warns and a qty of 5 does not. With 0 or
                        // less in stock, any qty warns, including 0.
                        if (stockqty <= 0 || qty > stockqty)
                        {
                            // The text is returned rather than thrown, so the caller decides,
                            // together with allownegativestock, whether to block posting.
                            return "◆ 过账后，会造成库存数量为负！    \n\n";
                        }
                    }
                }
            }
            // An empty string means no warning.
            return string.Empty;
        }
    }
}
