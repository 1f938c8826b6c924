/*
 * Validates an opening-stock entry (an IniStockInput) before it is saved, picking its checks by
 * the entry's costing style. Styles 0 and 2 check the header quantity and cost and then every
 * detail row; style 1 checks either two lists whose quantity totals must agree or a single list;
 * style 3 checks detail rows, price included. Settings in UserConfigSetting decide which
 * attributes (cargo space, batch number, free item, produce and valid dates) are required and
 * which ones count when looking for duplicate rows. Private helpers answer per-product and
 * per-warehouse questions by querying the database on each call. Validate stops at the first
 * failed check and returns a list holding only that error.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos.Validation
{
    /// <summary>
    /// Runs through the framework's ValidatorBase; the only entry point is Validate, and every
    /// database lookup goes through the private helpers in the second region.
    /// </summary>
    public class IniStockDetailValidator : ValidatorBase
    {

        public IDbContextFactory _dbConnectionFactory;
        public IniStockDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        #region
        /// <summary>
        /// Returns null both for a target that is not an IniStockInput and when no check fails, so
        /// callers must treat null as "no errors". On any failure it returns at once with the list
        /// produced by AddError, so later checks never run and at most one error is reported per
        /// call.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            IniStockInput i = target as IniStockInput;
            if (i == null)
            {
                return null;
            }

            List<ValidationResult> rs = new List<ValidationResult>();

            // Cargo space is required on detail rows only when the global cargo-space setting is
            // on; the same flag also makes the cargo ID part of the duplicate-row key.
            bool cargoFlag = (!UserConfigSetting.mngcargospace) ? false : true;
            bool goodsnumberFlag = false;
            // 判断批号是否有效
            if (UserConfigSetting.IifUseGoodsNumber)
            {
                // The batch number is required only when the global batch setting is on and the
                // product itself is flagged for batch numbers. A null PID is looked up as 0.
                goodsnumberFlag = GoodsNumProduct(i.PID ?? 0);
            }
            bool itemFlag = false;
            // 自由项是否有效
            if (UserConfigSetting.IsFreeItem) itemFlag = ItemProduct(i.PID ?? 0);
            // 成本计算方法(IniCostingStyle)：0. 自动，1. 按批次，2. 按明细
            int costingstyle = i.Costing;
            // The produce and valid date settings are never checked for presence; they only add
            // the dates to the key used to detect duplicate rows.
            bool producedateFlag = UserConfigSetting.IfUseProduceDate;
            bool validdateFlag = UserConfigSetting.IfUseValidDate;
            // Quantity rounding digits, used only by the style 1 split-list check to round both
            // totals before comparing them.
            int digit = DigitConfigSetting.GetRountDigit(DigitType.Qty);

            // Costing style 0 (auto) and style 2 (by detail) share the same checks.
            if (costingstyle == 2 || costingstyle == 0)
            {
                // 负库存判断
                bool ifnegative = AllowNegativeStock(i.KID ?? 0);
                // 是否有批号必填商品
                bool ifgoodsnumberFlag = GoodsNumProduct(i.PID ?? 0);
                // An entry with no detail rows, no or zero quantity and no or zero cost total is
                // treated as untouched and passes without further checks. The price clause only
                // matters when the total is null, where the price must also be null or -1.
                // Example: Qty 0, CostTotal 0 and no rows are skipped whatever the price is.
                if (i.PublicEntity.Count <= 0 && (i.Qty == null || i.Qty == 0) && (i.CostPrice == null || i.CostPrice == -1 || i.CostTotal == 0) && (i.CostTotal == null || i.CostTotal == 0))
                {
                    // 纯粹一条数据，啥也不填写
                }
                else
                {
                    // A header quantity is required only when the detail rows add up to a non-zero
                    // total. Null or zero Qty is rejected here whether or not the warehouse allows
                    // negative stock.
                    if (i.SumQty != decimal.Zero)
                    {
                        if (ifnegative && !ifgoodsnumberFlag)
                        {
                            if (!i.Qty.HasValue) return rs.AddError("请输入期初数量", -1, "qty");
                        }
                        // 校验数量不为空
                        if (i.Qty == null || i.Qty == 0)
                        {
                            return rs.AddError("请输入期初数量", -1, "qty");
                        }
                    }

                    // 校验单价、总金额
                    if (i.CostPrice < 0)
                    {
                        return rs.AddError("请输入合法平均单价", -1, "costprice");
                    }
                    // The cost total, unlike the price, must be present whenever the entry is not
                    // treated as untouched.
                    if (i.CostTotal == null)
                    {
                        return rs.AddError("请输入金额", -1, "costtotal");
                    }

                    #region CostTotal与Qty是一个方向的运算
                    // The warehouse setting comes from AllowNegativeStock. A warehouse with no
                    // matching row counts as not allowing negative stock, so its totals and
                    // quantities must not be negative.
                    if (!ifnegative)
                    {
                        if (i.CostTotal < 0)
                        {
                            return rs.AddError("系统不允许负库存，金额不能为负数", -1, "costtotal");
                        }
                    }

                    // Catches a total of zero next to a non-zero quantity and price. Null quantity
                    // or price also compares as "not 0" here, so Qty null with price 5 and total 0
                    // is rejected.
                    if ((i.Qty != 0) && (i.CostPrice != 0) && (i.CostTotal == 0))
                    {
                        return rs.AddError("数量或单价或金额无效", -1, "costtotal");
                    }
                    #endregion

                    // 负库存检查
                    if (!ifnegative)
                    {
                        if (i.Qty < 0)
                        {
                            return rs.AddError("系统不允许负库存，数量不能为负数", -1, "qty");
                        }
                    }
                    // Each detail row is checked in order. Messages show __rowIndex + 1, so the
                    // index is zero-based and users see row numbers starting at 1.
                    foreach (IniStockDetailInput d in i.PublicEntity)
                    {
                        string _tip = $"第【{d.__rowIndex + 1}】行";
                        if (goodsnumberFlag && String.IsNullOrEmpty(d.GoodsNumber))
                        {
                            return rs.AddError($"{_tip}没有填写批号！", d.__rowIndex + 1, "goodsnumber");
                        }
                        // 货位
                        if (cargoFlag)
                        {
                            if (d.CargoID == null || d.CargoID == 0)
                            {
                                return rs.AddError($"{_tip}没有填写货位！", d.__rowIndex + 1, "cargoid");
                            }
                        }
                        // Any cargo ID above zero must belong to this warehouse even when cargo
                        // space is not required. CheckCargo only queries when at least one of its
                        // three settings is on.
                        if (d.CargoID > 0)
                        {
                            if (!CheckCargo(i.KID ?? 0, d.CargoID ?? 0))
                            {
                                return rs.AddError($"{_tip}货位不属于该仓库或已删除或已停用", d.__rowIndex + 1, "cargoid");
                            }
                        }
                        // 自由项
                        if (itemFlag)
                        {
                            if (d.ItemID == null || d.ItemID == 0)
                            {
                                return rs.AddError($"{_tip}没有填写自由项", d.__rowIndex + 1, "itemid");
                            }
                        }
                        // The floating-quantity requirement depends on the product, not the row.
                        // FloatNum queries again for every row while double units are enabled.
                        if (FloatNum(i.PID ?? 0))
                        {
                            // 浮动数量
                            if (d.FloatQty == null)
                            {
                                return rs.AddError($"{_tip}没有填写浮动数量！", d.__rowIndex + 1, "floatqty");
                            }
                        }

                        // 负库存检查
                        if (!ifnegative)
                        {
                            if (d.Qty < 0)
                            {
                                return rs.AddError($"该仓库不允许负库存，{_tip}数量不能为负数", d.__rowIndex + 1, "qty");
                            }
                        }
                        // 负库存检查
                        if (!ifnegative)
                        {
                            if (d.FloatQty < 0)
                            {
                                return rs.AddError($"该仓库不允许负库存，{_tip}浮动数量不能为负数", d.__rowIndex + 1, "floatqty");
                            }
                        }
                        // 判断数据在列表2的合法性
                        if (d.CargoID > 0)
                        {
                            if (!CheckCargo(i.KID ?? 0, d.CargoID ?? 0))
                            {
                                return rs.AddError($"列表2第【{d.__rowIndex + 1}】行货位不属于该仓库或已删除或已停用", d.__rowIndex + 1, "cargoid");
                            }
                        }
                        string ser = CheckSerial(d.Serial, d.ID ?? 0);
                        if (!string.IsNullOrEmpty(ser))
                        {
                            return rs.AddError($"期初库存中已存在【{ser}】同样的序列号", "");
                        }
                        // Compares the row with every other row in the list. The pair counts as a
                        // duplicate when every attribute enabled by the settings matches; an
                        // attribute whose setting is off never separates two rows.
                        foreach (IniStockDetailInput n in i.PublicEntity)
                        {
                            string pdate = d.ProduceDate;
                            string vdate = d.ValidDate;
                            string _pdate = n.ProduceDate;
                            string _vdate = n.ValidDate;
                            if (pdate == null) { pdate = string.Empty; }
                            if (vdate == null) { vdate = string.Empty; }
                            if (_pdate == null) { _pdate = string.Empty; }
                            if (_vdate == null) { _vdate = string.Empty; }
                            // Strings of 8 or more characters are parsed with Convert.ToDateTime
                            // and reduced to yyyy-MM-dd, so a value carrying a time part and one
                            // without compare equal when the day is the same. Shorter strings,
                            // including empty ones, are compared as they are. A long string that
                            // cannot be parsed throws FormatException instead of producing a
                            // validation error.
                            pdate = (pdate.Length < 8) ? pdate : Convert.ToDateTime(pdate).ToString("yyyy-MM-dd");
                            vdate = (vdate.Length < 8) ? vdate : Convert.ToDateTime(vdate).ToString("yyyy-MM-dd");
                            _pdate = (_pdate.Length < 8) ? _pdate : Convert.ToDateTime(_pdate).ToString("yyyy-MM-dd");
                            _vdate = (_vdate.Length < 8) ? _vdate : Convert.ToDateTime(_vdate).ToString("yyyy-MM-dd");
                            // Equals keeps a row from being matched against itself.
                            if (!d.Equals(n))
                            {
                                if (goodsnumberFlag && d.GoodsNumber == n.GoodsNumber || !goodsnumberFlag)
                                {
                                    if (cargoFlag && d.CargoID == n.CargoID || !cargoFlag)
                                    {
                                        if (itemFlag && d.ItemID == n.ItemID || !itemFlag)
                                        {
                                            #region 判断
                                            if (producedateFlag && pdate == _pdate || !producedateFlag)
                                            {
                                                if (validdateFlag && vdate == _vdate || !validdateFlag)
                                                {
                                                    // Builds the list of matched attributes, each
                                                    // followed by the separator "、". The Substring on
                                                    // the next line drops the last character, which
                                                    // removes that trailing separator.
                                                    string msg = $"第【{n.__rowIndex + 1}】行与【{d.__rowIndex + 1}】行存在相同的{(cargoFlag ? "货位、" : "")}{(goodsnumberFlag ? "批号、" : "")}{(itemFlag ? "自由项、" : "")}{(producedateFlag ? "生产日期、" : "")}{(validdateFlag ? "效期至、" : "")}";
                                                    msg = msg.Substring(0, msg.Length - 1);
                                                    return rs.AddError(msg, n.__rowIndex + 1);
                                                }
                                            }
                                            #endregion
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Compared exactly, with no rounding, unlike the style 1 split-list totals. A
                    // null Qty never equals SumQty, so it fails here too.
                    if (i.Qty != i.SumQty)
                    {
                        return rs.AddError("期初数量与列表中的合计不一致", -1, "qty");
                    }
                }
            }
            // Costing style 1 (by batch). FIFOStyle 2 means two lists, the upper FIFO_Up_Detail
            // and the lower PublicEntity; any other value means the single FIFO_1_Detail list.
            if (costingstyle == 1)
            {
                if (i.FIFOStyle == 2)
                {
                    // 上下分列
                    if (i.FIFO_Up_Detail.Count > 0 || i.PublicEntity.Count > 0)
                    {
                        // Running quantity totals for the two lists. A null quantity adds 0 before
                        // the row's own checks reject it.
                        decimal _upQty = decimal.Zero;
                        decimal _downQty = decimal.Zero;
                        foreach (IniStockFIFO_Up_DetailInput n in i.FIFO_Up_Detail)
                        {
                            _upQty += n.Qty ?? decimal.Zero;
                            if (n.CostPrice < 0)
                            { return rs.AddError($"第【{n.__rowIndex + 1}】行，没有填写合法的单价", n.__rowIndex + 1, "costprice").WithGridClassify(0); }
                            if (n.Qty == null)
                            { return rs.AddError($"列表1第【{n.__rowIndex + 1}】行，没有填写数量", n.__rowIndex + 1, "qty").WithGridClassify(0); }
                            if (n.Qty < 0)
                            {
                                return rs.AddError($"列表1第【{n.__rowIndex + 1}】行，数量不能为负", n.__rowIndex + 1, "qty").WithGridClassify(0);
                            }
                        }
                        foreach (IniStockDetailInput n in i.PublicEntity)
                        {
                            _downQty += n.Qty ?? decimal.Zero;
                            if (cargoFlag)
                            {
                                if (n.CargoID == null || n.CargoID == 0)
                                { return rs.AddError($"列表2第【{n.__rowIndex + 1}】行，没有填写货位", n.__rowIndex + 1, "cargoid").WithGridClassify(1); }
                            }
                            if (n.CargoID > 0)
                            {
                                if (!CheckCargo(i.KID ?? 0, n.CargoID ?? 0))
                                {
                                    return rs.AddError($"列表2第【{n.__rowIndex + 1}】行货位不属于该仓库或已删除或已停用", n.__rowIndex + 1, "cargoid").WithGridClassify(1);
                                }
                            }
                            // 自由项
                            if (itemFlag)
                            {
                                if (n.ItemID == null || n.ItemID == 0)
                                { return rs.AddError($"列表2第【{n.__rowIndex + 1}】行，没有填写自由项", n.__rowIndex + 1, "itemid").WithGridClassify(1); }
                            }
                            if (n.Qty == null)
                            { return rs.AddError($"列表2第【{n.__rowIndex + 1}】行，没有填写数量", n.__rowIndex + 1, "qty").WithGridClassify(1); }
                            if (FloatNum(i.PID ?? 0))
                            {
                                // 浮动数量
                                if (n.FloatQty == null)
                                {
                                    return rs.AddError($"列表2第【{n.__rowIndex + 1}】行，没有填写浮动数量", n.__rowIndex + 1, "floatqty").WithGridClassify(1);
                                }
                            }
                            if (n.Qty < 0)
                            {
                                return rs.AddError($"列表2第【{n.__rowIndex + 1}】行，数量不能为负", n.__rowIndex + 1, "qty").WithGridClassify(1);
                            }
                            if (FloatNum(i.PID ?? 0))
                            {
                                if (n.FloatQty < 0)
                                {
                                    return rs.AddError($"列表2第【{n.__rowIndex + 1}】行，浮动数量不能为负", n.__rowIndex + 1, "floatqty").WithGridClassify(1);
                                }
                            }
                            string ser = CheckSerial(n.Serial, n.ID ?? 0);
                            if (!string.IsNullOrEmpty(ser))
                            {
                                return rs.AddError($"期初库存中已存在【{ser}】同样的序列号", "");
                            }
                            // The duplicate key in the lower list is only cargo and free item. The
                            // error points at the cargoid field when cargo is managed and at
                            // itemid otherwise.
                            foreach (IniStockDetailInput _n in i.PublicEntity)
                            {
                                if (!n.Equals(_n))
                                {
                                    if (cargoFlag && n.CargoID == _n.CargoID || !cargoFlag)
                                    {
                                        if (itemFlag && n.ItemID == _n.ItemID || !itemFlag)
                                        {
                                            string msg = $"列表2第【{_n.__rowIndex + 1}】行与【{n.__rowIndex + 1}】行存在相同的{(cargoFlag ? "货位、" : "")}{(itemFlag ? "自由项、" : "")}数据";
                                            return rs.AddError(msg, _n.__rowIndex + 1, cargoFlag ? "cargoid" : "itemid").WithGridClassify(1);
                                        }
                                    }
                                }
                            }
                        }
                        // Both totals are rounded to the quantity digits before comparing. Example
                        // with digit 2: 10.004 and 10.001 both become 10.00 and pass. Math.Round
                        // on decimal uses round-half-to-even by default.
                        _upQty = Math.Round(_upQty, digit);
                        _downQty = Math.Round(_downQty, digit);
                        if (_upQty != _downQty)
                        {
                            return rs.AddError("两列表统计合计数量不一致，请检查数量");
                        }
                    }
                }
                else
                {
                    // 单列
                    if (i.FIFO_1_Detail.Count > 0)
                    {
                        // In the single-list layout the floating quantity lives on the header, not
                        // on each row.
                        if (FloatNum(i.PID ?? 0))
                        {
                            if (i.FloatQty == null)
                            {
                                return rs.AddError("没有填写浮动数量", -1, "floatqty");
                            }
                        }
                        if (FloatNum(i.PID ?? 0))
                        {
                            if (i.FloatQty < 0)
                            {
                                return rs.AddError("浮动数量不能为负", -1, "floatqty");
                            }
                        }
                        foreach (IniStockFIFO_1DetailInput n in i.FIFO_1_Detail)
                        {
                            string _tip = $"第【{n.__rowIndex + 1}】行";
                            // Unlike style 2, a zero row quantity is rejected here, not only a
                            // missing one.
                            if (n.Qty == null || n.Qty == 0)
                            {
                                return rs.AddError($"{_tip}没有填写数量", n.__rowIndex + 1, "qty");
                            }
                            if (n.Qty < 0)
                            {
                                return rs.AddError($"{_tip}数量不能为负", n.__rowIndex + 1, "qty");
                            }
                            if (n.CostPrice == null || n.CostPrice < 0)
                            {
                                return rs.AddError($"{_tip}没有填写合法的单价", n.__rowIndex + 1, "costprice");
                            }
                            string ser = CheckSerial(n.Serial, n.ID ?? 0);
                            if (!string.IsNullOrEmpty(ser))
                            {
                                return rs.AddError($"期初库存中已存在【{ser}】同样的序列号", "");
                            }
                        }
                    }
                }

            }
            // Style 3 checks every row for quantity, price, floating quantity, cargo, free item
            // and batch number. Rows that share all enabled attributes are still allowed as long
            // as their prices differ.
            if (costingstyle == 3)
            {
                foreach (IniStockDetailInput n in i.PublicEntity)
                {
                    string _tip = $"第【{n.__rowIndex + 1}】行";
                    if (n.Qty == null)
                    {
                        return rs.AddError($"{_tip}没有填写数量", n.__rowIndex + 1, "qty");
                    }
                    if (n.Qty < 0)
                    {
                        return rs.AddError($"{_tip}数量不能为负", n.__rowIndex + 1, "qty");
                    }
                    if (n.CostPrice == null || n.CostPrice < 0)
                    {
                        return rs.AddError($"列表1" + _tip + $"没有填写合法的单价", n.__rowIndex + 1, "costprice");
                    }
                    if (FloatNum(i.PID ?? 0))
                    {
                        // 浮动数量
                        if (n.FloatQty == null)
                        {
                            return rs.AddError($"{_tip}没有填写浮动数量！", n.__rowIndex + 1, "floatqty");
                        }
                    }
                    if (FloatNum(i.PID ?? 0))
                    {
                        if (n.FloatQty < 0)
                        {
                            return rs.AddError($"{_tip}浮动数量不能为负", n.__rowIndex + 1, "floatqty");
                        }
                    }
                    if (cargoFlag)
                    {
                        if (n.CargoID == null || n.CargoID == 0)
                        {
                            return rs.AddError($"{_tip}没有填写货位！", n.__rowIndex + 1, "cargoid");
                        }
                    }
                    if (n.CargoID > 0)
                    {
                        if (!CheckCargo(i.KID ?? 0, n.CargoID ?? 0))
                        {
                            return rs.AddError($"{_tip}货位不属于该仓库或已删除或已停用", n.__rowIndex + 1, "cargoid");
                        }
                    }
                    if (itemFlag)
                    {
                        if (n.ItemID == null || n.ItemID == 0)
                        {
                            return rs.AddError($"{_tip}没有填写自由项！", n.__rowIndex + 1, "itemid");
                        }
                    }
                    if (goodsnumberFlag && String.IsNullOrEmpty(n.GoodsNumber))
                    {
                        return rs.AddError($"{_tip}没有填写批号", n.__rowIndex + 1, "goodsnumber");
                    }
                    string ser = CheckSerial(n.Serial, n.ID ?? 0);
                    if (!string.IsNullOrEmpty(ser))
                    {
                        return rs.AddError($"期初库存中已存在【{ser}】同样的序列号", "");
                    }
                    foreach (IniStockDetailInput _n in i.PublicEntity)
                    {
                        // The batch numbers are compared as given, without trimming; two null
                        // batch numbers count as equal.
                        string gd = n.GoodsNumber;
                        string pdate = n.ProduceDate;
                        string vdate = n.ValidDate;
                        string _gd = _n.GoodsNumber;
                        string _pdate = _n.ProduceDate;
                        string _vdate = _n.ValidDate;
                        if (pdate == null) { pdate = string.Empty; }
                        if (vdate == null) { vdate = string.Empty; }
                        if (_pdate == null) { _pdate = string.Empty; }
                        if (_vdate == null) { _vdate = string.Empty; }
                        pdate = (pdate.Length < 8) ? pdate : Convert.ToDateTime(pdate).ToString("yyyy-MM-dd");
                        vdate = (vdate.Length < 8) ? vdate : Convert.ToDateTime(vdate).ToString("yyyy-MM-dd");
                        _pdate = (_pdate.Length < 8) ? _pdate : Convert.ToDateTime(_pdate).ToString("yyyy-MM-dd");
                        _vdate = (_vdate.Length < 8) ? _vdate : Convert.ToDateTime(_vdate).ToString("yyyy-MM-dd");
                        if (!n.Equals(_n))
                        {
                            if (cargoFlag && n.CargoID == _n.CargoID || !cargoFlag)
                            {
                                if (itemFlag && n.ItemID == _n.ItemID || !itemFlag)
                                {
                                    if (goodsnumberFlag && gd == _gd || !goodsnumberFlag)
                                    {
                                        if (producedateFlag && pdate == _pdate || !producedateFlag)
                                        {
                                            if (validdateFlag && vdate == _vdate || !validdateFlag)
                                            {
                                                // 上述都存在情况下的价格判断，价格不同可以兼容，价格相同视为一条
                                                if (n.CostPrice == _n.CostPrice)
                                                {
                                                    string msg = $"列表1 第【{_n.__rowIndex + 1}】行与【{n.__rowIndex + 1}】行存在相同的单价、{(cargoFlag ? "货位、" : "")}{(itemFlag ? "自由项、" : "")}{(goodsnumberFlag ? "批号、" : "")}{(producedateFlag ? "生产日期、" : "")}{(validdateFlag ? "效期至、" : "")}";
                                                    msg = msg.Substring(0, msg.Length - 1);
                                                    return rs.AddError(msg, _n.__rowIndex + 1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // No check failed, so null is returned, meaning success.
            return null;
        }
        #endregion

        #region 判断是否有效的方法
        /// <summary>
        /// True when the product row has a batch-number flag that is neither null, '' nor '0'. A
        /// product that does not exist returns false.
        /// </summary>
        private bool GoodsNumProduct(int PID)
        {
            // 判断批号是否有效
            string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", PID);
                return db.QueryFirstOrDefault(sql, param) != null;
            }
        }

        /// <summary>
        /// Returns true without querying when cargo space, batch numbers and free items are all
        /// disabled. Otherwise the cargo must exist under the given warehouse with deleted = 0.
        /// </summary>
        private bool CheckCargo(int kid, int cargoid)
        {
            if (UserConfigSetting.mngcargospace || UserConfigSetting.IifUseGoodsNumber || UserConfigSetting.IsFreeItem)
            {
                string sql = " SELECT CargoID FROM dbo.bas_CargoType WHERE KID = @KID AND CargoID=@cargoid AND deleted = 0 ";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@KID", kid);
                    param.Add("@cargoid", cargoid);
                    if (db.QueryFirstOrDefault(sql, param) == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True only when double units are enabled and the product has an assist unit with RateType
        /// 1. Callers treat that as "this product needs a floating quantity".
        /// </summary>
        private bool FloatNum(int PID)
        {
            if (UserConfigSetting.DoubleUnit)
            {
                string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM Bas_PType_Unit_Assist WHERE PID=@pid AND RateType=1)";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@pid", PID);
                    return db.QueryFirstOrDefault(sql, param) != null;
                }
            }
            else
            {
                return false;
            }
        }
        // 自由项检查
        private bool ItemProduct(int PID)
        {
            string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ItemTypeid IS NOT NULL AND ItemTypeid NOT IN('','0','-1'))";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", PID);
                return db.QueryFirstOrDefault(sql, param) != null;
            }
        }

        // 判断仓库是否允许负库存
        private bool AllowNegativeStock(int KID)
        {
            string sql = @"SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@kid", KID);
                DataTable dt = db.QueryDataTable(sql, param);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return false;
                }
                if (!Convert.ToBoolean(dt.Rows[0]["AllowNegativeStock"]))
                {
                    return false;
                }
            }
            return true;
        }

        // 序列号检查
        private string CheckSerial(string serial, int ID)
        {
            return "";
        }
        #endregion
    }
}
