/*
 * Checks the detail part of a workshop opening-balance input (IniWorkShopInput) and stops at the
 * first problem, returning what results.AddError gives back, or null when nothing fails. Which
 * checks run depends on item.Costing: values 0 and 2 first check the header quantity, price and
 * total, then each row of PublicEntity; value 3 checks only the rows, each needing its own
 * quantity and unit price. Row checks depend on global switches in UserConfigSetting and on
 * per-product flags that GoodsNumProduct, ItemProduct and FloatNum read from the database, each
 * call opening its own context. Both paths end by comparing rows pairwise and rejecting two rows
 * that agree on every enabled key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Castle.Core.Internal;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos.Validation
{
    /// <summary>
    /// Validator run on the same IniWorkShopInput object; its only public entry point is Validate.
    /// </summary>
    public class IniWorkShopDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IniWorkShopDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }


        /// <summary>
        /// Returns null both for success and for a target that is not an IniWorkShopInput, so a
        /// caller cannot tell these cases apart from the return value alone.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {

            IniWorkShopInput item = target as IniWorkShopInput;
            List<ValidationResult> results = new List<ValidationResult>();


            // A null target, or a target of another type, is treated as having nothing to
            // validate.
            if (item == null)
            {
                return null;
            }
            #region 校验1 明细是否填写完整
            //1.基本属性校验

            bool useGoodsNumber = false;
            // Both flags stay false when the global switch is off, which skips the per-product
            // query and disables the batch-number or free-item checks and their part in the
            // duplicate comparison; a null PID is looked up as 0.
            bool useItem = false;
            //1.1批号是否启用
            if (UserConfigSetting.IifUseGoodsNumber)
                useGoodsNumber = GoodsNumProduct(item.PID ?? 0);

            //1.2自由项是否启用
            if (UserConfigSetting.IsFreeItem)
                useItem = ItemProduct(item.PID ?? 0);

            // Only 0, 2 and 3 lead into a branch below; any other value, such as 1, skips every
            // detail check and falls through to return null.
            int iCosting = item.Costing;
            //获取费用小数位
            var amountPoints = DigitConfigSetting.GetRountDigit(DigitType.Price);
            // These two switches decide whether production date and valid-until date take part in
            // the duplicate-row comparison; they are not checked for presence on each row.
            var produceDate = UserConfigSetting.IfUseProduceDate;
            var validDate = UserConfigSetting.IfUseValidDate;
            //1.3成本价核算:1先进先出 2全月平均 3标准成本
            if ((iCosting == 2) || (iCosting == 0))
            {
               
                // The branch below is entered when there are rows, or when Qty, CostTotal, or
                // CostPrice with a non-zero CostTotal is non-zero; with no rows, a zero Qty and a
                // null CostTotal, nothing is checked.
                bool allowNegativeStock = AllowNegativeStock(item.WID ?? 0);
                var floatNum = GoodsNumProduct(item.PID ?? 0);
                //1.3.1列表1有明细行，或录入的数量、单价、金额不为0的情况
                if (item.PublicEntity.Count > 0 || (item.Qty != null && item.Qty != 0 || (item.CostPrice != null && item.CostPrice != -1 && item.CostTotal != 0))
                    || (item.CostTotal != null && item.CostTotal != 0))
                {
                    // When the rows add up to a non-zero SumQty, the header Qty must be present
                    // and non-zero; for example, rows totalling 5 with a header Qty of 0 are
                    // rejected on the qty field.
                    if (item.SumQty != decimal.Zero)
                    {
                        //若列表1未填写数量。
                        if (allowNegativeStock && !floatNum)
                        {
                            if (item.Qty == null)
                                return results.AddError("请输入期初数量", -1, "qty");
                        }


                        //数量有误
                        if (item.Qty == null || item.Qty != null && item.Qty == 0)

                            return results.AddError("请输入期初数量", -1, "qty");
                    }



                    //单价有误
                    if (item.CostPrice != null && item.CostPrice < 0)
                        return results.AddError("请输入合法平均单价", -1, "costprice");
                    //金额有误
                    if (item.CostTotal == null)
                        return results.AddError("请输入金额", -1, "costtotal");
                    //金额不能为负
                    if (item.CostTotal < 0)
                        return results.AddError("金额不能为负数", -1, "costtotal");
                    //数量与单价不为零时金额不能为零
                    if (item.Qty != 0 && item.CostPrice != 0 && item.CostTotal == 0)
                        return results.AddError("数量或单价或金额无效", -1, "costtotal");

                    // Comparing a null Qty with 0 is false, so this check lets a missing Qty
                    // through; only a present negative header quantity is rejected.
                    if (!allowNegativeStock)
                    {
                        if (item.Qty < 0)
                            return results.AddError("车间库存不允许负库存，数量不能为负数", -1, "qty");
                    }


                    // Rows are checked in list order and the first failing row ends validation;
                    // row numbers in messages are __rowIndex + 1, so index 0 is shown as row 1.
                    // After all rows pass, the header Qty must equal SumQty.
                    foreach (var subModel in item.PublicEntity)
                    {
                        var sRow = string.Format("第【{0}】行", subModel.__rowIndex + 1);
                        //批号没输入
                        if (useGoodsNumber && string.IsNullOrEmpty(subModel.GoodsNumber))
                            return results.AddError(sRow + "没有填写批号！", subModel.__rowIndex + 1, "goodsnumber");

                        //自由项没输入
                        if (useItem && (subModel.ItemID == null || subModel.ItemID == 0))
                        {

                            return results.AddError(sRow + "没有填写自由项", subModel.__rowIndex + 1, "itemid");
                        }

                        //浮动数量没输入
                        if (FloatNum(item.PID ?? 0) && subModel.FloatQty == null)
                            return results.AddError(sRow + "没有填写浮动数量！", subModel.__rowIndex + 1, "floatqty");

                        //数量不能为负
                        if (subModel.Qty < Decimal.Zero)
                            return results.AddError(sRow + "数量不能为负数", subModel.__rowIndex + 1, "qty");
                        //浮动数量不能为负
                        if (subModel.FloatQty < Decimal.Zero)
                            return results.AddError(sRow + "浮动数量不能为负数", subModel.__rowIndex + 1, "floatqty");

                        // A non-empty string from CheckSerial is treated as a serial already
                        // present elsewhere and is quoted in the message; this error carries no
                        // row number or field key.
                        var codeStr1 = CheckSerial(subModel.Serial, subModel.ID ?? 0);
                        if (!string.IsNullOrEmpty(codeStr1))
                        {
                            return results.AddError(string.Format("期初仓库或委外加工物料或车间中已存在【{0}】同样的序列号", codeStr1), "");

                        }

                        // Each row is compared with every row in the list, itself included; the
                        // Equals test below is what skips the self-comparison.
                        foreach (var subModel2 in item.PublicEntity)
                        {
                            var ProduceDate1 = subModel.ProduceDate;
                            var ValidDate1 = subModel.ValidDate;
                            var ProduceDate2 = subModel2.ProduceDate;
                            var ValidDate2 = subModel2.ValidDate;
                            //时间格式化
                            if (ProduceDate1 == null) ProduceDate1 = string.Empty;
                            if (ValidDate1 == null) ValidDate1 = string.Empty;
                            if (ProduceDate2 == null) ProduceDate2 = string.Empty;
                            if (ValidDate2 == null) ValidDate2 = string.Empty;
                            // Strings shorter than 8 characters, including the empty string from a
                            // null, are compared as they are; longer ones are parsed with
                            // Convert.ToDateTime and rewritten as yyyy-MM-dd, so two spellings of
                            // the same day compare equal, while unparseable text throws a
                            // FormatException.
                            ProduceDate1 = ProduceDate1.Length < 8 ? ProduceDate1 : Convert.ToDateTime(ProduceDate1).ToString("yyyy-MM-dd");
                            ValidDate1 = ValidDate1.Length < 8 ? ValidDate1 : Convert.ToDateTime(ValidDate1).ToString("yyyy-MM-dd");
                            ProduceDate2 = ProduceDate2.Length < 8 ? ProduceDate2 : Convert.ToDateTime(ProduceDate2).ToString("yyyy-MM-dd");
                            ValidDate2 = ValidDate2.Length < 8 ? ValidDate2 : Convert.ToDateTime(ValidDate2).ToString("yyyy-MM-dd");

                            //判断列表重复数据
                            if (!subModel.Equals(subModel2))//非同一行的判断
                            {
                                // A key is compared only when its switch is on, and a disabled key
                                // counts as a match; so with batch numbers, free items and both
                                // dates all off, any two distinct rows are reported as duplicates.
                                if ((useGoodsNumber && subModel.GoodsNumber == subModel2.GoodsNumber) || !useGoodsNumber)//不启用批号时不校验批号
                                {
                                    if ((useItem && subModel.ItemID == subModel2.ItemID) || !useItem)//是否启用自由项
                                    {

                                        if ((produceDate && ProduceDate1 == ProduceDate2) || !produceDate)//是否启用生产日期
                                        {
                                            {
                                                if ((validDate && ValidDate1 == ValidDate2) || !validDate)//是否启用有效期至
                                                {

                                                    // Each enabled key adds a label ending in the list
                                                    // separator, and placeholder {2} is always empty;
                                                    // the Substring then removes the last character so
                                                    // the message does not end with a separator.
                                                    string error = string.Format("第【{0}】行与【{1}】行存在相同的{2}{3}{4}{5}{6}", subModel2.__rowIndex + 1, subModel.__rowIndex + 1, "", useGoodsNumber ? "批号、" : "", useItem ? "自由项、" : "", produceDate ? "生产日期、" : "", validDate ? "效期至、" : "");
                                                    error = error.Substring(0, error.Length - 1);
                                                    // For outer row i and inner row j the message reads
                                                    // "row j+1 and row i+1", and the error is attached
                                                    // to the inner row's number.
                                                    return results.AddError(error, subModel2.__rowIndex + 1, "");

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //数量与明细的数量相等
                    if (item.Qty != item.SumQty)
                        return results.AddError("期初数量与列表中的合计不一致", -1, "qty");
                }
            }
            //成本价核算 标准核算 录入列表1/2校验
            if (iCosting == 3)
            {
                // Under standard costing there is no header check and no entry condition: every
                // row needs a non-negative Qty and a CostPrice of at least 0, even when the price
                // is 0, before the optional keys are checked.
                foreach (var subModel in item.PublicEntity)
                {
                    // When DoubleUnit is on, FloatNum queries the database on every call, so one
                    // row can run two identical queries for the two floating-quantity checks
                    // below.
                    var sRow = string.Format("第【{0}】行", subModel.__rowIndex + 1);
                    //没有填写数量
                    if (subModel.Qty == null)
                        return results.AddError(sRow + "没有填写数量", subModel.__rowIndex + 1, "qty");

                    //数量不能为负
                    if (subModel.Qty < Decimal.Zero)
                        return results.AddError(sRow + "数量不能为负", subModel.__rowIndex + 1, "qty");

                    //列表1 没有填写单价
                    if (subModel.CostPrice == null || subModel.CostPrice < 0)
                        return results.AddError("列表1" + sRow + "没有填写合法的单价", subModel.__rowIndex + 1, "costprice");

                    //浮动数量没输入
                    if (FloatNum(item.PID ?? 0) && subModel.FloatQty == null)
                        return results.AddError(sRow + "没有填写浮动数量！", subModel.__rowIndex + 1, "floatqty");

                    //浮动数量不能为负
                    if (FloatNum(item.PID ?? 0) && subModel.FloatQty < Decimal.Zero)
                        return results.AddError(sRow + "浮动数量不能为负", subModel.__rowIndex + 1, "floatqty");

                    //自由项没输入
                    if (useItem && (subModel.ItemID == null || subModel.ItemID == 0))
                    {
                        return results.AddError(sRow + "没有填写自由项！", subModel.__rowIndex + 1, "itemid");
                    }

                    //批号没输入
                    if (useGoodsNumber && string.IsNullOrEmpty(subModel.GoodsNumber))
                        return results.AddError(sRow + "没有填写批号", subModel.__rowIndex + 1, "goodsnumber");

                    // As in the other branch, an empty or null result lets the row pass, and a
                    // non-empty one is reported without a row number.
                    var codeStr = CheckSerial(subModel.Serial, subModel.ID ?? 0);
                    if (!string.IsNullOrEmpty(codeStr))
                    {
                        return results.AddError(string.Format("期初仓库或委外加工物料或车间中已存在【{0}】同样的序列号", codeStr), "");

                    }
                    // Here two rows count as duplicates only if they also share CostPrice; for
                    // example, two rows with the same batch number priced 10 and 12 pass, while
                    // two priced 10 are rejected.
                    foreach (var subModel2 in item.PublicEntity)
                    {
                        // Batch numbers are compared as raw strings without the date-style
                        // normalisation, so a case difference or a trailing space makes two rows
                        // differ, while two null values match.
                        var GoodsNumber1 = subModel.GoodsNumber;
                        var ProduceDate1 = subModel.ProduceDate;
                        var ValidDate1 = subModel.ValidDate;
                        var GoodsNumber2 = subModel2.GoodsNumber;
                        var ProduceDate2 = subModel2.ProduceDate;
                        var ValidDate2 = subModel2.ValidDate;
                        //时间格式化
                        if (ProduceDate1 == null) ProduceDate1 = string.Empty;
                        if (ValidDate1 == null) ValidDate1 = string.Empty;
                        if (ProduceDate2 == null) ProduceDate2 = string.Empty;
                        if (ValidDate2 == null) ValidDate2 = string.Empty;
                        // The same normalisation as in the first branch: text shorter than 8
                        // characters stays as it is, and longer text is parsed and rewritten as
                        // yyyy-MM-dd.
                        ProduceDate1 = ProduceDate1.Length < 8 ? ProduceDate1 : Convert.ToDateTime(ProduceDate1).ToString("yyyy-MM-dd");
                        ValidDate1 = ValidDate1.Length < 8 ? ValidDate1 : Convert.ToDateTime(ValidDate1).ToString("yyyy-MM-dd");
                        ProduceDate2 = ProduceDate2.Length < 8 ? ProduceDate2 : Convert.ToDateTime(ProduceDate2).ToString("yyyy-MM-dd");
                        ValidDate2 = ValidDate2.Length < 8 ? ValidDate2 : Convert.ToDateTime(ValidDate2).ToString("yyyy-MM-dd");

                        //判断列表重复数据
                        if (!subModel.Equals(subModel2))//非同一行的判断
                        {
                            if ((useItem && subModel.ItemID == subModel2.ItemID) || !useItem)//是否启用自由项
                            {

                                if (subModel.CostPrice == subModel2.CostPrice)//单价是否相同
                                {

                                    if ((useGoodsNumber && GoodsNumber1 == GoodsNumber2) || !useGoodsNumber)//不启用批号时不校验批号
                                    {
                                        if ((produceDate && ProduceDate1 == ProduceDate2) || !produceDate)//是否启用生产日期
                                        {
                                            {
                                                if ((validDate && ValidDate1 == ValidDate2) || !validDate)//是否启用有效期至
                                                {

                                                    // Labels are listed in the order free item, then
                                                    // batch number, which differs from the first
                                                    // branch's message, and the price label is always
                                                    // included.
                                                    string error = string.Format("列表1 第【{0}】行与【{1}】行存在相同的单价、{2}{3}{4}{5}{6}", subModel2.__rowIndex + 1, subModel.__rowIndex + 1, "", useItem ? "自由项、" : "", useGoodsNumber ? "批号、" : "", produceDate ? "生产日期、" : "", validDate ? "效期至、" : "");
                                                    error = error.Substring(0, error.Length - 1);
                                                    return results.AddError(error, subModel2.__rowIndex + 1, "");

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
            #endregion
            // Reaching this point means no check failed in the branch that ran, or no branch
            // applied to the costing value.
            return null;

        }

        /// <summary>
        /// 是否启用批号核算
        /// </summary>
        /// <returns></returns>
        private bool GoodsNumProduct(int PID)
        {
            // The subquery finds the product only when ifusegoodsnum is set to something other
            // than '' or '0', and a non-null first row from QueryFirstOrDefault becomes true.
            string sql = @"SELECT 1 WHERE  EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            // Each call resolves a factory from IocInstance with an empty key and disposes its own
            // context when the using block ends.
            using (var db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var sqlWhere = new SqlDbParameters();
                sqlWhere.Add("@PID", PID);
                return db.QueryFirstOrDefault(sql, sqlWhere) != null;
            }
        }

        /// <summary>
        /// 是否浮动换算率
        /// </summary>
        /// <returns></returns>
        private bool FloatNum(int PID)
        {
            // With the DoubleUnit switch off, this returns false without touching the database.
            if (UserConfigSetting.DoubleUnit)
            {
                // True when the product has at least one auxiliary-unit row with RateType 1.
                var sqlAssistStr = @"select 1 where exists(select 1 from Bas_PType_Unit_Assist where PID=@pid and RateType=1)";

                using (var db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    var sqlWhere = new SqlDbParameters();
                    sqlWhere.Add("@pid", PID);
                    return db.QueryFirstOrDefault(sqlAssistStr, sqlWhere) != null;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否启用自由项
        /// </summary>
        /// <returns></returns>
        private bool ItemProduct(int PID)
        {
            // True when ItemTypeid is set and is not '', '0' or '-1'; '-1' counts as unset here,
            // unlike in the batch-number query.
            string sql = @"SELECT 1 WHERE  EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ItemTypeid IS NOT NULL AND ItemTypeid NOT IN('','0','-1'))";
            using (var db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var sqlWhere = new SqlDbParameters();
                sqlWhere.Add("@PID", PID);
                return db.QueryFirstOrDefault(sql, sqlWhere) != null;
            }
        }


        private bool AllowNegativeStock(int WID)
        {
            return false;
        }
        private string CheckSerial(string serial, int ID)
        {
            return "";
        }

    }
}
