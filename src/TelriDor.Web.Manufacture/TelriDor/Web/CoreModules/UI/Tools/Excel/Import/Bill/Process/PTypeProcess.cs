/*
 * Checks the product named in one imported row against the database and writes the resolved IDs
 * back onto the row object. PtypeInfo finds the product by code or by full name, depending on
 * config, limited to the set the user is allowed to see. It rejects missing, ambiguous, parent and
 * service products, then calls ItemInfo to resolve the free-item text into an ItemID.
 * PtypeUnitInfo reads the PID that PtypeInfo stored, so it has to run afterwards to fill unit IDs
 * and rates. A null result means success; otherwise an error message (or a Result with code -1) is
 * returned.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 商品设置处理类
    /// </summary>
    public class PtypeProcess : Process
    {
        public PtypeProcess(DbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {

        }

        /// <summary>
        /// 商品信息校验信息
        /// </summary>
        /// <param name="detail"></param>
        /// <param name="UserCode"></param>
        /// <param name="IgnoreFreeitem"></param>
        /// <returns></returns>
        public Result PtypeInfo<T>(T detail, string UserCode,bool IgnoreFreeitem = false)
        {
            // UserCode here is the name of the property to read from detail, not a code value;
            // passing "ProductionCode" also switches the messages below to finished-product
            // wording.
            string ptypeInfo = detail.GetStringValue(UserCode);
            string itemInfo = detail.GetStringValue("ItemCode");
            var ptypeUserCode = "";
            var fullName = "";
            // An empty product cell is rejected before any database query runs.
            if (string.IsNullOrEmpty(ptypeInfo))
            {
                return new Result("信息不能为空!", -1);
            }
            var dbParamsGetPType = new SqlDbParameters();
            dbParamsGetPType.Add("@EID", SessionManager.EID);
            // Looks up the session user's MangerPTypeID and passes it to F_PType; the returned
            // "ptype" text is spliced into the next query as the join source P1, so only products
            // it yields can match.
            var ptype = _dbContext.SelectFirstRow("DECLARE @MangerPTypeID VARCHAR(500)\r\n            SELECT  @MangerPTypeID = MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @EID\r\n             SELECT  dbo.F_PType(@EID,@MangerPTypeID,0,0) AS ptype", dbParamsGetPType,null, null, CommandType.Text, true);
            StringBuilder strBuider = new StringBuilder(500);
            strBuider.AppendFormat(string.Format(" SELECT P.PID,P.deleted,StopBuy,P.typeId,sonnum,IfUseGoodsNum,FloatUID,IfSerial,IsService,SerialCount,Iscombinationproduct,I.ItemTypeid,I.IsCombined,CostingMethod,BaseUnitId "));
            strBuider.AppendFormat(string.Format(" FROM dbo.Bas_PType P"));
            // When the ptype column is missing, the default Bas_PType joins the table to itself on
            // PID, which removes no products.
            strBuider.AppendFormat(string.Format(" INNER JOIN " + ptype.GetValue<string>("ptype", "Bas_PType") + " P1 ON P1.PID = P.PID "));
            strBuider.AppendFormat(string.Format(" LEFT JOIN dbo.Bas_PType_ItemType I ON P.ItemTypeid=I.ItemTypeid"));
            var dbParams = new SqlDbParameters();
            // The config's match mode picks the lookup column: ByCode compares UserCode, any other
            // mode compares FullName; both are passed as parameters.
            if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
            {
                strBuider.AppendFormat(string.Format(" WHERE P.UserCode = @UserCode "));
                ptypeUserCode = ptypeInfo;
                dbParams.Add("@UserCode", ptypeUserCode);
            }
            else
            {
                strBuider.AppendFormat(string.Format(" WHERE P.FullName = @FullName"));
                fullName = ptypeInfo;
                dbParams.Add("@FullName", fullName);
            }
            var ptypes = _dbContext.Select(strBuider.ToString(), dbParams,null, null, CommandType.Text, true);
            if (ptypes == null || ptypes.Count == 0)
            {
                // _configInfo.tip is put in front of the message, and the message wording depends
                // on whether UserCode is "ProductionCode".
                return new Result(_configInfo.tip + (UserCode == "ProductionCode" ? "产成品信息不存在或者已停用或者非子节点或者不在权限范围内！" : "物料信息不存在或者已停用或者非子节点或者不在权限范围内！"), -1);
            }
            // Several matching rows means the text does not identify one product; the message
            // suggests importing with code matching instead.
            if (ptypes.Count > 1)
            {
                return new Result(UserCode == "ProductionCode" ? "按名称匹配导入情况下：产成品信息存在重复名称，无法匹配一个具体的信息，请选择按编号匹配！" : "按名称匹配导入情况下：物料信息存在重复名称，无法匹配一个具体的信息，请选择按编号匹配！", -1);
            }
            var ptypeItem = ptypes[0];
            var pid = ptypeItem.GetValue<string>("pid", string.Empty);
            if (string.IsNullOrEmpty(pid))
            {
                return new Result("商品信息不合法!", -1);
            }
            // A positive sonnum marks a product that has child products, and such a product cannot
            // be imported.
            if (ptypeItem.GetValue<int>("sonnum", 0) > 0)
            {
                return new Result("不能导入父类商品！", -1);
            }
            //属性设置
            detail.SetPropertyValue("PID", pid);
            // MUID starts as the base unit here; PtypeUnitInfo later overwrites it with the unit
            // column chosen in config.
            detail.SetPropertyValue("MUID", ptypeItem.GetValue<int>("baseunitid", 0));
            var itemTypeid = ptypeItem.GetValue<int>("itemtypeid", 0);
            var isCombined = ptypeItem.GetValue<int>("iscombined", 0) == 1;
            detail.SetPropertyValue("IsCombined", isCombined);
            // A product takes free items only when it has an item type, meaning itemtypeid is
            // greater than 0.
            var ifProcess = itemTypeid > 0;
            var msg = "";
            //自由项匹配
            strBuider.Length = 0;
            // With IgnoreFreeitem set, free-item matching is skipped and ItemID on detail is left
            // as it was.
            if (!IgnoreFreeitem) { 
                // Passes false when the user setting IsFreeItem is off or the product has no item
                // type; ItemInfo then requires the free-item cell to be empty. The cleared
                // strBuider is reused for its queries.
                msg = ItemInfo(detail, UserConfigSetting.IsFreeItem && ifProcess, strBuider, itemInfo, isCombined, itemTypeid, _configInfo.billtype);
                if (msg != null)
                {
                    return new Result(msg, -1);
                }
            }
            // The service check runs after PID, MUID and IsCombined have been set, so a rejected
            // service product still leaves those values on detail.
            if (ptypeItem.GetValue<int>("isservice", 0) == 1)
                return new Result(string.Format("标准BOM导入不支持服务商品{0}", ptypeInfo), -1);
            return null;
        }
        /// <summary>
        /// 自由项信息匹配
        /// </summary>
        /// <param name="itemInfo"></param>
        /// <param name="isCombined"></param>
        /// <param name="itemTypeid"></param>
        /// <returns></returns>
        public string ItemInfo<T>(T detail, bool ifProcess,StringBuilder stringBuilder, string ItemInfo, bool isCombined, int itemTypeid,ExcelType ExcelType)
        {
            //如果关联自由项属性，则处理该属性
            if (ifProcess)
            {
                // With free items enabled, a blank cell is accepted and ItemID is not set.
                if (string.IsNullOrEmpty(ItemInfo))
                {
                    return null;
                }
                // The user types '/' between combined values; it becomes 'я', the delimiter used
                // by f_split and by stored combined names. For example, "Red/XL" becomes "RedяXL".
                ItemInfo = ItemInfo.Replace('/', 'я');
                stringBuilder.Length = 0;
                var dbParams = new SqlDbParameters();
                IHashObject itemInfo;
                //组合属性
                if (isCombined)
                {
                    // Gets the distinct item rows whose FullName equals any of the split parts;
                    // this lookup is not limited to the product's item type.
                    stringBuilder.Append(" SELECT distinct ItemTypeid,FullName,UserCode,ItemID  ");
                    stringBuilder.Append(" FROM Bas_PType_Item D");
                    stringBuilder.Append(" INNER JOIN f_split(@values, 'я') a ");
                    stringBuilder.Append(" ON a.a = D.FullName ");
                    dbParams.Add("@values", ItemInfo);
                    var detailItems = _dbContext.Select(stringBuilder.ToString(), dbParams);
                    var ItemCodes = ItemInfo.Split(new char[] { 'я' });
                    // The number of rows must equal the number of parts. "Red/Red" returns one row
                    // for two parts and fails, and so does a value name shared by two item rows.
                    if (detailItems == null || detailItems.Count != ItemCodes.Length)
                    {
                        return "自由项填写内容不存在或不属于该商品，不能导入!";
                    }
                    #region
                    Dictionary<string, ItemData> itemDict = new Dictionary<string, ItemData>();
                    foreach (var item in detailItems)
                    {
                        var ucode = item.GetValue<string>("usercode", string.Empty);
                        var fname = item.GetValue<string>("fullname", string.Empty);
                        var itemid = item.GetValue<string>("itemid", string.Empty);
                        if (string.IsNullOrEmpty(ucode) || string.IsNullOrEmpty(fname) || string.IsNullOrEmpty(itemid))
                        {
                            return "自由项填写内容不存在或不属于该商品，不能导入!";
                        }
                        // Keys are lower-cased so the lookup below matches cell text regardless of
                        // case; itemid must parse as an int.
                        string key = fname.ToLower();
                        itemDict.Add(key, new ItemData() { BaseItemID = int.Parse(itemid), valueName = fname, valueUserCode = ucode });
                    }
                    StringBuilder b = new StringBuilder(), b1 = new StringBuilder();
                    // Rebuilds both keys in the cell's order: b collects item IDs and b1 the
                    // stored names. For example, Red→5 and XL→9 gives "5я9" and "RedяXL".
                    foreach (var item in ItemCodes)
                    {
                        ItemData item1;
                        itemDict.TryGetValue(item.ToLower(), out item1);
                        if (item1 == null)
                        {
                            return "自由项填写内容不存在或不属于该商品，不能导入!";
                        }
                        // The first value goes in without a leading separator; each later one is
                        // prefixed with 'я'.
                        if (b.Length == 0 && b1.Length == 0)
                        {
                            b.Append(item1.BaseItemID);
                            b1.Append(item1.valueName);
                        }
                        else
                        {
                            b.AppendFormat("я{0}", item1.BaseItemID);
                            b1.AppendFormat("я{0}", item1.valueName);
                        }
                    }
                    #endregion
                    stringBuilder.Length = 0;
                    // 自由项明细为{界面导入的自由项明细，界面自由项1，界面自由项2}
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    // The combined item row must match the joined names, the joined reference IDs
                    // (in the same order) and the product's item type.
                    stringBuilder.Append(" WHERE FullName = @itemValueFullNameKey AND ReferenceItemID = @itemIDKey AND ItemTypeID = @ItemTypeid");

                    dbParams = new SqlDbParameters();
                    dbParams.Add("@itemValueFullNameKey", b1.ToString());
                    dbParams.Add("@itemIDKey", b.ToString());
                    dbParams.Add("@ItemTypeid", itemTypeid);
                }
                //单属性
                else
                {
                    // For a single attribute, the cell text (with 'я' in place of '/') must equal
                    // a FullName under the product's item type.
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    stringBuilder.Append(" WHERE FullName = @FreeItemValue AND ItemTypeid = @ItemTypeid");
                    dbParams = new SqlDbParameters();
                    dbParams.Add("@FreeItemValue", ItemInfo);
                    dbParams.Add("@ItemTypeid", itemTypeid);
                }
                
                // Only the first matching row is used.
                itemInfo = _dbContext.SelectFirstRow(stringBuilder.ToString(), dbParams);
                if (itemInfo == null || string.IsNullOrEmpty(itemInfo.GetValue<string>("itemid", string.Empty)))
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }
                if (itemInfo.GetValue<int>("itemtypeid", 0) != itemTypeid)
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }
                detail.SetPropertyValue("ItemID", itemInfo.GetValue<int>("itemid", 0));
                // The stored name has 'я' turned back into '/' for display.
                detail.SetPropertyValue("ItemName", itemInfo.GetValue<string>("fullname", "").Replace("я", "/"));
            }
            else
            {
                // When free items are not processed, any text in the cell is an error; an empty
                // cell sets ItemID to 0.
                if (!string.IsNullOrEmpty(ItemInfo))
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }
                detail.SetPropertyValue("ItemID", 0);
            }
            return null;
        }


        /// <summary>
        /// 匹配商品单位信息
        /// </summary>
        /// <param name="unitInfo"></param>
        /// <returns></returns>
        public string PtypeUnitInfo<T>(T detail)
        {
            // {0} is replaced at the Select call by the unit column name from _configInfo.munitid.
            // The base-unit and configured-unit joins are inner joins, so a product missing those
            // unit or assist rows returns no row. The float-unit joins are left joins and may come
            // back null.
            var strBuider = new StringBuilder(500);
            //新增字段为FloatUID，IfUseGoodsNum
            strBuider.Append(@"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                p.FloatUID AS nunitid,
                                pun.FullName AS nunit,
                                puan.UnitRate AS nunitrate,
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

            var dbParams = new SqlDbParameters();
            // Reads the PID that PtypeInfo stored earlier on detail.
            dbParams.Add("@PID", detail.GetIntValue("PID"));
            var unitInfo = _dbContext.SelectFirstRow(string.Format(strBuider.ToString(), _configInfo.munitid), dbParams);
            if (unitInfo == null)
            {
                return "商品单位信息读取失败";
            }
            // {0} in this template takes the name of the unit that failed, e.g.
            // _configInfo.munitname.
            string errorMsg = "{0}信息读取错误！";
            //计量单位信息
            if (string.IsNullOrEmpty(unitInfo.GetValue<string>("muid", string.Empty)))
            {
                return string.Format(errorMsg, _configInfo.munitname);
            }
            // UID gets the base unit; MUID replaces the base-unit value that PtypeInfo set with
            // the configured unit.
            detail.SetPropertyValue("UID", unitInfo.GetValue<int>("unitid", 0));
            detail.SetPropertyValue("MUID", unitInfo.GetValue<int>("muid", 0));
            // The unit rate falls back to 1 when the column is null.
            detail.SetPropertyValue("MUnitRate", unitInfo.GetValue<decimal>("munitrate", 1));
            //浮动单位信息
            if (string.IsNullOrEmpty(unitInfo.GetValue<string>("nunitid", string.Empty)))
            {
                // A product with no float unit gets FloatUID 0 and a rate of 1.
                detail.SetPropertyValue("FloatUID", 0);
                detail.SetPropertyValue("FloatUnitRate", 1m);
            }
            else
            {
                // A non-empty float unit that reads as 0 counts as a read error rather than as "no
                // float unit".
                if (unitInfo.GetValue<int>("nunitid", 0) == 0)
                {
                    return string.Format(errorMsg, "浮动单位");
                }
                detail.SetPropertyValue("FloatUID", unitInfo.GetValue<int>("nunitid", 0));
                detail.SetPropertyValue("FloatUnitRate", unitInfo.GetValue<decimal>("nunitrate", 1));
            }
            return null;
        }

        /// <summary>
        /// 存储序列号用于判断是否重复
        /// </summary>
        public static List<string> serialList = new List<string>() { };

    }
}
