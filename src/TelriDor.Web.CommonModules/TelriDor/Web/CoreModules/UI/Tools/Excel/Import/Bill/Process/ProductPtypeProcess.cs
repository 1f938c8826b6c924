/*
 * Validates one imported bill detail row against the product catalogue and fills the row's
 * resolved fields in place. PtypeInfo resolves the product, then calls ItemInfo for the free item,
 * PtypeUnitInfo or EntryCodePtypeUnitInfo for units, and QtyCheck for quantities, and it stops at
 * the first error message. Each step reads values that earlier steps wrote into the row, so
 * QtyCheck needs the MUnitRate and FloatUnitRate that the unit step sets. GoodsNumDetail,
 * AnyGoodsDetail and SetProperty form a separate path: they look up one matching stock batch or
 * serial record and copy its cost price and batch fields into the row. Errors come back as message
 * strings or Result objects, not exceptions, and null means the row passed.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.VipModules.Core.Common.Domain;
using NPOI.SS.UserModel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// The db context and config come from the base Process. Every method reads and writes the
    /// detail row passed in as T through the GetStringValue, GetIntValue, GetDecimalValue and
    /// SetPropertyValue helpers.
    /// </summary>
    public class ProductPtypeProcess : Process
    {

        public ProductPtypeProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {

        }

        /// <summary>
        /// 验证产成品/物料信息 (named by DesignaTion): the row's product (PTypeInfo), a leaf among the
        /// products the operator may see, refused where it is a service product on an import that
        /// takes none or a combination product; then its free item (ItemInfo), its unit (MUnitInfo,
        /// or the barcode's unit when the import matches by barcode) and its quantity. A material
        /// row names its finished product (PID, quantity, production type), which the task imports
        /// compare with afterwards; the product row names none. null when the row passes.
        /// </summary>
        public Result PtypeInfo<T>(T detail, long productPid = 0, decimal? productQty = null, int selfMadeType = 0)
        {
            string ptypeInfo = detail.GetStringValue("PTypeInfo");
            if (string.IsNullOrEmpty(ptypeInfo))
            {
                return new Result(_configInfo.DesignaTion + "信息不能为空!", -1);
            }
            // SelectPtypes matches the cell text against products. More than one hit means the
            // text is ambiguous, for instance two products sharing a name when matching by name,
            // so the row is refused instead of taking one of them.
            var ptypes = SelectPtypes(ptypeInfo);
            if (ptypes.Count > 1)
            {
                return new Result("按名称匹配导入情况下：" + _configInfo.DesignaTion + "信息存在重复名称，无法匹配一个具体的信息，请选择按编号匹配！", -1);
            }
            var ptype = ptypes.FirstOrDefault();
            if (ptype == null)
            {
                return new Result(_configInfo.tip + _configInfo.DesignaTion + "信息不存在或者不在权限范围内！", -1);
            }
            // sonnum counts child entries. A product with any children is a category node, not
            // something a bill line can carry, so only leaves pass.
            if (ptype.GetValue<int>("sonnum", 0) > 0)
            {
                return new Result("不能导入父类" + _configInfo.DesignaTion + "！", -1);
            }
            SetPtype(detail, ptype);
            string pid = ptype.GetValue("pid", string.Empty);
            int itemTypeid = ptype.GetValue<int>("itemtypeid", 0);
            bool isCombined = ptype.GetValue<int>("iscombined", 0) == 1;
            // Free items are resolved only when the user setting enables them and the product has
            // a free-item type (itemtypeid > 0); otherwise ItemInfo writes ItemID 0. This runs
            // before the service and combination checks, so a bad free item is reported first,
            // even on a product those checks would refuse.
            string msg = ItemInfo(detail, UserConfigSetting.IsFreeItem && itemTypeid > 0, new StringBuilder(500), detail.GetStringValue("ItemInfo"), isCombined, itemTypeid, _configInfo.billtype);
            if (msg != null)
            {
                return new Result(msg, -1);
            }
            // Service products are refused only when this import's config turns on ischeckservice,
            // but combination products are refused on every import.
            if (ptype.GetValue<int>("isservice", 0) == 1 && _configInfo.ischeckservice)
            {
                return new Result(_configInfo.DesignaTion + "导入不支持服务商品", -1);
            }
            if (ptype.GetValue<int>("iscombinationproduct", 0) == 1)
            {
                return new Result(_configInfo.DesignaTion + "导入不支持组合品商品", -1);
            }
            // In barcode mode the same PTypeInfo text is passed on as the barcode, so the
            // measuring unit comes from that barcode's row instead of the MUnitInfo cell.
            msg = _configInfo.Bybtypeentrycode ? EntryCodePtypeUnitInfo(detail, ptypeInfo) : PtypeUnitInfo(detail);
            if (msg != null)
            {
                return new Result(msg, -1);
            }
            // hasFloatUnit follows the product's own floatuid. A product with a float unit gets
            // its float quantity worked out; any other product gets FloatQty and FloatUnitRate
            // cleared to 0.
            int floatUid = ptype.GetValue<int>("floatuid", 0);
            msg = QtyCheck(detail, floatUid > 0, pid, floatUid);
            return msg == null ? null : new Result(msg, -1);
        }


        #region 验证数量和单价方法
        /// <summary>
        /// Checks the entered quantity and derives the other one from MUnitRate. The
        /// finished-product row of a PACKET_VCHTYPE_DETAIL bill enters Qty and gets MQty = Qty /
        /// rate; every other row enters MQty and gets Qty = MQty × rate. It then derives or clears
        /// the float-unit quantity. MUnitRate must already be on the row, so this runs after the
        /// unit step. It returns null on success, otherwise the message text.
        /// </summary>
        private string QtyCheck<T>(T detail, bool hasFloatUnit, string pid, int uid, int roundQty = 0)
        {
            CalculationProcess.NumberType enumNumType = CalculationProcess.NumberType.Qty;
            CalculationProcess process = new CalculationProcess(_dbContext, _configInfo);
            // Accepts an optional minus sign, digits and at most one decimal point: "12", "12.5"
            // and "12." match, while ".5" and "1e3" do not. Negative numbers pass here and are
            // refused by the greater-than-zero check that follows.
            string regNum = @"^-?\d+\.?\d*$";
            #region 基本单位数量
            decimal munitRate = detail.GetDecimalValue("MUnitRate") ?? 0;
            decimal qty = new decimal();
            // Only the finished-product row of PACKET_VCHTYPE_DETAIL takes its quantity from the
            // Qty cell (the "加工数量" in its messages). Every other row uses MQty in the branch
            // below.
            if ((int)_configInfo.billtype == (int)ExcelType.PACKET_VCHTYPE_DETAIL && _configInfo.DesignaTion == "产成品")
            {
                if (string.IsNullOrEmpty(detail.GetStringValue("Qty")) && _configInfo.DesignaTion != "产成品")
                {
                    return null;
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("Qty")))
                {
                    return "请填写“加工数量”!";
                }
                if (!Regex.IsMatch(detail.GetStringValue("Qty"), regNum))
                {
                    return "“加工数量”必须为数字类型！";
                }
                qty = detail.GetDecimalValue("Qty") ?? 0;
                if (qty <= 0)
                {
                    return "“加工数量”必须大于零!";
                }
                // Both limits come from CalculationProcess: decimal places from the Qty digit
                // setting, and size from MaxValuePriceQty, the same figures the messages report.
                if (!process.CheckNumberLength(qty, enumNumType, 0))
                {
                    return "加工数量小数位数不能大于" + process.GetDigitByType(enumNumType) + "位!";
                }
                if (!process.CheckNumberSize(qty, enumNumType))
                {
                    return "加工数量最大值为" + process.MaxValuePriceQty + "!";
                }
                decimal mqty = new decimal();
                // Example: Qty 24 with MUnitRate 12 gives MQty 2, rounded by the Qty digit setting
                // before it is stored.
                mqty = DigitConfigSetting.FormattingData(qty / munitRate, DigitType.Qty);
                detail.SetPropertyValue("MQty", mqty);
            }
            else
            {
                // A blank quantity is allowed only on rows whose designation is not 产成品. Those
                // rows return here at once, before Qty or any float field is written.
                if (string.IsNullOrEmpty(detail.GetStringValue("MQty")) && _configInfo.DesignaTion != "产成品")
                {
                    return null;
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("MQty")))
                {
                    return "请填写“" + _configInfo.DesignaTion + "数量”!";
                }
                if (!Regex.IsMatch(detail.GetStringValue("MQty"), regNum))
                {
                    return "“" + _configInfo.DesignaTion + "数量”必须为数字类型！";
                }
                decimal mqty = detail.GetDecimalValue("MQty") ?? 0;
                if (mqty <= 0)
                {
                    return "“" + _configInfo.DesignaTion + "数量”必须大于零!";
                }
                if (!process.CheckNumberLength(mqty, enumNumType, 0))
                {
                    return _configInfo.DesignaTion + "数量小数位数不能大于" + process.GetDigitByType(enumNumType) + "位!";
                }
                if (!process.CheckNumberSize(mqty, enumNumType))
                {
                    return _configInfo.DesignaTion + "数量最大值为" + process.MaxValuePriceQty + "!";
                }
                // Example: MQty 3 with MUnitRate 12 gives Qty 36, rounded by the Qty digit
                // setting.
                qty = DigitConfigSetting.FormattingData(mqty * munitRate, DigitType.Qty);
            }
            #endregion

            SqlDbParameters param = new SqlDbParameters();

            if (hasFloatUnit)
            {
                decimal floatQty = new decimal();

                #region 浮动单位数量
                // FloatUnitRate was written by the unit step: the product's float unit rate, or 1
                // when the product has no float unit.
                decimal floatUnitRate = detail.GetDecimalValue("FloatUnitRate") ?? 0;
                // With no FloatQty given, it is derived from the rate; for example, Qty 36 at rate
                // 6 gives 6. A zero rate skips the division and leaves FloatQty 0.
                if (string.IsNullOrEmpty(detail.GetStringValue("FloatQty")))
                {
                    if (floatUnitRate != 0)
                    {
                        floatQty = DigitConfigSetting.FormattingData(qty / floatUnitRate, DigitType.Qty);
                    }
                }
                else
                {
                    floatQty = detail.GetDecimalValue("FloatQty") ?? 0;
                    if (floatQty < 0)
                    {
                        return _configInfo.DesignaTion + "浮动单位数量不能小于0!";
                    }
                    // When FloatQty is given, the rate is worked back from it instead (Qty 36 and
                    // FloatQty 4 give 9) and replaces FloatUnitRate on the row. munitRate is
                    // reused here to hold that float rate, and a FloatQty of 0 stores rate 0.
                    if (floatQty == 0)
                    {
                        munitRate = 0;
                    }
                    else
                    {
                        munitRate = DigitConfigSetting.FormattingData(qty / floatQty, DigitType.TranslateRate);
                    }

                    detail.SetPropertyValue("FloatUnitRate", munitRate);
                }
                // Qty and FloatQty are written before their digit and size checks, so a row that
                // fails those checks still carries the values.
                detail.SetPropertyValue("Qty", qty);
                detail.SetPropertyValue("FloatQty", floatQty);
                if (!process.CheckNumberLength(floatQty, enumNumType, 0))
                {
                    return _configInfo.DesignaTion + "浮动单位数量小数位数不能大于" + process.GetDigitByType(enumNumType) + "位!";
                }
                if (!process.CheckNumberSize(floatQty, enumNumType))
                {
                    return _configInfo.DesignaTion + "浮动单位数量最大值为" + process.MaxValuePriceQty + "!";
                }
                #endregion
            }
            else
            {
                // Without a float unit, both float fields are zeroed. This overrides the
                // FloatUnitRate of 1 that the unit step writes for such products.
                detail.SetPropertyValue("FloatQty", 0);
                detail.SetPropertyValue("FloatUnitRate", 0);
                detail.SetPropertyValue("Qty", qty);
            }
            return null;

        }
        #endregion

        #region 查该商品对应的序列号
        /// <summary>
        /// 查询商品明细
        /// </summary>
        public void GoodsNumDetail<T>(T detail)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@PID", detail.GetIntValue("PID"));
            param.Add("@KID", detail.GetIntValue("KID"));
            param.Add("@CargoID", detail.GetIntValue("CargoID"));
            param.Add("@ItemID", detail.GetIntValue("ItemID"));
            param.Add("@GoodsNumber", detail.GetStringValue("GoodsNumber"));
            param.Add("@ProduceDate", detail.GetStringValue("ProduceDate"));
            param.Add("@ValidDate", detail.GetStringValue("ValidDate"));
            param.Add("@Qty", detail.GetStringValue("Qty"));
            // The batch lookup runs only for the CostContribute and LastPurchasePrice costing
            // methods. If the serial-relation setting is on and a Serial cell is filled, serial
            // records are matched (type 1); otherwise stock batches with non-zero quantity are
            // matched (type 2). Every other costing method only marks GoodsCostPrice -1.
            if (detail.GetIntValue("CostingMethod") == (int)CostingMethod.CostContribute || detail.GetIntValue("CostingMethod") == (int)CostingMethod.LastPurchasePrice)
            {
                if (UserConfigSetting.serialRelation == true && !string.IsNullOrEmpty(detail.GetStringValue("Serial")))
                {
                    AnyGoodsDetail(detail, 1);
                }
                else {
                    AnyGoodsDetail(detail, 2);
                }
            }
            else
            {
                detail.SetPropertyValue("GoodsCostPrice", -1);
            }
        }
        #endregion

        #region 自由项
        /// <summary>
        /// 提取自由项
        /// </summary>
        /// <param name="ItemInfo">自由项名称/itemUsercode</param>
        public string ItemInfo<T>(T detail, bool ifProcess, StringBuilder stringBuilder, string ItemInfo, bool isCombined, int itemTypeid, ExcelType ExcelType)
        {
            // ifProcess false means no free item applies to this product, so ItemID is set to 0 in
            // the else branch below.
            if (ifProcess)
            {
                bool ifMust = true;
                // A blank free item is an error except on IsDetail configs. On those configs the
                // method returns null and leaves ItemID as it was.
                ifMust = (!this._configInfo.IsDetail) || !string.IsNullOrEmpty(ItemInfo);
                if (string.IsNullOrEmpty(ItemInfo))
                {
                    if (ifMust)
                        return _configInfo.DesignaTion + "选择了自由项, 请填写自由项!";
                    else
                        return null;
                }
                // Slashes separate several free-item values. They become 'я', which is the
                // separator f_split splits on and which joins the parts in the stored combined
                // names and reference ids.
                ItemInfo = ItemInfo.Replace('/', 'я');
                // The caller's builder is cleared and reused to hold the SQL text for whichever
                // query follows.
                stringBuilder.Length = 0;
                SqlDbParameters parm = new SqlDbParameters();

                IHashObject freeItemObject;
                // A combined free item is built from several part items. Each part is looked up by
                // code or name first; then the query finds the combined item whose name and
                // ReferenceItemID are the parts joined in the order given.
                if(isCombined)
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
                    parm.Add("@values", ItemInfo);
                    IHashObjectList hashObjectList = this._dbContext.Select(stringBuilder.ToString(), parm);
                    string[] queryValues = ItemInfo.Split('я');
                    // Each part must match exactly one row. A repeated part ("A/A" gives two parts
                    // but one distinct row) or a missing part fails this count.
                    if (hashObjectList == null || hashObjectList.Count != queryValues.Length)
                    {
                        return string.Format("{0}{1}自由项不存在!", this._configInfo.tip, this._configInfo.DesignaTion);
                    }

                    Dictionary<string, ItemData> maps = new Dictionary<string, ItemData>();
                    foreach (IHashObject items in hashObjectList)
                    {
                        var usercode = items.GetValue<string>("usercode", string.Empty);
                        var fullname = items.GetValue<string>("fullname", string.Empty);
                        var itemid = items.GetValue<string>("itemid", string.Empty);
                        if (string.IsNullOrEmpty(usercode) || string.IsNullOrEmpty(fullname) || string.IsNullOrEmpty(itemid))
                        {
                            return string.Format("{0}{1}自由项不存在!", this._configInfo.tip, this._configInfo.DesignaTion);
                        }
                        // Keys are lower-cased here and when the parts are looked up below, so
                        // matching a part to its row ignores case on the C# side.
                        string key = this._configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode? usercode.ToLower() : fullname.ToLower();
                        var item = new ItemData()
                        {
                            BaseItemID = int.Parse(itemid),
                            valueName = fullname,
                            valueUserCode = usercode
                        };
                        maps.Add(key, item);
                    }
                    StringBuilder itemids = new StringBuilder(), itemnames = new StringBuilder();
                    // Walking queryValues rather than the result rows keeps the user's order. For
                    // example, parts resolving to ItemIDs 3 and 7 give "3я7", and their names are
                    // joined the same way.
                    foreach (string s in queryValues)
                    {
                        ItemData findItem;
                        maps.TryGetValue(s.ToLower(), out findItem);
                        if (findItem == null)
                            return string.Format("{0}{1}自由项不存在!", this._configInfo.tip, this._configInfo.DesignaTion);
                        if (itemids.Length == 0 && itemnames.Length == 0)
                        {
                            itemids.Append(findItem.BaseItemID);
                            itemnames.Append(findItem.valueName);
                        }
                        else
                        {
                            itemids.AppendFormat("я{0}", findItem.BaseItemID);
                            itemnames.AppendFormat("я{0}", findItem.valueName);
                        }

                    }
                    stringBuilder.Length = 0;

                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    // ReferenceItemID is compared as the joined id text, so the same parts entered
                    // in another order find no combined item.
                    stringBuilder.Append(" WHERE FullName = @itemValueFullNameKey AND ReferenceItemID = @itemIDKey AND ItemTypeID = @ItemTypeid");
                    parm = new SqlDbParameters();
                    parm.Add("@itemValueFullNameKey", itemnames.ToString());
                    parm.Add("@itemIDKey", itemids.ToString());
                    parm.Add("@ItemTypeid", itemTypeid);
                }
                else
                {
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    // A single free item is matched by user code or by full name, following the
                    // import's key setting, and only within the product's item type.
                    if (this._configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
                    {    
                        stringBuilder.Append(" WHERE usercode = @FreeItemValue AND ItemTypeid = @ItemTypeid");
                    }
                    else
                    {
                        stringBuilder.Append(" WHERE FullName = @FreeItemValue AND ItemTypeid = @ItemTypeid");
                    }
                    parm = new SqlDbParameters();
                    parm.Add("@FreeItemValue", ItemInfo);
                    parm.Add("@ItemTypeid", itemTypeid);
                }
                
                 // Both branches end in this one lookup. No row, or a row without an itemid, means
                 // the free item does not exist for this product.
                 freeItemObject = this._dbContext.SelectFirstRow(stringBuilder.ToString(), parm);
                if (freeItemObject == null || string.IsNullOrEmpty(freeItemObject.GetValue<string>("itemid", string.Empty)))
                {                  
                    return string.Format("{0}{1}自由项不存在!", this._configInfo.tip, this._configInfo.DesignaTion);
                }
                if (freeItemObject.GetValue<int>("itemtypeid", 0) != itemTypeid)
                {
                    return string.Format("所填自由项与{0}所选自由项不匹配!", _configInfo.DesignaTion);
                }
                detail.SetPropertyValue("ItemID", freeItemObject.GetValue<int>("itemid", 0));
                // 'я' is turned back into '/' so the stored name shows in the slash-separated form
                // the cell uses.
                detail.SetPropertyValue("ItemName", freeItemObject.GetValue<string>("fullname", "").Replace('я', '/'));
            }
            else
            {
                detail.SetPropertyValue("ItemID", 0); //另外，如果该单据不用部位的话，直接就是0。
            }
            return null;
        }
        #endregion

        #region 商品单位信息查计量单位

        /// <summary>
        /// 商品/物料单位信息
        /// </summary>
        /// <param name="detail">明细实体</param>
        /// <returns>错误信息，如果正常返回空值</returns>
        public string PtypeUnitInfo<T>(T detail)
        {
            #region 单位

            var MUnitInfo = detail.GetStringValue("MUnitInfo");
            StringBuilder sb = new StringBuilder(500);
            // {0} is filled with _configInfo.munitid, the product column holding the unit this
            // import defaults to. The base unit, the default unit and their assist rows are inner
            // joins, so if any is missing no row comes back and the method fails. The float unit
            // uses left joins, so products without one still return a row.
            sb.Append(@"SELECT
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
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@PID", detail.GetIntValue("PID"));
            IHashObject unitRowObject = _dbContext.SelectFirstRow(string.Format(sb.ToString(), _configInfo.munitid), parm);
            if (unitRowObject == null)
                return _configInfo.DesignaTion + "单位信息读取失败";

            #endregion
            #region 计量单位信息
            // A unit named in MUnitInfo overrides the default. It must be one of this product's
            // own assist units, be in use (isuse 1) and not be a float unit.
            if (!string.IsNullOrEmpty(MUnitInfo))
            {
                SqlDbParameters p = new SqlDbParameters();
                string where = "";
                p.Add("@PID", detail.GetIntValue("PID"));
                // Only ByCode and ByFullName set the match condition; the unit is compared by user
                // code or by full name accordingly.
                switch (_configInfo.BaseInfoKey)
                {
                    case BaseInfoCheckerKey.ByCode:
                        where = "pu.UserCode = @MUnit";
                        break;
                    case BaseInfoCheckerKey.ByFullName:
                        where = "pu.FullName = @MUnit";
                        break;
                }
                p.Add("@MUnit", MUnitInfo);
                IHashObject munitRowObject = _dbContext.SelectFirstRow(string.Format(@"SELECT pa.*,pu.FullName AS munit FROM dbo.Bas_PType_Unit_Assist pa 
INNER JOIN Bas_PType_Unit pu ON pa.UId = pu.UId WHERE pa.PID = @PID AND {0}", where), p);
                if (munitRowObject == null)
                    return string.Format("计量单位信息{0}不属于该{1}", MUnitInfo, _configInfo.DesignaTion);
                if (munitRowObject.GetValue<int>("isuse") != 1)
                    return string.Format("{0}计量单位信息{1}未启用，属于无效单位", _configInfo.DesignaTion, MUnitInfo);
                if (munitRowObject.GetValue<int>("ratetype") == (int)RateType.FloatUnit)
                    return string.Format("{0}计量单位信息{1}是浮动单位，属于无效单位", _configInfo.DesignaTion, MUnitInfo);

                detail.SetPropertyValue("MUnit", munitRowObject.GetValue<string>("munit", ""));
                detail.SetPropertyValue("MUID", munitRowObject.GetValue<int>("uid", 0));
                // unitrate defaults to 1 when absent, which leaves quantities unscaled between
                // MQty and Qty.
                detail.SetPropertyValue("MUnitRate", munitRowObject.GetValue<decimal>("unitrate", 1));
            }
            else
            {
                // With no unit named, the default unit from the first query is used. A missing
                // muid there is reported as a read error under the config's unit name.
                if (string.IsNullOrEmpty(unitRowObject.GetValue<string>("muid", string.Empty)))
                    return string.Format("{0}{1}信息读取错误！", _configInfo.DesignaTion, _configInfo.munitname);
                detail.SetPropertyValue("MUnit", unitRowObject.GetValue<string>("munit", ""));
                detail.SetPropertyValue("MUID", unitRowObject.GetValue<int>("muid", 0));
                detail.SetPropertyValue("MUnitRate", unitRowObject.GetValue<decimal>("munitrate", 1));

            }

            #endregion

            #region 单位信息设置
            detail.SetPropertyValue("UID", unitRowObject.GetValue<int>("unitid", 0));
            detail.SetPropertyValue("Unit", unitRowObject.GetValue<string>("unit", ""));

            // FloatUID -1 with FloatUnitRate 1 marks a product without a float unit, and FloatUnit
            // is left untouched in that case.
            if (unitRowObject.GetValue<int>("floatuid", 0) <= 0)
            {
                detail.SetPropertyValue("FloatUID", -1);
                detail.SetPropertyValue("FloatUnitRate", 1);
            }
            else
            {
                detail.SetPropertyValue("FloatUID", unitRowObject.GetValue<int>("floatuid", -1));
                detail.SetPropertyValue("FloatUnitRate", unitRowObject.GetValue<decimal>("floatunitrate", 1));
                detail.SetPropertyValue("FloatUnit", unitRowObject.GetValue<string>("floatunit", ""));
            }
            #endregion

            #region 单位条码
            // Reads the MUID written above, so this must follow the unit section. Every barcode of
            // that unit is joined with ';' and the leading separator is stripped, so codes 111 and
            // 222 give "111;222".
            SqlDbParameters p1 = new SqlDbParameters();
            p1.Add("@MUID", detail.GetIntValue("MUID"));
            p1.Add("@PID", detail.GetIntValue("PID"));
            var unitCode = _dbContext.SelectFirstRow(@"  select  stuff(( SELECT ';' + EntryCode  FROM Bas_PType_EntryCode  WHERE PID = @PID AND UId = @MUID  FOR XML path('') ), 1, 1, '') AS entrycode ", p1);
            if (unitCode != null)
            {
                detail.SetPropertyValue("MunitCode", unitCode.GetValue<string>("entrycode", ""));
            }
            #endregion

            #region 参考成本价
            // The reference cost price is looked up for the base unit UID, not the measuring unit,
            // and stored as text. With no price row, the field is left as it was.
            SqlDbParameters p2 = new SqlDbParameters();
            p2.Add("@UID", detail.GetIntValue("UID"));     
            p2.Add("@PID", detail.GetIntValue("PID"));
            var itemReferSetInfo = _dbContext.SelectFirstRow("SELECT ReferCostPrice FROM dbo.Bas_PType_Price WHERE   PID = @PID AND UId = @UID ", p2);
            if (itemReferSetInfo != null)
            {
                detail.SetPropertyValue("ReferCostPrice", itemReferSetInfo.GetValue<string>("refercostprice", ""));
            }

            #endregion
            return null;
        }
        /// <summary>
        /// Works like PtypeUnitInfo, except that the measuring unit comes from the barcode: the
        /// Bas_PType_EntryCode row with this PID and code supplies the unit, which must be in use
        /// and not a float unit. The base unit, float unit, barcode list and reference price steps
        /// then run the same way, and the method returns null on success.
        /// </summary>
        public string EntryCodePtypeUnitInfo<T>(T detail,string EntryCode)
        {
            #region 单位

            StringBuilder sb = new StringBuilder(500);
            sb.Append(@"SELECT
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
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@PID", detail.GetIntValue("PID"));
            IHashObject unitRowObject = _dbContext.SelectFirstRow(string.Format(sb.ToString(), _configInfo.munitid), parm);
            if (unitRowObject == null)
                return _configInfo.DesignaTion + "单位信息读取失败";

            #endregion
            #region 条码
            SqlDbParameters p = new SqlDbParameters();           
            p.Add("@PID", detail.GetIntValue("PID"));
            p.Add("@EntryCode", EntryCode);
            IHashObject munitRowObject = _dbContext.SelectFirstRow(@"select pa.*,pu.FullName AS munit from Bas_PType_EntryCode a left join Bas_PType_Unit pu on a.uid = pu.uid
                                left join Bas_PType_Unit_Assist pa ON pa.UId = a.UId and a.pid = pa.PID 
                                WHERE a.PID = @PID  and  EntryCode =@EntryCode ", p);
            // If no barcode row exists for this product, the code is unknown or belongs to another
            // product, and the row is refused.
            if (munitRowObject == null)
                return string.Format("{0}条码对应计量单位信息不属于该{1}",EntryCode,_configInfo.DesignaTion);
            if (munitRowObject.GetValue<int>("isuse") != 1)
                return string.Format("{0}{1}条码对应计量单位信息未启用，属于无效单位", _configInfo.DesignaTion,EntryCode);
            if (munitRowObject.GetValue<int>("ratetype") == (int)RateType.FloatUnit)
                return string.Format("{0}{1}条码对应计量单位信息是浮动单位，属于无效单位", _configInfo.DesignaTion, EntryCode);

            detail.SetPropertyValue("MUnit", munitRowObject.GetValue<string>("munit", ""));
            detail.SetPropertyValue("MUID", munitRowObject.GetValue<int>("uid", 0));
            detail.SetPropertyValue("MUnitRate", munitRowObject.GetValue<decimal>("unitrate", 1));            
            #endregion

            #region 单位信息设置
            detail.SetPropertyValue("UID", unitRowObject.GetValue<int>("unitid", 0));
            detail.SetPropertyValue("Unit", unitRowObject.GetValue<string>("unit", ""));

            if (unitRowObject.GetValue<int>("floatuid", 0) <= 0)
            {
                detail.SetPropertyValue("FloatUID", -1);
                detail.SetPropertyValue("FloatUnitRate", 1);
            }
            else
            {
                detail.SetPropertyValue("FloatUID", unitRowObject.GetValue<int>("floatuid", -1));
                detail.SetPropertyValue("FloatUnitRate", unitRowObject.GetValue<decimal>("floatunitrate", 1));
                detail.SetPropertyValue("FloatUnit", unitRowObject.GetValue<string>("floatunit", ""));
            }
            #endregion

            #region 单位条码
            SqlDbParameters p1 = new SqlDbParameters();
            p1.Add("@MUID", detail.GetIntValue("MUID"));
            p1.Add("@PID", detail.GetIntValue("PID"));
            var unitCode = _dbContext.SelectFirstRow(@"  select  stuff(( SELECT ';' + EntryCode  FROM Bas_PType_EntryCode  WHERE PID = @PID AND UId = @MUID  FOR XML path('') ), 1, 1, '') AS entrycode ", p1);
            if (unitCode != null)
            {
                detail.SetPropertyValue("MunitCode", unitCode.GetValue<string>("entrycode", ""));
            }
            #endregion

            #region 参考成本价
            SqlDbParameters p2 = new SqlDbParameters();
            p2.Add("@UID", detail.GetIntValue("UID"));     
            p2.Add("@PID", detail.GetIntValue("PID"));
            var itemReferSetInfo = _dbContext.SelectFirstRow("SELECT ReferCostPrice FROM dbo.Bas_PType_Price WHERE   PID = @PID AND UId = @UID ", p2);
            if (itemReferSetInfo != null)
            {
                detail.SetPropertyValue("ReferCostPrice", itemReferSetInfo.GetValue<string>("refercostprice", ""));
            }

            #endregion
            return null;
        }

        #endregion
        public static  List<string> serialList = new List<string>();
        #region 序列号匹配附值
        /// <summary>
        /// Type 1 matches Main_CruPtypeSerial records whose Serial is in the 'я'-separated Serial
        /// cell; type 2 matches Main_GoodsStocks_Qty batches with non-zero quantity. Both are
        /// limited to the row's PID and KID. Each batch field the row already holds (CargoID,
        /// ItemID, GoodsNumber, ProduceDate, ValidDate) narrows the search further.
        /// </summary>
        public void AnyGoodsDetail<T>(T detail, int type)
        {

            string sqlString = "";
            if (type == 1)
            {
                sqlString = @"select  distinct m.CargoID,m.KID,m.GoodsNumber,m.CostPrice,m.ItemID,m.ProduceDate,m.ValidDate,pt.fullname as itemname from Main_CruPtypeSerial m  left join Bas_PType_Item pt on m.ItemID=pt.ItemID
  inner join f_split(@Serial,'я') f on m.Serial=f.a where m.PID=@pid and m.kid=@kid ";
            }
            else
            {
                sqlString = @" SELECT  distinct m.CargoID,m.KID,m.GoodsNumber,m.CostPrice,m.ItemID,m.ProduceDate,m.ValidDate,pt.fullname as itemname FROM dbo.Main_GoodsStocks_Qty m  left join Bas_PType_Item pt on m.ItemID=pt.ItemID
 WHERE m.PID = @PID AND m.KID = @KID  and m.qty!= 0";
            }
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@PID", detail.GetIntValue("PID"));
            parm.Add("@KID", detail.GetIntValue("KID"));
            parm.Add("@Serial", detail.GetStringValue("Serial"));
            if (detail.GetIntValue("CargoID") > 0)
            {
                parm.Add("@CargoID", detail.GetIntValue("CargoID"));
                sqlString = sqlString + " AND CargoID=@CargoID ";
            }
            if (detail.GetIntValue("ItemID") > 0)
            {
                parm.Add("@ItemID", detail.GetIntValue("ItemID"));
                sqlString = sqlString + "AND m.ItemID = @ItemID";
            }
            if (!string.IsNullOrEmpty(detail.GetStringValue("GoodsNumber")))
            {
                parm.Add("@GoodsNumber", detail.GetStringValue("GoodsNumber"));
                sqlString = sqlString + "   AND GoodsNumber = @GoodsNumber";
            }
            if (!string.IsNullOrEmpty(detail.GetStringValue("ProduceDate")))
            {
                parm.Add("@ProduceDate", detail.GetStringValue("ProduceDate"));
                sqlString = sqlString + "  AND ProduceDate = @ProduceDate";
            }
            if (!string.IsNullOrEmpty(detail.GetStringValue("ValidDate")))
            {
                parm.Add("@ValidDate", detail.GetStringValue("ValidDate"));
                sqlString = sqlString + " AND ValidDate = @ValidDate";
            }
            parm.Add("@Qty", detail.GetStringValue("Qty"));
            IHashObjectList objectList = this._dbContext.Select(sqlString, parm);
            // Only a single match is used. No match, or several (for example, two batches in stock
            // when no batch number was given), leaves the batch fields as they are and sets
            // GoodsCostPrice to -1.
            if (objectList != null && objectList.Count == 1)
            {
                decimal goodscostprice = objectList[0].GetValue<decimal>("costprice", new decimal(-1));
                // The batch cost is kept only under CostContribute. LastPurchasePrice rows still
                // take the batch fields but get -1.
                if (detail.GetIntValue("CostingMethod") == (int)CostingMethod.CostContribute)
                {
                    detail.SetPropertyValue("GoodsCostPrice", goodscostprice);
                }
                else
                {
                    detail.SetPropertyValue("GoodsCostPrice", -1);
                }
                SetProperty(detail, objectList[0]);
            }
            else
            {
                detail.SetPropertyValue("GoodsCostPrice", -1);
            }
        }
        #endregion

        #region  產品装拆单
        /// <summary>
        /// Copies the matched batch into the row only where the row is blank, so values the user
        /// entered are kept. CargoID is filled whenever the CargoInfo text is empty, and ItemID and
        /// ItemName only when the row has no item and the batch has one.
        /// </summary>
        public void SetProperty<T>(T detail, IHashObject data)
        {
            if (string.IsNullOrEmpty(detail.GetStringValue("CargoInfo")))
            {
                detail.SetPropertyValue("CargoID", data.GetValue<int>("cargoid"));
            }
            if (detail.GetIntValue("ItemID") <= 0 && data.GetValue<int>("itemid", 0) > 0)
            {
                detail.SetPropertyValue("ItemID", data.GetValue<int>("itemid", 0));
                detail.SetPropertyValue("ItemName", data.GetValue<string>("itemname").Replace('я', '/'));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue("GoodsNumber")))
            {
                detail.SetPropertyValue("GoodsNumber", data.GetValue<string>("goodsnumber"));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue("ProduceDate")))
            {
                detail.SetPropertyValue("ProduceDate", data.GetValue<string>("producedate"));
            }
            if (string.IsNullOrEmpty(detail.GetStringValue("ValidDate")))
            {
                detail.SetPropertyValue("ValidDate", data.GetValue<string>("validdate"));
            }
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// 判断单据类型是否与当前配置的单据类型一致
        /// </summary>
        /// <param name="item">单据类型</param>

        private bool im<T>(int item)
        {
            return item == (int)_configInfo.billtype;
        }
        #endregion
    }
}
