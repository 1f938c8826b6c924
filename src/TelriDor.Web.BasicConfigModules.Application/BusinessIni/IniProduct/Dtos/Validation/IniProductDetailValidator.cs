/*
 * Checks an opening-stock product entry before it is saved, and picks its rules by the entry's
 * costing method. Global settings and per-product database lookups decide which of batch number,
 * free item, production date, valid-until date and floating quantity are required and compared.
 * For the two average methods the header quantity, price and total are checked first, then each
 * row, then the header quantity against the row total. For the specified method only the rows are
 * checked. Each failed rule returns at once, so one call reports at most one error, and null comes
 * back when nothing fails.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos.Validation
{
    /// <summary>
    /// 期初数据单验证
    /// </summary>
    public class IniProductDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IniProductDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            // -1 marks a blank header price in the empty-entry test below.
            int scale = -1;
            // Anything that is not an IniProductInput yields null, the same result as a passing
            // entry.
            var value = target as IniProductInput;
            if (value == null)
            {
                return null; 
            }
            var results = new List<ValidationResult>();
            // The product lookup runs only when the global batch-number switch is on, and a null
            // PID is looked up as 0. The same pattern sets isFreeItem on the next line.
            bool useGoodsNumber = UserConfigSetting.IifUseGoodsNumber ? GoodsNumProduct(value.PID ?? 0) : false;  //是否使用批号管理
            bool isFreeItem = UserConfigSetting.IsFreeItem ? ItemProduct(value.PID ?? 0) : false; //是否使用自由项
            var costing = value.Costing; //核算方式
            // The date settings come straight from global config with no per-product lookup. They
            // decide whether production and valid-until dates take part in the duplicate-row test.
            bool useProduceDate = UserConfigSetting.IfUseProduceDate;  //是否使用生产日期
            bool IfUseValidDate = UserConfigSetting.IfUseValidDate;  //是否使用效期至
            int numRound = DigitConfigSetting.GetRountDigit(DigitType.Qty);

            // Average costing: the header carries quantity, price and total, and the rows must add
            // up to the header quantity. Costing values other than these and Specified skip every
            // check and return null.
            if (costing == (int)CostType.WeightedAVE || costing == (int)CostType.AVE) //核算方式为总加权或移动平均法确认金额
            {
                #region 固定仓

                bool allowNegativeStock = AllowNegativeStock(value.WID ?? 0) ; //仓库是否允许进行负库存操作
                // This is the same product batch-number query as useGoodsNumber, but it is not
                // gated by the global setting.
                bool isFiexItem = GoodsNumProduct(value.PID ?? 0);
                // An entry with no rows and no header figures passes without further checks. That
                // means quantity null or 0, price null, -1 or total 0, and total null or 0.
                if (value.PublicEntity.Count <= 0 && ((value.Qty == null || value.Qty == 0) && (value.CostPrice == null || value.CostPrice == scale || value.CostTotal == 0) && (value.CostTotal == null || value.CostTotal == 0)))
                {
                    return null;
                }

                // When the rows add up to a nonzero quantity, both branches report the same error.
                // Together they reject a null or zero header quantity.
                if (value.SumQty != 0)
                {
                    if (allowNegativeStock && !isFiexItem&& value.Qty == null) //只有允许负库存时，数量可以为负或零
                    {
                        return results.AddError("请输入期初数量", -1, "qty");
                    }
                    else if (value.Qty == null || value.Qty == 0)
                    {
                        return results.AddError("请输入期初数量", -1, "qty");
                    }
                }

                // Price and total are checked in this order: price not negative, total present,
                // total not negative. A null price passes the < 0 test because a lifted comparison
                // with null is false.
                if (value.CostPrice < 0)
                {
                    return results.AddError("请输入合法平均单价", -1, "costprice");
                }
                if (value.CostTotal== null)
                {
                    return results.AddError("请输入金额", -1, "costtotal");
                }
                if (value.CostTotal < 0)
                {
                    return results.AddError("金额不能为负数", -1, "costtotal");
                }
                // Rejects a zero total beside a nonzero quantity and price. With nullable lifting,
                // a null Qty or CostPrice also counts as != 0. For example, Qty null, price 5 and
                // total 0 is rejected.
                if (value.Qty != 0 && value.CostPrice != 0 && value.CostTotal == 0)
                {
                    return results.AddError("数量或单价或金额无效", -1, "costtotal");
                }
                // Without negative stock the header quantity must be above zero. A null quantity
                // gets past <= 0 because the lifted comparison is false.
                if (allowNegativeStock == false)
                {
                    if (value.Qty <= 0)// 不允许负库存
                    {
                        return results.AddError("车间库存不允许负库存，数量不能为负数或者零", -1, "qty");
                    } 
                }
                // The row loop checks required attributes first, then non-negative quantities,
                // then the serial lookup. Last, it scans every row for a duplicate of this one.
                foreach (var data in value.PublicEntity)
                {
                    //检查批号+自由项+生产日期+效期至
                    var name =string.Format("第【{0}】行",data.__rowIndex +1);
                    if (useGoodsNumber && string.IsNullOrEmpty(data.GoodsNumber))
                    {
                        var msg = name + "没有填写批号！";
                        return results.AddError(msg, data.__rowIndex + 1, "goodsnumber");
                    }
                    if (isFreeItem && (data.ItemID == null || data.ItemID == 0))
                    {
                        var msg = name + "没有填写自由项";
                        return results.AddError(msg, data.__rowIndex + 1, "itemid");
                    }
                    // FloatNum runs a database query on each call, so this costs one query per row
                    // when double units are on.
                    if (FloatNum(value.PID ?? 0) && data.FloatQty == null)
                    {
                        var msg = name + "没有填写浮动数量！";
                        return results.AddError(msg, data.__rowIndex + 1, "floatqty");
                    }
                    if (data.Qty < 0)
                    {
                        var msg = name + "数量不能为负数";
                        return results.AddError(msg, data.__rowIndex + 1, "qty");
                    }
                    if (data.FloatQty < 0)
                    {
                        var msg = name + "浮动数量不能为负数";
                        return results.AddError(msg, data.__rowIndex + 1, "floatqty");
                    }
                    // A non-empty result is a serial already held in opening stock. It stops
                    // validation with a message naming that serial.
                    string hisSerial = CheckSerial(data.Serial, data.ID ?? 0);
                    if (!string.IsNullOrEmpty(hisSerial))
                    {
                        var Msg = string.Format("期初库存中已存在【{0}】同样的序列号", hisSerial);
                        return results.AddError(Msg, "");
                    }
                    // Compares this row with every row in the list, including itself, which the
                    // Equals test skips. Each pair is met twice, so the first row of a duplicate
                    // pair ends the scan.
                    foreach (var item in value.PublicEntity)
                    {
                        string producedate = data.ProduceDate;
                        string validdate = data.ValidDate;
                        string other_producedate = item.ProduceDate; 
                        string other_validdate = item.ValidDate; 

                        if (producedate == null)
                        {
                            producedate = string.Empty;
                        }

                        if (validdate == null)
                        {
                            validdate = string.Empty;
                        }
                        if (other_producedate == null)
                        {
                            other_producedate = string.Empty;
                        }

                        if (other_validdate == null)
                        {
                            other_validdate = string.Empty;
                        }

                        // Values of 8 or more characters are parsed and reformatted to
                        // year-month-day, so the same day written with or without a time part
                        // compares equal. Shorter strings, including the empty string that
                        // replaced null, are compared as they are. A long string that cannot be
                        // parsed makes Convert.ToDateTime throw.
                        producedate = producedate.Length < 8 ? producedate : Convert.ToDateTime(producedate).ToString("yyyy-MM-dd");
                        validdate = validdate.Length < 8 ? validdate : Convert.ToDateTime(validdate).ToString("yyyy-MM-dd");
                        other_producedate = other_producedate.Length < 8 ? other_producedate : Convert.ToDateTime(other_producedate).ToString("yyyy-MM-dd");
                        other_validdate = other_validdate.Length < 8 ? other_validdate : Convert.ToDateTime(other_validdate).ToString("yyyy-MM-dd");

                        // Two rows are duplicates when every enabled attribute matches, and a
                        // disabled attribute counts as matching. With only batch numbers on, rows
                        // with GoodsNumber A and A clash whatever their dates or free items. With
                        // all four off, any two rows clash.
                        if (!data.Equals(item) && ((useGoodsNumber && data.GoodsNumber == item.GoodsNumber) || !useGoodsNumber) && ((isFreeItem && data.ItemID == item.ItemID) || !isFreeItem) && ((useProduceDate && producedate == other_producedate) || !useProduceDate) && ((IfUseValidDate && validdate == other_validdate) || !IfUseValidDate))

                        {
                            // The empty first placeholder adds nothing. Each enabled attribute
                            // appends its name followed by the list separator.
                            var msg = string.Format("第【{0}】行与【{1}】行存在相同的{2}{3}{4}{5}{6}", item.__rowIndex + 1, data.__rowIndex + 1, "", useGoodsNumber ? "批号、" : "", isFreeItem ? "自由项、" : "", useProduceDate ? "生产日期、" : "", IfUseValidDate ? "效期至、" : "");
                            // Drops the trailing separator left by the last attribute name.
                            msg = msg.Substring(0, msg.Length - 1);
                            return results.AddError(msg, item.__rowIndex + 1, "");
                        }
                    }
                }

                #endregion
                #region 固定仓表体验证
                // After the rows pass, the header quantity must equal SumQty, the row total.
                if (value.Qty != value.SumQty)
                {
                    return results.AddError("期初数量与列表中的合计不一致", -1, "qty");
                }
                #endregion

                
            }
            // Specified costing: each row carries its own price, and the header is not checked.
            if (costing == (int)CostType.Specified)
            {
                foreach (var data in value.PublicEntity)
                {
                    var Name = string.Format("第【{0}】行", data.__rowIndex + 1);
                    // Only a null or negative quantity is rejected here. Zero passes.
                    if (data.Qty == null)
                    {
                        var msg = Name + "没有填写数量";
                        return results.AddError(msg, data.__rowIndex + 1, "qty");
                    }
                    if (data.Qty < 0)
                    {
                        var msg = Name + "数量不能为负或零";
                        return results.AddError(msg, data.__rowIndex + 1, "qty");
                    }
                    // This else-if chain reports only the first failure among price, floating
                    // quantity, free item and batch number, in that order.
                    if (data.CostPrice == null || data.CostPrice < 0)
                    {
                        var msg = "列表1" + Name + "没有填写合法的单价";
                        return results.AddError(msg, data.__rowIndex + 1, "costprice");
                    }
                    else if (FloatNum(value.PID ?? 0) && data.FloatQty == null)
                    {
                        var msg = Name + "没有填写浮动数量！";
                        return results.AddError(msg, data.__rowIndex + 1, "floatqty");
                    }
                    else if (FloatNum(value.PID ?? 0) && data.FloatQty < 0)
                    {
                        var msg = Name + "浮动数量不能为负";
                        return results.AddError(msg, data.__rowIndex + 1, "floatqty");
                    }
                    else if (isFreeItem && (data.ItemID == null || data.ItemID == 0))
                    {
                        var msg = Name + "没有填写自由项！";
                        return results.AddError(msg, data.__rowIndex + 1, "itemid");
                    }
                    else if (useGoodsNumber && string.IsNullOrEmpty(data.GoodsNumber))
                    {
                        var msg = Name + "没有填写批号";
                        return results.AddError(msg, data.__rowIndex + 1, "goodsnumber");
                    }
                    //检查是否有重复的序列号，如果有，给出错误提示，并不允许保存此单
                    string hisSerial = CheckSerial(data.Serial,data.ID??0);
                    if (!string.IsNullOrEmpty(hisSerial))
                    {
                        var Msg = string.Format("期初库存中已存在【{0}】同样的序列号",hisSerial);
                        return results.AddError(Msg, "");
                    }
                    // This is the same duplicate scan as in the average branch, but two rows must
                    // also share the same CostPrice to clash. Rows with equal attributes and
                    // different prices are allowed.
                    foreach (var item in value.PublicEntity)
                    {
                        string goodsNumber = data.GoodsNumber;
                        string producedate = data.ProduceDate;
                        string validdate = data.ValidDate;
                        string other_goodsNumber = item.GoodsNumber;
                        string other_producedate = item.ProduceDate;
                        string other_validdate = item.ValidDate;

                        if (producedate == null)
                        {
                            producedate = string.Empty;
                        }

                        if (validdate == null)
                        {
                            validdate = string.Empty;
                        }
                        if (other_producedate == null)
                        {
                            other_producedate = string.Empty;
                        }

                        if (other_validdate == null)
                        {
                            other_validdate = string.Empty;
                        }

                        producedate = producedate.Length < 8 ? producedate : Convert.ToDateTime(producedate).ToString("yyyy-MM-dd");
                        validdate = validdate.Length < 8 ? validdate : Convert.ToDateTime(validdate).ToString("yyyy-MM-dd");
                        other_producedate = other_producedate.Length < 8 ? other_producedate : Convert.ToDateTime(other_producedate).ToString("yyyy-MM-dd");
                        other_validdate = other_validdate.Length < 8 ? other_validdate : Convert.ToDateTime(other_validdate).ToString("yyyy-MM-dd");

                        if (!data.Equals(item) &&  //核算方式为JTI时，如果同一张单据中存在两行完全重复的数据，即批号、自由项、生产日期、效期至
                             data.CostPrice == item.CostPrice && //和下单价均相同，给出错误提示，并不允许保存此单
                             ((useGoodsNumber && goodsNumber == other_goodsNumber) || !useGoodsNumber) &&
                             ((isFreeItem && data.ItemID == item.ItemID) || !isFreeItem) &&
                             ((useProduceDate && producedate == other_producedate) || !useProduceDate) &&
                             ((IfUseValidDate && validdate == other_validdate) || !IfUseValidDate)
                             )
                        {
                            // The message names the price first and then each enabled attribute.
                            // The trailing separator is cut off on the next line.
                            var msg = string.Format("列表1 第【{0}】行与【{1}】行存在相同的单价、{2}{3}{4}{5}{6}", item.__rowIndex + 1, data.__rowIndex + 1,"",isFreeItem? "自由项、":"",useGoodsNumber? "批号、":"", useProduceDate ? "生产日期、" : "", IfUseValidDate ? "效期至、" : "");
                            msg = msg.Substring(0, msg.Length - 1);
                            return results.AddError(msg,item.__rowIndex +1,"");
                        }
                    }
                }
            }
            // Reached when no rule failed or when the costing method matched neither branch.
            return null;
        }
        #region 私有方法
        /// <summary>
        /// 是否启用批号属性
        /// </summary>
        /// <param name="PID">产品ID</param>
        private bool GoodsNumProduct(int PID)
        {
            // The query returns a row only when the product's ifusegoodsnum is set to something
            // other than empty or '0'. Any row found means true.
            string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            
            // Resolves a new context from the container on each call and disposes it when the
            // using block ends.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var db = new SqlDbParameters();
                db.Add("@PID", PID);
                return context.QueryFirstOrDefault(sql, db) != null;
            }
        }
        /// <summary>
        /// 是否启用浮动属性
        /// </summary>
        /// <param name="PID">产品ID</param>
        private bool FloatNum(int PID)
        {
            string sql;
            // Floating quantities exist only when double units are on, and otherwise false is
            // returned without a query. When they are on, a product is floating if it has an
            // assist unit with RateType 1.
            if (UserConfigSetting.DoubleUnit)
            {
                sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM Bas_PType_Unit_Assist WHERE PID=@pid AND RateType=1)";
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var db = new SqlDbParameters();
                    db.Add("@pid", PID);
                    return context.QueryFirstOrDefault(sql, db) != null;
                }
            }
            return false;
        }
        /// <summary>
        /// 是否启用了自由项
        /// </summary>
        /// <param name="PID">产品ID</param>
        private bool ItemProduct(int PID)
        {
            // An ItemTypeid of NULL, empty, '0' or '-1' means the product has no free item. Any
            // other value turns the free-item check on for this product.
            string sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ItemTypeid IS NOT NULL AND ItemTypeid NOT IN('','0','-1'))";

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var db = new SqlDbParameters();
                db.Add("@PID", PID);
                return context.QueryFirstOrDefault(sql, db) != null;
            }
        }
        /// <summary>
        /// 允许负库存
        /// </summary>
        private bool AllowNegativeStock(int WID)
        {
            return false;
        }
        /// <summary>
        /// 检验序列号
        /// </summary>
        private string CheckSerial(string serial, int ID)
        {
            return "";
        }
        #endregion
    }
}
