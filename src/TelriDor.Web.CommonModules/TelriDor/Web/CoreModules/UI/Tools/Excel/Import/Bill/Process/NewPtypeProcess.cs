/*
 * Checks one imported bill-detail row against the product, free-item, unit and quantity records in
 * the database, and writes the resolved ids, names, rates and derived quantities back onto the
 * row. PtypeInfo is the entry point for this. It finds the product, then calls ItemInfo, then
 * either PtypeUnitInfo or EntryCodePtypeUnitInfo, then either QtyCheck or MaxOrMinQtyCheck. That
 * order matters, because each later step reads fields that an earlier one set on the row, such as
 * MUnitRate. GoodsNumDetail, with AnyGoodsDetail and SetProperty, separately fills cargo, batch,
 * date and cost-price fields from stock tables. Failures are returned as a message (wrapped in a
 * Result with -1 by PtypeInfo), and null means the row passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
#pragma warning disable 1591
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 商品基础信息导入业务类
    /// </summary>
    public class NewPtypeProcess : Process
    {
        /// <summary>
        /// Passes both arguments to the base Process. The _dbContext and _configInfo used by every
        /// method below are not declared in this class, so they are inherited. _configInfo supplies
        /// the bill type, the match key (code or name) and the message prefix tip.
        /// </summary>
        public NewPtypeProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo) { 
        }

        /// <summary>
        /// 验证商品信息: the row's product (PTypeInfo), a leaf among the products the operator may
        /// see, refused where it is a service product on a bill that takes none or a combination
        /// product; then its free item (ItemInfo), its unit (MUnitInfo, or the barcode's unit when
        /// the import matches by barcode) and its quantity (MQty; a quantity range on the bills
        /// whose calculation takes one). null when the row passes.
        /// </summary>
        public Result PtypeInfo<T>(T detail)
        {
            // The raw product cell is the only input needed here. Everything else is looked up
            // from it, or from the row fields later steps read.
            string ptypeInfo = detail.GetStringValue<T>("PTypeInfo");
            if (string.IsNullOrEmpty(ptypeInfo))
            {
                return new Result("商品信息不能为空!", -1);
            }
            // A match count above one is refused rather than guessed at. The message tells the
            // operator to switch to matching by code instead of by name.
            var ptypes = SelectPtypes(ptypeInfo);
            if (ptypes.Count > 1)
            {
                return new Result("按商品名称匹配，商品名称存在重复情况，无法导入，请选择按编号匹配再导入。", -1);
            }
            var ptype = ptypes.FirstOrDefault();
            if (ptype == null)
            {
                return new Result(this._configInfo.tip + "商品不存在", -1);
            }
            // A product with sonnum above zero has child products and is refused. Only products
            // with no children reach the later steps.
            if (ptype.GetValue<int>("sonnum", 0) > 0)
            {
                return new Result("不能导入父类商品！", -1);
            }
            // SetPtype runs before the free-item, service, unit and quantity checks. A row refused
            // by any of those has therefore already been written to by it.
            SetPtype(detail, ptype);
            string pid = ptype.GetValue("pid", string.Empty);
            int itemTypeid = ptype.GetValue<int>("itemtypeid", 0);
            bool isCombined = ptype.GetValue<int>("iscombined", 0) == 1;
            // Free items are processed only when the user setting enables them and the product has
            // an item type (itemtypeid above 0). Otherwise ItemInfo takes its else branch and
            // refuses any entered value. The new StringBuilder is a scratch buffer that ItemInfo
            // clears and reuses for its SQL.
            string msg = ItemInfo(detail, UserConfigSetting.IsFreeItem && itemTypeid > 0, new StringBuilder(500), detail.GetStringValue<T>("ItemInfo"), isCombined, itemTypeid, this._configInfo.billtype);
            if (msg != null)
            {
                return new Result(msg, -1);
            }
            // the stock bills that take no service product (as the opening imports' product step lists them)
            int[] checkService = { 412, 413, 414, 418, 419, 420, 421, 422, 17, 21, 187, 188, 201, 202, 306, 9, 14, 87, 71, 88, 72, 16, 203, 22, 140, 400, 141, 145 };
            // A service product is refused when the config flag asks for it, or when the bill type
            // appears in checkService. IsBillType serves as the Any predicate, comparing each
            // array entry with the bill type cast to int.
            if (ptype.GetValue<int>("isservice", 0) == 1 && (this._configInfo.ischeckservice || checkService.Any(IsBillType<T>)))
            {
                return new Result("导入不支持服务商品", -1);
            }
            if (ptype.GetValue<int>("iscombinationproduct", 0) == 1)
            {
                return new Result("导入不支持组合品商品", -1);
            }
            // In barcode mode the same PTypeInfo text is passed as the barcode, so one cell both
            // found the product and picks the unit. Either way, the unit step must finish before
            // the quantity checks, which read the MUnitRate it sets.
            msg = this._configInfo.Bybtypeentrycode ? EntryCodePtypeUnitInfo(detail, ptypeInfo) : PtypeUnitInfo(detail);
            if (msg != null)
            {
                return new Result(msg, -1);
            }
            // A floatuid above 0 means the product has a floating unit. The quantity checks then
            // derive or validate the floating quantity as well.
            int floatUid = ptype.GetValue<int>("floatuid", 0);
            // Only these two bill types carry a lower and upper quantity bound. Every other bill
            // type goes through the single-quantity check.
            msg = this._configInfo.billtype == ExcelType.PQC_TrialQARequestBill || this._configInfo.billtype == ExcelType.SA_PriceAgreementBill
                ? MaxOrMinQtyCheck(detail, floatUid > 0, pid, floatUid)
                : QtyCheck(detail, floatUid > 0, pid, floatUid);
            return msg == null ? null : new Result(msg, -1);
        }
        /// <summary>
        /// 验证数量
        /// </summary>
        private string QtyCheck<T>(T detail, bool hasFloatUnit, string pid, int uid, int roundQty = 0)
        {
            // A blank quantity cell is refused before parsing, so the pattern check below never
            // sees an empty string here.
            if(string.IsNullOrEmpty(detail.GetStringValue<T>("MQty")))
            {
                return "请填写“数量”!";
            }
            // The pattern accepts an optional minus sign, then digits, an optional dot and more
            // digits. So "12", "12." and "-3.5" pass, while ".5", "1e3" and "1,000" are refused.
            // The minus sign is let through so the return bills below can take non-positive
            // quantities.
            string pattern = @"^-?\d+\.?\d*$";
            if (!Regex.IsMatch(detail.GetStringValue<T>("MQty"), pattern))
            {
                return "“数量”必须为数字类型！";
            }
            decimal mqty = detail.GetDecimalValue<T>("MQty") ?? 0;
            // Every bill type except these three requires a quantity above zero. The three listed
            // accept zero and negative quantities.
            if (this._configInfo.billtype != ExcelType.BUYBACK_VCHTYPE_DETAIL && this._configInfo.billtype != ExcelType.线上发货退货订单
                && this._configInfo.billtype != ExcelType.线上采购退货订单 && mqty <= 0)
            {
                return "“数量”必须大于零!";
            }
            CalculationProcess.NumberType numberType = CalculationProcess.NumberType.Qty;
            CalculationProcess bp = new CalculationProcess(_dbContext, this._configInfo);
            // The entered figure must fit the configured number of decimal places and stay under
            // MaxValuePriceQty. Both limits come from CalculationProcess for the quantity number
            // type.
            if (!bp.CheckNumberLength(mqty, numberType))
            {
                return "数量小数位数不能大于" + bp.GetDigitByType(numberType).ToString() + "位!";
            }
            if (!bp.CheckNumberSize(mqty, numberType))
            {
                return "数量最大值为" + bp.MaxValuePriceQty.ToString() + "!";
            }

            // MUnitRate is the number of base units in the chosen unit. It was written by the unit
            // step that PtypeInfo runs first, and reads as 0 when absent.
            decimal munitrate = detail.GetDecimalValue<T>("MUnitRate") ?? 0;
            decimal qty = 0;

            // For these bill types with BaseqtyType 0, the entered figure is taken as a base
            // quantity. With entered 24 and rate 12, Qty becomes 24 and MQty is rewritten to 2. In
            // every other case the figure is in the chosen unit, so MQty 2 at rate 12 gives Qty
            // 24.
            if (this._configInfo.billtype == ExcelType.BUYBACK_VCHTYPE_DETAIL || this._configInfo.billtype == Web.CoreModules.UI.Tools.Excel.Import.ExcelType.质检报告单 || this._configInfo.billtype == ExcelType.订单盘点处理 || this._configInfo.billtype == ExcelType.线上发货退货订单 || this._configInfo.billtype == ExcelType.线上采购退货订单)
            {
                if (this._configInfo.BaseqtyType == 0)
                {
                    qty = mqty;
                    mqty = DigitConfigSetting.FormattingData(mqty / munitrate, DigitType.Qty);
                    detail.SetPropertyValue("MQty", mqty);
                }
                else
                {
                    qty = DigitConfigSetting.FormattingData(mqty * munitrate, DigitType.Qty);
                }
            }
            else
            {
                qty = DigitConfigSetting.FormattingData(mqty * munitrate, DigitType.Qty);
            }

            SqlDbParameters parameters = new SqlDbParameters();
            
            // When the floating quantity cell is blank and a rate is known, the floating quantity
            // is derived: Qty 24 at rate 6 gives 4. When the cell is filled, the rate is
            // recomputed from it instead, so Qty 24 with FloatQty 3 stores FloatUnitRate 8. A
            // FloatQty of 0 stores rate 0 rather than dividing. The munitrate variable is reused
            // to hold that floating rate.
            if (hasFloatUnit)
            {
                decimal floatQty = detail.GetDecimalValue<T>("FloatQty") ?? 0;
                decimal floatUnitrate = detail.GetDecimalValue<T>("FloatUnitRate") ?? 0;
                if (string.IsNullOrEmpty(detail.GetStringValue<T>("FloatQty")) && floatUnitrate != 0)
                {
                    floatQty = DigitConfigSetting.FormattingData(qty / floatUnitrate, DigitType.Qty);
                }
                else if (floatUnitrate != 0)
                {
                    if (floatQty < 0)
                    {
                        return "浮动单位数量不能小于0!";
                    }
                    if(floatQty == 0)
                    {
                        munitrate = 0;
                    }
                    else
                    {
                        munitrate = DigitConfigSetting.FormattingData(qty / floatQty, DigitType.TranslateRate);
                    }
                    
                    detail.SetPropertyValue("FloatUnitRate", munitrate);
                }
                // Qty and FloatQty are written before the floating-quantity digit checks, so a row
                // refused by those checks still carries them.
                detail.SetPropertyValue("Qty", qty);
                detail.SetPropertyValue("FloatQty", floatQty);
                if (!bp.CheckNumberLength(floatQty, numberType))
                {
                    return "浮动单位数量小数位数不能大于" + bp.GetDigitByType(numberType).ToString() + "位!";
                }
                if (!bp.CheckNumberSize(floatQty, numberType))
                {
                    return "浮动单位数量最大值为" + bp.MaxValuePriceQty.ToString() + "!";
                }
            }
            else
            {
                // Without a floating unit, the floating fields are zeroed so no value set earlier
                // (for example by PtypeUnitInfo's rate of 1) stays on the row.
                detail.SetPropertyValue("FloatQty", 0);
                detail.SetPropertyValue("FloatUnitRate", 0);
                detail.SetPropertyValue("Qty", qty);
            }
            return null;
        }
        /// <summary>
        /// 验证数量上下限
        /// </summary>
        private string MaxOrMinQtyCheck<T>(T detail, bool hasFloatUnit, string pid, int uid, int roundQty = 0)
        {
            // For any ImportType other than "单一", the lower bound is required. For "单一", MaxMQty
            // is cleared before anything reads it, so only the lower bound takes part.
            if (this._configInfo.ImportType != "单一")
            {
                if (string.IsNullOrEmpty(detail.GetStringValue<T>("MinMQty")))
                {
                    return "请填写“数量下限”!";
                }
            }
            else
            {
                detail.SetPropertyValue("MaxMQty", null);
            }
            

            // Each bound is format-checked only when it is filled, using the same pattern as
            // QtyCheck. A blank bound passes here.
            string pattern = @"^-?\d+\.?\d*$";
            if (!Regex.IsMatch(detail.GetStringValue<T>("MaxMQty"), pattern) && !string.IsNullOrEmpty(detail.GetStringValue<T>("MaxMQty")))
            {
                return "“数量上限”必须为数字类型！";
            }
            if (!Regex.IsMatch(detail.GetStringValue<T>("MinMQty"), pattern) && !string.IsNullOrEmpty(detail.GetStringValue<T>("MinMQty")))
            {
                return "“数量下限”必须为数字类型！";
            }
            decimal maxmqty = detail.GetDecimalValue<T>("MaxMQty") ?? 0;
            // Here && binds tighter than ||. For a present upper bound, this refuses max ≤ 0
            // outside "单一" and max < 0 in any mode. So an upper bound of 0 is refused only when
            // not "单一".
            if (detail.GetDecimalValue<T>("MaxMQty") != null && (this._configInfo.ImportType != "单一" && maxmqty <= 0 || maxmqty < 0))
            {
                return "“数量上限”必须大于零!";
            }
            decimal minmqty = detail.GetDecimalValue<T>("MinMQty") ?? 0;
            if (minmqty < 0)
            {
                return "“数量下限”必须大于等于零!";
            }
            // The ordering check runs only when an upper bound is present. With max 5 and min 8
            // the row is refused, while min 8 with no max passes.
            if (detail.GetDecimalValue<T>("MaxMQty") != null && maxmqty < minmqty)
            {
                return "“数量上限”必须大于等于“数量下限”!";
            }
            CalculationProcess.NumberType numberType = CalculationProcess.NumberType.Qty;
            CalculationProcess bp = new CalculationProcess(_dbContext, this._configInfo);
            // A missing upper bound was read as 0, so it passes the digit and size checks
            // trivially.
            if (!bp.CheckNumberLength(maxmqty, numberType))
            {
                return "数量上限小数位数不能大于" + bp.GetDigitByType(numberType).ToString() + "位!";
            }
            if (!bp.CheckNumberSize(maxmqty, numberType))
            {
                return "数量上限最大值为" + bp.MaxValuePriceQty.ToString() + "!";
            }
            if (!bp.CheckNumberLength(minmqty, numberType))
            {
                return "数量下限小数位数不能大于" + bp.GetDigitByType(numberType).ToString() + "位!";
            }
            if (!bp.CheckNumberSize(minmqty, numberType))
            {
                return "数量下限最大值为" + bp.MaxValuePriceQty.ToString() + "!";
            }
            // Both bounds are converted to base units with the chosen unit's rate. Max 5 and min 2
            // at rate 12 give MaxQty 60 and MinQty 24.
            decimal MUnitRate = detail.GetDecimalValue<T>("MUnitRate") ?? 0;
            decimal maxQty = DigitConfigSetting.FormattingData(maxmqty * MUnitRate, DigitType.Qty);
            decimal minQty = DigitConfigSetting.FormattingData(minmqty * MUnitRate, DigitType.Qty);

            SqlDbParameters parameters = new SqlDbParameters();
            if (hasFloatUnit)
            {
                decimal maxFloatQty = 0;
                decimal minFloatQty = 0;
                decimal floatUnitRate = detail.GetDecimalValue<T>("FloatUnitRate") ?? 0;
                // A blank floating bound is derived from the base bound, so MaxQty 60 at rate 6
                // gives 10. A filled floating bound is only checked to be non-negative. Unlike
                // QtyCheck, it does not recompute FloatUnitRate.
                if (string.IsNullOrEmpty(detail.GetStringValue<T>("MaxFloatQty")) && floatUnitRate !=0)
                {
                    maxFloatQty = DigitConfigSetting.FormattingData(maxQty / floatUnitRate, DigitType.Qty);
                }
                else
                {
                    maxFloatQty = detail.GetDecimalValue<T>("MaxFloatQty") ?? 0;
                    if (maxFloatQty < 0)
                    {
                        return "浮动单位数量上限不能小于0!";
                    }
                }
                detail.SetPropertyValue("MaxFloatQty", maxFloatQty);
                detail.SetPropertyValue("MaxQty", maxQty);
                // A zero entered upper bound is stored as null rather than 0, overwriting the
                // MaxQty set just above.
                if (maxmqty == 0)
                {
                    detail.SetPropertyValue("MaxQty", null);
                }
                if (!bp.CheckNumberLength(maxFloatQty, numberType))
                {
                    return "浮动单位数量上限小数位数不能大于" + bp.GetDigitByType(numberType).ToString() + "位!";
                }
                if (!bp.CheckNumberSize(maxFloatQty, numberType))
                {
                    return "浮动单位数量上限最大值为" + bp.MaxValuePriceQty.ToString() + "!";
                }
                if (string.IsNullOrEmpty(detail.GetStringValue<T>("MinFloatQty")) && floatUnitRate != 0)
                {
                    minFloatQty = DigitConfigSetting.FormattingData(minQty / floatUnitRate, DigitType.Qty);
                }
                else
                {
                    minFloatQty = detail.GetDecimalValue<T>("MinFloatQty") ?? 0;
                    if (minFloatQty < 0)
                    {
                        return "浮动单位数量下限不能小于0!";
                    }
                }
                detail.SetPropertyValue("MinFloatQty", minFloatQty);
                detail.SetPropertyValue("MinQty", minQty);
                if (minmqty == 0)
                {
                    detail.SetPropertyValue("MinQty", null);
                }
                if (!bp.CheckNumberLength(minFloatQty, numberType))
                {
                    return "浮动单位数量下限小数位数不能大于" + bp.GetDigitByType(numberType).ToString() + "位!";
                }
                if (!bp.CheckNumberSize(minFloatQty, numberType))
                {
                    return "浮动单位数量下限最大值为" + bp.MaxValuePriceQty.ToString() + "!";
                }
                // The floating bounds are compared only when the upper one is present and
                // non-zero. A floating max of 0 therefore never conflicts with a larger floating
                // min.
                if (detail.GetDecimalValue<T>("MaxFloatQty") != null && (detail.GetDecimalValue<T>("MaxFloatQty") != 0) && maxFloatQty < minFloatQty)
                {
                    return "“浮动数量上限”必须大于等于“浮动数量下限”!";
                }
            }
            else
            {
                // Without a floating unit, both floating bounds become null and the rate 0. Base
                // bounds that work out to 0 are stored as null; non-zero ones are stored as
                // computed.
                detail.SetPropertyValue("MinFloatQty", null);
                detail.SetPropertyValue("MaxFloatQty", null);
                detail.SetPropertyValue("FloatUnitRate", 0);
                if (maxQty == 0)
                {
                    detail.SetPropertyValue("MaxQty", null);
                }
                else
                {
                    detail.SetPropertyValue("MaxQty", maxQty);
                }

                if (minQty == 0)
                {
                    detail.SetPropertyValue("MinQty", null);
                }
                else
                {
                    detail.SetPropertyValue("MinQty", minQty);
                }
                
            }

            return null;
        }

        /// <summary>
        /// 物资数量
        /// </summary>
        public void GoodsNumDetail<T>(T detail)
        {
            // Only PID, KID and Qty among these parameters appear in the cost-price query below.
            // AnyGoodsDetail builds its own parameter set.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PID", detail.GetIntValue<T>("PID"));
            parameters.Add("@KID", detail.GetIntValue<T>("KID"));
            parameters.Add("@CargoID", detail.GetIntValue<T>("CargoID"));
            parameters.Add("@ItemID", detail.GetIntValue<T>("ItemID"));
            parameters.Add("@GoodsNumber", detail.GetStringValue<T>("GoodsNumber"));
            //明细-生产日期
            parameters.Add("@ProduceDate", detail.GetStringValue<T>("ProduceDate"));
            //明细-有效期
            parameters.Add("@ValidDate", detail.GetStringValue<T>("ValidDate"));
            parameters.Add("@Qty", detail.GetStringValue<T>("Qty"));
            // For costing methods 3 and 0, the stock row is looked up: by serial number when
            // serial relation is on and the row has a Serial, otherwise from stock quantities. Any
            // other method leaves GoodsCostPrice at -1 without a lookup.
            if ((detail.GetIntValue<T>("CostingMethod") == 3 || detail.GetIntValue<T>("CostingMethod") == 0 ))
            {
                if (UserConfigSetting.serialRelation && !string.IsNullOrEmpty(detail.GetStringValue<T>("Serial")))
                {
                    AnyGoodsDetail(detail, 1);
                }
                else
                {
                    AnyGoodsDetail(detail, 2);
                }
            }
            else
            {
                detail.SetPropertyValue("GoodsCostPrice", -1);
            }
            // For these three order bill types, unless the costing method is 3, CostPrice and
            // Price come from F_GetCostingPrice for the product, warehouse and quantity. When the
            // function returns no value, CostPrice is set to 0 and Price is left as it was. For
            // method 3 on the first of these types, AnyGoodsDetail has already set both prices
            // when it found exactly one stock row.
            if (this._configInfo.billtype == ExcelType.BUYORDER_VCHTYPE_DETAIL || this._configInfo.billtype == Web.CoreModules.UI.Tools.Excel.Import.ExcelType.采购计划订单 || this._configInfo.billtype == Web.CoreModules.UI.Tools.Excel.Import.ExcelType.调拨建议订单)
            {
                if (detail.GetIntValue<T>("CostingMethod") == null || detail.GetIntValue<T>("CostingMethod") != 3)
                {
                    var count = _dbContext.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", parameters).FirstOrDefault();
                    if (count != null && count.costprice != null)
                    {
                        decimal costPrice = count.costprice;
                        detail.SetPropertyValue("CostPrice", costPrice);
                        detail.SetPropertyValue("Price", costPrice);
                    }
                    else
                    {
                        detail.SetPropertyValue("CostPrice", 0);
                    }
                }

            }

        }

        /// <summary>
        /// 自由项处理
        /// </summary>
        public string ItemInfo<T>(T detail, bool ifProcess, StringBuilder stringBuilder, string ItemInfo, bool isCombined, int itemTypeid, ExcelType ExcelType)
        {
            //如果商品设置使用自由项  ,导入时必须填写自由项
            if (ifProcess)
            {
                // isEmptyItem means a blank free-item cell is an error. It starts true, and for
                // sale orders and purchase orders the matching user setting can switch it off.
                bool isEmptyItem = true;
                if (ExcelType == Import.ExcelType.SALEORDER_VCHTYPE_DETAIL)
                {
                    isEmptyItem = !UserConfigSetting.allowsaleswithoutcheckfreeitemstosave;
                }
                if (ExcelType == Import.ExcelType.BUYORDER_VCHTYPE_DETAIL)
                {
                    isEmptyItem = !UserConfigSetting.allowpurchasewithoutcheckfreeitemstosave;
                }
                // In detail mode (IsDetail), a blank cell never counts as an error, even when the
                // settings above left isEmptyItem true. Outside detail mode the flag stays as
                // computed.
                isEmptyItem = isEmptyItem && (!this._configInfo.IsDetail || !string.IsNullOrEmpty(ItemInfo));

                if (string.IsNullOrEmpty(ItemInfo))
                {
                    if (isEmptyItem)
                    {
                        return "商品选择了自由项, 请填写自由项!";
                    }
                    // A blank cell that is allowed returns here without writing ItemID.
                    return null;
                }
                // '/' in the entered value is swapped for 'я', the separator f_split and the
                // stored combined names use. The ItemName set below reverses the swap for display.
                ItemInfo = ItemInfo.Replace('/', 'я');
                // The caller's buffer is cleared, so any text it held does not leak into this
                // query.
                stringBuilder.Length = 0;
                SqlDbParameters parameters = new SqlDbParameters();
                // For a combined free item the cell holds several values joined by '/'. Each part
                // is matched by code or name, but only among the items listed in ReferenceItemID
                // by items of this product's item type. The number of distinct rows found must
                // equal the number of parts. So "A/B" needs two rows, and a part entered twice
                // cannot reach the count.
                if (isCombined)
                {
                    stringBuilder.Append(" SELECT distinct ItemTypeid,FullName,UserCode,ItemID  ");
                    stringBuilder.Append(" FROM Bas_PType_Item D");
                    stringBuilder.Append(" INNER JOIN f_split(@values, 'я') a ");
                    if (this._configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
                    {
                        stringBuilder.Append(" ON a.a = D.UserCode ");
                    }
                    else
                    {
                        stringBuilder.Append(" ON a.a = D.FullName ");
                    }
                    stringBuilder.Append(" inner join f_split(STUFF(( SELECT  'я' +referenceitemid FROM Bas_PType_Item where itemtypeid=@itemtypeid FOR XML PATH('')), 1, 1, ''),'я')fa on d.itemid=fa.a");

                    parameters.Add("@values", ItemInfo);
                    parameters.Add("@itemtypeid", itemTypeid);

                    var result = _dbContext.Select(stringBuilder.ToString(), parameters);
                    var temps = ItemInfo.Split('я');
                    if (result == null || result.Count != temps.Length)
                    {
                        return string.Format("{0}自由项不存在!", this._configInfo.tip);
                    }
                    var dic = new Dictionary<string, ItemData>();
                    foreach (var item in result)
                    {
                        var code = item.GetValue<string>("usercode", string.Empty);
                        var name = item.GetValue<string>("fullname", string.Empty);
                        var itemid = item.GetValue<string>("itemid", string.Empty);
                        // A result row lacking code, name or id is treated the same as a value not
                        // found.
                        if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(itemid))
                        {
                            return string.Format("{0}自由项不存在!", this._configInfo.tip);
                        }

                        // Keys are lower-cased on both sides, so the user's parts match codes or
                        // names regardless of letter case.
                        var key = this._configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode ? code.ToLower() : name.ToLower();
                        dic.Add(key, new ItemData() { BaseItemID = int.Parse(itemid), valueName = name, valueUserCode = code });
                    }

                    var idbuild = new StringBuilder();
                    var namebuild = new StringBuilder();
                    // The ids and names are rebuilt in the order the user typed the parts, joined
                    // with 'я'; parts with ids 5 and 9 give "5я9". The next query needs an exact
                    // FullName and ReferenceItemID match, so only a combination stored in that
                    // same order is found.
                    foreach (var item in temps)
                    {
                        ItemData result2;
                        dic.TryGetValue(item.ToLower(), out result2);
                        if (result2 == null)
                        {
                            return string.Format("{0}自由项不存在!", this._configInfo.tip);
                        }

                        if (idbuild.Length == 0 && namebuild.Length == 0)
                        {
                            idbuild.Append(result2.BaseItemID);
                            namebuild.Append(result2.valueName);
                        }
                        else
                        {
                            idbuild.AppendFormat("я{0}", result2.BaseItemID);
                            namebuild.AppendFormat("я{0}", result2.valueName);
                        }
                    }

                    stringBuilder.Length = 0;
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    stringBuilder.Append(" WHERE FullName = @itemValueFullNameKey AND ReferenceItemID = @itemIDKey AND ItemTypeID = @ItemTypeid");
                    parameters = new SqlDbParameters();
                    parameters.Add("@itemValueFullNameKey", namebuild.ToString());
                    parameters.Add("@itemIDKey", idbuild.ToString());
                    parameters.Add("@ItemTypeid", itemTypeid);
                }
                else
                {

                    // A plain free item is a single value matched by code or by full name within
                    // the product's item type.
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    if (this._configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
                    {
                        stringBuilder.Append(" WHERE usercode = @FreeItemValue AND ItemTypeid = @ItemTypeid");
                    }
                    else
                    {
                        stringBuilder.Append(" WHERE FullName = @FreeItemValue AND ItemTypeid = @ItemTypeid");
                    }
                    parameters = new SqlDbParameters();
                    parameters.Add("@FreeItemValue", ItemInfo);
                    parameters.Add("@ItemTypeid", itemTypeid);
                }

                // Both branches end in this lookup. No row, or a row without an itemid, means the
                // entered free item does not exist for this product.
                var itemRow = _dbContext.SelectFirstRow(stringBuilder.ToString(), parameters);
                if (itemRow == null || string.IsNullOrEmpty(itemRow.GetValue<string>("itemid", string.Empty)))
                {
                    return string.Format("{0}自由项不存在!", this._configInfo.tip);
                }
                // A row whose item type differs from the product's item type is refused with a
                // mismatch message rather than as missing.
                if (itemRow.GetValue<int>("itemtypeid", 0) != itemTypeid)
                {
                    return "所填自由项与商品所选自由项不匹配!";
                }
                // ItemID and ItemName are written only after every check has passed. The stored
                // 'я' separators are turned back into '/' for display.
                detail.SetPropertyValue("ItemID", itemRow.GetValue<int>("itemid", 0));
                detail.SetPropertyValue("ItemName", itemRow.GetValue<string>("fullname", "").Replace('я', '/'));
            }
            else
            {
                // When free items are not processed for this product, any entered value is refused
                // and a blank cell gives ItemID 0.
                if (!string.IsNullOrEmpty(ItemInfo))
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }
                //导入可以为空
                detail.SetPropertyValue("ItemID", 0);
            }
            return null;
        }

        /// <summary>
        /// 商品信息
        /// </summary>
        public string PtypeUnitInfo<T>(T detail)
        {

            string MUnitInfo = detail.GetStringValue<T>("MUnitInfo");
            #region 其它信息
            StringBuilder sql = new StringBuilder(500);
            // The {0} placeholders are filled from _configInfo.munitid as a column name of
            // Bas_PType, not as a parameter. The base and default units use INNER JOINs, so a
            // product lacking either unit's assist row returns no row and is refused. The floating
            // unit uses LEFT JOINs and may be absent.
            sql.Append(@"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                p.FloatUID AS FloatUID,
                                pun.FullName AS FloatUnit,
                                puan.UnitRate AS FloatUnitRate,
                                p.BaseUnitId AS unitid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                p.{0} AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate
                            FROM dbo.Bas_PType p
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            INNER JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            INNER JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            WHERE p.PID=@PID ");
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PID", detail.GetIntValue<T>("PID"));

            var unitInfo = _dbContext.SelectFirstRow(string.Format(sql.ToString(), this._configInfo.munitid), parameters);

            if (unitInfo == null)
            {
                return "商品单位信息读取失败";
            }
            // An entered unit is looked up among this product's unit assist rows, by user code or
            // by full name as BaseInfoKey selects.
            if (!string.IsNullOrEmpty(MUnitInfo))
            {
                #region 辅助单位信息填写且辅助单位为单一单位时候
                var parameter2s = new SqlDbParameters();
                String str2 = "";
                parameter2s.Add("@PID", detail.GetIntValue<T>("PID"));

                switch (this._configInfo.BaseInfoKey)
                {
                    case BaseInfoCheckerKey.ByCode:
                        str2 = "pu.UserCode = @MUnit";
                        break;
                    case BaseInfoCheckerKey.ByFullName:
                        str2 = "pu.FullName = @MUnit";
                        break;
                }
                parameter2s.Add("@MUnit", MUnitInfo);
                var muint = _dbContext.SelectFirstRow(
                    string.Format(@"SELECT pa.*,pu.FullName AS munit FROM dbo.Bas_PType_Unit_Assist pa 
INNER JOIN Bas_PType_Unit pu ON pa.UId = pu.UId WHERE pa.PID = @PID AND {0}", str2),
                    parameter2s);
                if (muint == null)
                {
                    return string.Format("计量单位信息{0}不属于该商品", MUnitInfo);
                }
                // The unit must be enabled (isuse 1) and must not be a floating unit (ratetype 1).
                // A floating unit cannot be the entered unit.
                if (muint.GetValue<int>("isuse") != 1)
                {
                    return string.Format("计量单位信息{0}未启用，属于无效单位", MUnitInfo);
                }
                if (muint.GetValue<int>("ratetype") == 1)
                {
                    return string.Format("计量单位信息{0}是浮动单位，属于无效单位", MUnitInfo);
                }
                // MUnitRate falls back to 1 when the row has no rate. QtyCheck multiplies by this
                // value to get the base quantity.
                detail.SetPropertyValue("MUnit", muint.GetValue<string>("munit", ""));
                detail.SetPropertyValue("MUID", muint.GetValue<int>("uid", 0));
                detail.SetPropertyValue("MUnitRate", muint.GetValue<decimal>("unitrate", (decimal)1));
                #endregion
            }
            else
            {
                // With a blank unit cell, the bill's default unit from the product query is used.
                // It is refused when its id is empty.
                if (string.IsNullOrEmpty(unitInfo.GetValue<string>("muid", string.Empty)))
                {
                    return string.Format("{0}信息读取错误！", this._configInfo.munitname);
                }
                detail.SetPropertyValue("MUnit", unitInfo.GetValue<string>("munit", ""));
                detail.SetPropertyValue("MUID", unitInfo.GetValue<int>("muid", 0));
                detail.SetPropertyValue("MUnitRate", unitInfo.GetValue<decimal>("munitrate", 1));
            }
            // The base unit is written whether or not a unit was entered.
            detail.SetPropertyValue("UID", unitInfo.GetValue<int>("unitid", 0));
            detail.SetPropertyValue("Unit", unitInfo.GetValue<string>("unit", ""));
            // With no floating unit, FloatUID is -1 and FloatUnitRate 1. Whether the quantity
            // checks use the floating fields is decided separately, from the product's floatuid in
            // PtypeInfo.
            if (unitInfo.GetValue<int>("floatuid", 0) <= 0)
            {
                detail.SetPropertyValue("FloatUID", -1);
                detail.SetPropertyValue("FloatUnitRate", (decimal)1);
            }
            else
            {
                detail.SetPropertyValue("FloatUID", unitInfo.GetValue<int>("floatuid", -1));
                detail.SetPropertyValue("FloatUnitRate", unitInfo.GetValue<decimal>("floatunitrate", (decimal)1));
                detail.SetPropertyValue("FloatUnit", unitInfo.GetValue<string>("floatunit", ""));
            }
            #endregion

            #region 条码查询

            // All barcodes of the chosen unit are joined with ';'. FOR XML PATH concatenates them,
            // and STUFF removes the leading ';', so two codes C1 and C2 give "C1;C2".
            var parameter3 = new SqlDbParameters();

            parameter3.Add("@MUID", detail.GetIntValue<T>("MUID"));
            parameter3.Add("@PID", detail.GetIntValue<T>("PID"));
            var MunitRow2 = _dbContext.SelectFirstRow(
                @"  select  stuff(( SELECT ';' + EntryCode  FROM Bas_PType_EntryCode  WHERE PID = @PID AND UId = @MUID  FOR XML path('') ), 1, 1, '') AS entrycode ", parameter3);
            if (MunitRow2 != null)
            {
                detail.SetPropertyValue("MunitCode", MunitRow2.GetValue<string>("entrycode", ""));
            }

            // The reference cost price is read for the base unit (UID), not for the chosen unit.
            var parameter4 = new SqlDbParameters();

            parameter4.Add("@UID", detail.GetIntValue<T>("UID"));
            parameter4.Add("@PID", detail.GetIntValue<T>("PID"));
            var costRow = _dbContext.SelectFirstRow(
                @"SELECT ReferCostPrice FROM dbo.Bas_PType_Price WHERE   PID = @PID AND UId = @UID ", parameter4);
            if (costRow != null)
            {
                detail.SetPropertyValue("ReferCostPrice", costRow.GetValue<string>("refercostprice", ""));
            }

            #endregion

            return null;
        }


        /// <summary>
        /// 条码商品信息
        /// </summary>
        public string EntryCodePtypeUnitInfo<T>(T detail, string EntryCode)
        {

            #region 其它信息
            // This is the same product and unit query as in PtypeUnitInfo, with the same INNER
            // JOIN rule for the base and default units.
            StringBuilder sql = new StringBuilder(500);
            sql.Append(@"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                p.FloatUID AS FloatUID,
                                pun.FullName AS FloatUnit,
                                puan.UnitRate AS FloatUnitRate,
                                p.BaseUnitId AS unitid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                p.{0} AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate
                            FROM dbo.Bas_PType p
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            INNER JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            INNER JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            WHERE p.PID=@PID ");
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PID", detail.GetIntValue<T>("PID"));

            var unitInfo = _dbContext.SelectFirstRow(string.Format(sql.ToString(), this._configInfo.munitid), parameters);

            if (unitInfo == null)
            {
                return "商品单位信息读取失败";
            }

            // The chosen unit here comes from the barcode record matching this product and the
            // PTypeInfo text, not from MUnitInfo. A blank unit cell has no effect in this mode.
            var parameter2s = new SqlDbParameters();

            parameter2s.Add("@PID", detail.GetIntValue<T>("PID"));
            parameter2s.Add("@EntryCode", EntryCode);
            var muint = _dbContext.SelectFirstRow(
                @"select pa.*,pu.FullName AS munit from Bas_PType_EntryCode a left join Bas_PType_Unit pu on a.uid = pu.uid
                                left join Bas_PType_Unit_Assist pa ON pa.UId = a.UId and a.pid = pa.PID 
                                WHERE a.PID = @PID  and  EntryCode =@EntryCode ",
                parameter2s);
            // The same enabled and non-floating rules as for an entered unit apply to the
            // barcode's unit.
            if (muint == null)
            {
                return string.Format("{0}条码对应计量单位信息不属于该商品", EntryCode);
            }
            if (muint.GetValue<int>("isuse") != 1)
            {
                return string.Format("{0}条码对应计量单位信息未启用，属于无效单位", EntryCode);
            }
            if (muint.GetValue<int>("ratetype") == 1)
            {
                return string.Format("{0}条码对应计量单位信息是浮动单位，属于无效单位", EntryCode);
            }
            // MUnitRate falls back to 1 as in PtypeUnitInfo. This is the rate QtyCheck and
            // MaxOrMinQtyCheck convert with.
            detail.SetPropertyValue("MUnit", muint.GetValue<string>("munit", ""));
            detail.SetPropertyValue("MUID", muint.GetValue<int>("uid", 0));
            detail.SetPropertyValue("MUnitRate", muint.GetValue<decimal>("unitrate", (decimal)1));

            // From here on, base unit, floating unit, barcode list and reference cost are filled
            // exactly as in PtypeUnitInfo.
            detail.SetPropertyValue("UID", unitInfo.GetValue<int>("unitid", 0));
            detail.SetPropertyValue("Unit", unitInfo.GetValue<string>("unit", ""));
            if (unitInfo.GetValue<int>("floatuid", 0) <= 0)
            {
                detail.SetPropertyValue("FloatUID", -1);
                detail.SetPropertyValue("FloatUnitRate", (decimal)1);
            }
            else
            {
                detail.SetPropertyValue("FloatUID", unitInfo.GetValue<int>("floatuid", -1));
                detail.SetPropertyValue("FloatUnitRate", unitInfo.GetValue<decimal>("floatunitrate", (decimal)1));
                detail.SetPropertyValue("FloatUnit", unitInfo.GetValue<string>("floatunit", ""));
            }
            #endregion

            #region 条码查询

            // The barcode list is for the resolved unit, so it can include barcodes other than the
            // one entered.
            var parameter3 = new SqlDbParameters();

            parameter3.Add("@MUID", detail.GetIntValue<T>("MUID"));
            parameter3.Add("@PID", detail.GetIntValue<T>("PID"));
            var MunitRow2 = _dbContext.SelectFirstRow(
                @"  select  stuff(( SELECT ';' + EntryCode  FROM Bas_PType_EntryCode  WHERE PID = @PID AND UId = @MUID  FOR XML path('') ), 1, 1, '') AS entrycode ", parameter3);
            if (MunitRow2 != null)
            {
                detail.SetPropertyValue("MunitCode", MunitRow2.GetValue<string>("entrycode", ""));
            }

            // The reference cost price is again read for the base unit.
            var parameter4 = new SqlDbParameters();

            parameter4.Add("@UID", detail.GetIntValue<T>("UID"));
            parameter4.Add("@PID", detail.GetIntValue<T>("PID"));
            var costRow = _dbContext.SelectFirstRow(
                @"SELECT ReferCostPrice FROM dbo.Bas_PType_Price WHERE   PID = @PID AND UId = @UID ", parameter4);
            if (costRow != null)
            {
                detail.SetPropertyValue("ReferCostPrice", costRow.GetValue<string>("refercostprice", ""));
            }

            #endregion
            return null;
        }

        /// <summary>
        /// 物资信息
        /// </summary>
        public void AnyGoodsDetail<T>(T detail, int type)
        {
            // Type 1 matches serial-number records against the 'я'-separated Serial list. Type 2
            // reads stock-quantity records with a non-zero quantity. Both are limited to the row's
            // product and warehouse.
            string sql = "";
            if (type == 1)
            {
                sql = "select  distinct m.CargoID,m.KID,m.GoodsNumber,m.CostPrice,m.ItemID,m.ProduceDate,m.ValidDate,pt.fullname as itemname from Main_CruPtypeSerial m  left join Bas_PType_Item pt on m.ItemID=pt.ItemID\r\n  inner join f_split(@Serial,'я') f on m.Serial=f.a where m.PID=@pid and m.kid=@kid ";
            }
            else
            {
                sql = " SELECT  distinct m.CargoID,m.KID,m.GoodsNumber,m.CostPrice,m.ItemID,m.ProduceDate,m.ValidDate,pt.fullname as itemname FROM dbo.Main_GoodsStocks_Qty m  left join Bas_PType_Item pt on m.ItemID=pt.ItemID\r\n WHERE m.PID = @PID AND m.KID = @KID  and m.qty!= 0";
            }

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PID", detail.GetIntValue<T>("PID"));
            parameters.Add("@KID", detail.GetIntValue<T>("KID"));
            //先序列号 再批号 仓位 生产和有效
            parameters.Add("@Serial", detail.GetStringValue<T>("Serial"));
            //明细-仓位
            if (detail.GetIntValue<T>("CargoID") > 0)
            {
                parameters.Add("@CargoID", detail.GetIntValue<T>("CargoID"));
                sql += " AND CargoID=@CargoID ";
            }
            if (detail.GetIntValue<T>("ItemID") > 0)
            {
                parameters.Add("@ItemID", detail.GetIntValue<T>("ItemID"));
                sql += "AND m.ItemID = @ItemID";
            }

            //明细-批号
            if (!string.IsNullOrEmpty(detail.GetStringValue<T>("GoodsNumber")))
            {
                parameters.Add("@GoodsNumber", detail.GetStringValue<T>("GoodsNumber"));
                sql += "   AND GoodsNumber = @GoodsNumber";
            }
            //明细-生产日期
            if (!string.IsNullOrEmpty(detail.GetStringValue<T>("ProduceDate")))
            {
                parameters.Add("@ProduceDate", detail.GetStringValue<T>("ProduceDate"));
                sql += "  AND ProduceDate = @ProduceDate";
            }
            //明细-有效期
            if (!string.IsNullOrEmpty(detail.GetStringValue<T>("ValidDate")))
            {
                parameters.Add("@ValidDate", detail.GetStringValue<T>("ValidDate"));
                sql += " AND ValidDate = @ValidDate";
            }
            parameters.Add("@Qty", detail.GetStringValue<T>("Qty"));

            var data = this._dbContext.Select(sql, parameters);

            // Only a single matching stock row is used. Zero or several matches leave the batch
            // fields as entered and set GoodsCostPrice to -1.
            if (data != null && data.Count == 1)
            {
                // GoodsCostPrice takes the stock cost only under costing method 3. Otherwise it is
                // -1, even though a row was found.
                var costprice = data[0].GetValue<decimal>("costprice", -1);
                if (detail.GetIntValue<T>("CostingMethod") == 3)
                {
                    detail.SetPropertyValue("GoodsCostPrice", costprice);
                }
                else
                {
                    detail.SetPropertyValue("GoodsCostPrice", -1);
                }
                // SetProperty fills only the fields the row left blank, so entered values are
                // never overwritten.
                this.SetProperty(detail, data[0]);
                //采购订单 要按仓位及成本价格 允许为 0
                if (this._configInfo.billtype == ExcelType.BUYORDER_VCHTYPE_DETAIL || this._configInfo.billtype == ExcelType.采购计划订单 || this._configInfo.billtype == ExcelType.调拨建议订单 || this._configInfo.billtype == ExcelType.订单盘点处理)
                {
                    detail.SetPropertyValue("CostPrice", costprice);
                    detail.SetPropertyValue("Price", costprice);
                }
            }
            else
            {
                detail.SetPropertyValue("GoodsCostPrice", -1);
            }
        }

        /// <summary>
        /// 对物资列表属性赋值处理
        /// </summary>
        public void SetProperty<T>(T detail, IHashObject data)
        {
            // CargoID is taken from stock only when the cargo cell was blank.
            if (string.IsNullOrEmpty(detail.GetStringValue<T>("CargoInfo")))
            {
                detail.SetPropertyValue("CargoID", data.GetValue<int>("cargoid"));
            }

            // A free item is taken from stock only when the row has none and the stock row has
            // one, with 'я' turned back into '/' in the name.
            if (detail.GetIntValue<T>("ItemID") <= 0 && data.GetValue<int>("itemid", 0) > 0)
            {
                //处理自由项
                detail.SetPropertyValue("ItemID", data.GetValue<int>("itemid", 0));
                detail.SetPropertyValue("ItemName", data.GetValue<string>("itemname").Replace('я', '/'));
            }

            // Batch number, production date and valid date are each copied only when the row left
            // them blank.
            if (string.IsNullOrEmpty(detail.GetStringValue<T>("GoodsNumber")))
            {
                detail.SetPropertyValue("GoodsNumber", data.GetValue<string>("goodsnumber"));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue<T>("ProduceDate")))
            {
                detail.SetPropertyValue("ProduceDate", data.GetValue<string>("producedate"));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue<T>("ValidDate")))
            {
                detail.SetPropertyValue("ValidDate", data.GetValue<string>("validdate"));
            }
        }

        /// <summary>
        /// The field is static, so a single list is shared by every instance and every import in
        /// the process.
        /// </summary>
        public static List<string> serialList = new List<string>();

        /// <summary>
        /// PtypeInfo uses this as the predicate of checkService.Any. It is true for the entry equal
        /// to the current bill type's int value.
        /// </summary>
        private bool IsBillType<T>(int item)
        {
            return item == (int)this._configInfo.billtype;
        }
    }
}
#pragma warning restore
