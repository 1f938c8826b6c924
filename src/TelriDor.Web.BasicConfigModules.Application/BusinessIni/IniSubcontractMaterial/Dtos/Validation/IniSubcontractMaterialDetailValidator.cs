/*
 * Validates an IniSubcontractMaterialInput (header quantity, price and amount for one product,
 * plus detail rows in PublicEntity) and returns at most one error, or null when nothing fails.
 * Validate reads switches from UserConfigSetting and per-product flags from the private query
 * helpers, then picks a rule set by Costing. Costing 0 or 2 checks the header figures, each row,
 * pairs of rows, and that the header Qty matches SumQty. Costing 3 checks each row's quantity and
 * price, and rejects two rows sharing a price plus the enabled key fields. Each helper opens its
 * own context from IocInstance and runs one parameterized query.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos.Validation
{
    /// <summary>
    /// Plugged into the framework through ValidatorBase; the framework calls Validate with the
    /// submitted DTO and reads the returned list.
    /// </summary>
    public class IniSubcontractMaterialDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IniSubcontractMaterialDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null both when the target is not an IniSubcontractMaterialInput and when every
        /// check passes. Each failing check returns right away, so the caller never sees more than
        /// one error. A Costing value other than 0, 2 or 3 skips every check.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // Compared with CostPrice in the entry condition below, next to the null test.
            var testDecimal = -1;

            var value = target as IniSubcontractMaterialInput;
            if (value == null)
            {
                return null;
            }

            List<ValidationResult> results = new List<ValidationResult>();
            // Each per-product flag needs its global switch and the product's database setting.
            // With the switch off, no query runs and the flag is false. A null PID is queried as
            // 0.
            bool useGoodsnumProduct = UserConfigSetting.IifUseGoodsNumber ? GoodsNumProduct(value.PID ?? 0) : false;
            bool freeItemProduct = UserConfigSetting.IsFreeItem ? ItemProduct(value.PID ?? 0) : false;
            int Costing = value.Costing;
            bool userProductDate = UserConfigSetting.IfUseProduceDate;
            bool userVaildDate = UserConfigSetting.IfUseValidDate;
            DigitConfigSetting.GetRountDigit(DigitType.Qty);
            if (Costing == 2 || Costing == 0)
            {
                bool testIsUserNegativeStock = AllowNegativeStock(value.BID ?? 0);
                bool testIsUseGoodsNumber = GoodsNumProduct(value.PID ?? 0);

                // The checks run when detail rows exist, or when some header value is filled in.
                // With no rows, they are skipped only if Qty is null or zero, CostTotal is null or
                // zero, and CostPrice is null or -1 or CostTotal is zero. Example: no rows and
                // only CostTotal = 5 runs the checks.
                if (value.PublicEntity.Count > 0 || !((value.Qty == null || value.Qty == decimal.Zero) && (value.CostPrice == null || value.CostPrice == testDecimal || value.CostTotal == decimal.Zero) && (value.CostTotal == null || value.CostTotal == decimal.Zero)))
                {
                    if (value.SumQty != decimal.Zero)
                    {
                        if (testIsUserNegativeStock && !testIsUseGoodsNumber && value.Qty == null)
                            return results.AddError("请输入期初数量", -1, nameof(value.Qty).ToLower());

                        if ((value.Qty == null || value.Qty == decimal.Zero))
                        {
                            return results.AddError("请输入期初数量", -1, nameof(value.Qty).ToLower());
                        }
                    }
                    if (value.CostPrice < decimal.Zero)
                    {
                        return results.AddError("请输入合法平均单价", -1, nameof(value.CostPrice).ToLower());
                    }
                    if (value.CostTotal == null)
                        return results.AddError("请输入金额", -1, nameof(value.CostTotal).ToLower());
                    if (value.CostTotal < decimal.Zero)
                        return results.AddError("金额不能为负数", -1, nameof(value.CostTotal).ToLower());
                    // With lifted operators, a null Qty or CostPrice counts as "not equal to
                    // zero". So Qty = null, CostPrice = null and CostTotal = 0 also reaches this
                    // error.
                    if (value.Qty != decimal.Zero && value.CostPrice != decimal.Zero && value.CostTotal == decimal.Zero)
                        return results.AddError("数量或单价或金额无效", -1, nameof(value.CostTotal).ToLower());
                    // Negative header quantity is refused whenever AllowNegativeStock returns
                    // false for the BID.
                    if (!testIsUserNegativeStock && value.Qty < decimal.Zero)
                        return results.AddError("委外加工物料不允许负库存，数量不能为负数", -1, nameof(value.Qty).ToLower());

                    // Per-row checks go in this order: batch number, free item, floating quantity,
                    // signs, serial, then duplicates. The first failing row stops validation. Row
                    // numbers shown to the user are __rowIndex + 1.
                    foreach (var tempRow in value.PublicEntity)
                    {
                        var oneRowMsg = string.Format("第【{0}】行", tempRow.__rowIndex + 1);
                        if (useGoodsnumProduct && string.IsNullOrEmpty(tempRow.GoodsNumber))
                        {

                            return results.AddError(oneRowMsg + "没有填写批号！",
                                      tempRow.__rowIndex + 1, nameof(tempRow.GoodsNumber).ToLower());
                        }
                        if (freeItemProduct && (tempRow.ItemID == null || tempRow.ItemID == 0))
                        {

                            return results.AddError(oneRowMsg + "没有填写自由项",
                                      tempRow.__rowIndex + 1, nameof(tempRow.ItemID).ToLower());
                        }
                        // FloatNum queries the database again for each row, with the same PID
                        // every time.
                        if (FloatNum(value.PID ?? 0))
                        {
                            if (tempRow.FloatQty == null)
                            {
                                return results.AddError(oneRowMsg + "没有填写浮动数量！",
                                   tempRow.__rowIndex + 1, nameof(tempRow.FloatQty).ToLower());
                            }
                        }

                        if (tempRow.Qty < 0)
                        {
                            return results.AddError(oneRowMsg + "数量不能为负数",
                                       tempRow.__rowIndex + 1, nameof(tempRow.Qty).ToLower());
                        }
                        if (tempRow.FloatQty < 0)
                        {
                            return results.AddError(oneRowMsg + "浮动数量不能为负数",
                                       tempRow.__rowIndex + 1, nameof(tempRow.FloatQty).ToLower());
                        }

                        // A null row ID is passed as 0. Any non-empty return counts as a conflict
                        // and is put into the message.
                        var resultSerial = CheckSerial(tempRow.Serial, tempRow.ID ?? 0);
                        if (!string.IsNullOrEmpty(resultSerial))
                        {
                            return results.AddError(string.Format("期初仓库或委外加工物料或车间中已存在【{0}】同样的序列号", resultSerial),
                                     "");
                        }

                        foreach (var oneRow in value.PublicEntity)
                        {
                            var oneRowFullCode = tempRow.ProduceDate; if (oneRowFullCode == null)
                                oneRowFullCode = System.String.Empty;
                            var oneRowFValidCode = tempRow.ValidDate; if (oneRowFValidCode == null)
                                oneRowFValidCode = System.String.Empty;
                            var tempRowFullCode = oneRow.ProduceDate; if (tempRowFullCode == null)
                                tempRowFullCode = System.String.Empty;
                            var tempRowFValidCode = oneRow.ValidDate; if (tempRowFValidCode == null)
                                tempRowFValidCode = System.String.Empty;
                            // Values of 8 or more characters are parsed with Convert.ToDateTime
                            // and rewritten as yyyy-MM-dd, so two spellings of the same day
                            // compare equal. Shorter values are compared as typed. A long value
                            // that cannot be parsed throws instead of adding an error.
                            oneRowFullCode = oneRowFullCode.Length < 8 ? oneRowFullCode : Convert.ToDateTime(oneRowFullCode).ToString("yyyy-MM-dd");
                            oneRowFValidCode = oneRowFValidCode.Length < 8 ? oneRowFValidCode : Convert.ToDateTime(oneRowFValidCode).ToString("yyyy-MM-dd");
                            tempRowFullCode = tempRowFullCode.Length < 8 ? tempRowFullCode : Convert.ToDateTime(tempRowFullCode).ToString("yyyy-MM-dd");
                            tempRowFValidCode = tempRowFValidCode.Length < 8 ? tempRowFValidCode : Convert.ToDateTime(tempRowFValidCode).ToString("yyyy-MM-dd");
                            if (!tempRow.Equals(oneRow))
                            {
                                // A field is part of the duplicate key only when its flag is on.
                                // With every flag off, the conditions are always true, so any two
                                // distinct rows count as duplicates.
                                if ((useGoodsnumProduct && tempRow.GoodsNumber == oneRow.GoodsNumber || !useGoodsnumProduct) && ((freeItemProduct && tempRow.ItemID == oneRow.ItemID) || !freeItemProduct))
                                {
                                    // Produce and valid dates join the key only when their global
                                    // switches are on. No per-product query is made for them.
                                    if ((userProductDate && oneRowFullCode == tempRowFullCode || !userProductDate) && (userVaildDate && oneRowFValidCode == tempRowFValidCode || !userVaildDate))
                                    {

                                        // Lists only the enabled fields, each followed by "、". The
                                        // reported pair puts the inner row first: outer row index
                                        // 0 matching inner index 2 prints rows 3 and 1.
                                        var str = string.Format("第【{0}】行与【{1}】行存在相同的{2}{3}{4}{5}{6}", oneRow.__rowIndex + 1, tempRow.__rowIndex + 1, "", useGoodsnumProduct ? "批号、" : "", freeItemProduct ? "自由项、" : "", userProductDate ? "生产日期、" : "", userVaildDate ? "效期至、" : "");
                                        // Drops the last character, the trailing "、" after the
                                        // last label. Example: "...相同的批号、生产日期、" becomes
                                        // "...相同的批号、生产日期". With every flag off, it cuts the final
                                        // character of the fixed text.
                                        str = str.Substring(0, str.Length - 1);
                                        return results.AddError(str, oneRow.__rowIndex + 1, "");
                                    }
                                }
                            }
                        }

                    }

                    // Runs only after every row passed. With lifted operators, a null Qty against
                    // a non-null SumQty counts as unequal and fails here.
                    if (value.Qty != value.SumQty)
                    {
                        return results.AddError("期初数量与列表中的合计不一致", -1, nameof(value.Qty).ToLower());
                    }
                }

            }
            else if (Costing == 3)
            {
                // This branch checks no header figures and does not compare Qty with SumQty. Every
                // row must have a non-negative Qty and CostPrice.
                foreach (var tempRow in value.PublicEntity)
                {
                    var oneRowMsg = string.Format("第【{0}】行", tempRow.__rowIndex + 1);
                    if (tempRow.Qty == null)
                    {

                        return results.AddError(oneRowMsg + "没有填写数量",
                                   tempRow.__rowIndex + 1, nameof(tempRow.Qty).ToLower());
                    }
                    if (tempRow.Qty < 0)
                    {
                        return results.AddError(oneRowMsg + "数量不能为负",
                                   tempRow.__rowIndex + 1, nameof(tempRow.Qty).ToLower());
                    }
                    if (tempRow.CostPrice == null || tempRow.CostPrice < 0)
                    {
                        return results.AddError("列表1" + oneRowMsg + "没有填写合法的单价",
                                      tempRow.__rowIndex + 1, nameof(tempRow.CostPrice).ToLower());
                    }

                    // Both floating-quantity checks call FloatNum, so each row may cost two
                    // queries. A null FloatQty passes the later "< 0" test through lifted
                    // comparison.
                    if (FloatNum(value.PID ?? 0))
                    {
                        if (tempRow.FloatQty == null)
                        {
                            return results.AddError(oneRowMsg + "没有填写浮动数量！",
                               tempRow.__rowIndex + 1, nameof(tempRow.FloatQty).ToLower());
                        }
                    }

                    if (FloatNum(value.PID ?? 0))
                    {
                        if (tempRow.FloatQty < 0)
                        {
                            return results.AddError(oneRowMsg + "浮动数量不能为负",
                                 tempRow.__rowIndex + 1, nameof(tempRow.FloatQty).ToLower());
                        }
                    }

                    if (freeItemProduct && (tempRow.ItemID == null || tempRow.ItemID == 0))
                    {

                        return results.AddError(oneRowMsg + "没有填写自由项！",
                                  tempRow.__rowIndex + 1, nameof(tempRow.ItemID).ToLower());
                    }
                    if (useGoodsnumProduct && string.IsNullOrEmpty(tempRow.GoodsNumber))
                    {

                        return results.AddError(oneRowMsg + "没有填写批号",
                                      tempRow.__rowIndex + 1, nameof(tempRow.GoodsNumber).ToLower());
                    }
                    var resultSerial = CheckSerial(tempRow.Serial, tempRow.ID ?? 0);
                    if (!string.IsNullOrEmpty(resultSerial))
                    {
                        return results.AddError(string.Format("期初仓库或委外加工物料或车间中已存在【{0}】同样的序列号", resultSerial),
                                 "");
                    }
                    // Same pairwise scan as in the other branch. Here the key also needs equal
                    // CostPrice, and batch numbers are compared through local copies.
                    foreach (var oneRow in value.PublicEntity)
                    {
                        var oneRowGoodNum = tempRow.GoodsNumber;
                        var oneRowFullCode = tempRow.ProduceDate; if (oneRowFullCode == null)
                            oneRowFullCode = System.String.Empty;
                        var oneRowFValidCode = tempRow.ValidDate; if (oneRowFValidCode == null)
                            oneRowFValidCode = System.String.Empty;
                        var tempRowGoodNum = oneRow.GoodsNumber;
                        var tempRowFullCode = oneRow.ProduceDate; if (tempRowFullCode == null)
                            tempRowFullCode = System.String.Empty;
                        var tempRowFValidCode = oneRow.ValidDate; if (tempRowFValidCode == null)
                            tempRowFValidCode = System.String.Empty;
                        oneRowFullCode = oneRowFullCode.Length < 8 ? oneRowFullCode : Convert.ToDateTime(oneRowFullCode).ToString("yyyy-MM-dd");
                        oneRowFValidCode = oneRowFValidCode.Length < 8 ? oneRowFValidCode : Convert.ToDateTime(oneRowFValidCode).ToString("yyyy-MM-dd");
                        tempRowFullCode = tempRowFullCode.Length < 8 ? tempRowFullCode : Convert.ToDateTime(tempRowFullCode).ToString("yyyy-MM-dd");
                        tempRowFValidCode = tempRowFValidCode.Length < 8 ? tempRowFValidCode : Convert.ToDateTime(tempRowFValidCode).ToString("yyyy-MM-dd");
                        if (!tempRow.Equals(oneRow))
                        {

                            if ((freeItemProduct && tempRow.ItemID == oneRow.ItemID) || !freeItemProduct)
                            {
                                if ((useGoodsnumProduct && oneRowGoodNum == tempRowGoodNum || !useGoodsnumProduct) && ((userProductDate && oneRowFullCode == tempRowFullCode || !userProductDate) && (userVaildDate && oneRowFValidCode == tempRowFValidCode || !userVaildDate)))
                                {
                                    // Rows with the same free item, batch and dates but different
                                    // prices are allowed. Only an equal price makes them
                                    // duplicates.
                                    if ((tempRow.CostPrice == oneRow.CostPrice))
                                    {
                                        // The label order differs from the other branch's message:
                                        // free item comes before batch number. The price label is
                                        // always present.
                                        var str = string.Format("列表1 第【{0}】行与【{1}】行存在相同的单价、{2}{3}{4}{5}{6}", oneRow.__rowIndex + 1, tempRow.__rowIndex + 1, "", freeItemProduct ? "自由项、" : "", useGoodsnumProduct ? "批号、" : "", userProductDate ? "生产日期、" : "", userVaildDate ? "效期至、" : "");
                                        // Removes the trailing "、". Because "单价、" is always there,
                                        // this never cuts into the fixed text.
                                        str = str.Substring(0, str.Length - 1);
                                        return results.AddError(str, oneRow.__rowIndex + 1, "");
                                    }

                                }

                            }

                        }
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// 基础物料表商品编码控制"IfUseGoodsNum" 片段
        /// </summary>
        /// <returns></returns>
        private bool GoodsNumProduct(int PID)
        {
            // The EXISTS form returns one row or none, so the null test on QueryFirstOrDefault
            // decides the result.
            string itemV15 = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@PID", PID);
                return (dbContext.QueryFirstOrDefault(itemV15, dbParameters)) != null ? true : false;
            }

        }
        private bool CheckSubcontractBID(int BID)
        {
            string sql = @" SELECT BID FROM Bas_BType WHERE BID = @BID AND IsOutsourcing=1 AND deleted = 0 ";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@BID", BID);
                return (dbContext.QueryFirstOrDefault(sql, dbParameters)) != null ? true : false;
            }
        }


        /// <summary>
        /// Without the DoubleUnit switch it returns false and never queries. Otherwise it is true
        /// when the product has an assist unit row with RateType = 1.
        /// </summary>
        private bool FloatNum(int PID)
        {
            if (UserConfigSetting.DoubleUnit)
            {
                string sqlselect = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM Bas_PType_Unit_Assist WHERE PID=@pid AND RateType=1)";
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@pid", PID);
                    return (dbContext.QueryFirstOrDefault(sqlselect, dbParameters)) != null ? true : false;

                }
            }
            else
                return false;
        }

        /// <summary>
        /// 基础物料表商品编码控制"IfUseItem" 片段
        /// </summary>
        /// <returns></returns>
        private bool ItemProduct(int PID)
        {
            string itemV15 = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ItemTypeid IS NOT NULL AND ItemTypeid NOT IN('','0','-1'))";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@PID", PID);
                return (dbContext.QueryFirstOrDefault(itemV15, dbParameters)) != null ? true : false;
            }

        }
        /// <summary>
        /// 系统设置是否允许负库存 AllowNegativeStock
        /// </summary>
        /// <returns></returns>
        private bool AllowNegativeStock(int BID)
        {
            return false;
        }

        /// <summary>
        /// 序列号检查
        /// </summary>
        /// <param name="serial"></param> 
        /// <param name="ID"></param> 
        /// <returns></returns>
        private string CheckSerial(string serial, int ID)
        {

            return "";
        }

    }
}
