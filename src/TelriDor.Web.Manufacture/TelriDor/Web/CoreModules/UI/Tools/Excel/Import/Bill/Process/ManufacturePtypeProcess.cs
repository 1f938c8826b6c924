/*
 * Checks imported bill detail rows against product master data during an Excel import. PtypeInfo
 * finds a row's product by code or by full name among the products the current login may manage.
 * It rejects products that are missing, ambiguous, parents or services, and writes PID, MUID and
 * IsCombined back onto the row. Unless told to ignore free items, it then calls ItemInfo, which
 * matches the free-item text to an item row and sets ItemID and ItemName. PtypeUnitInfo reads PID
 * from the row, so it needs PtypeInfo to have run first; it fills in the unit IDs and rates. Every
 * check returns null on success and an error message otherwise.
 */
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    using System.Text;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using Cacting = TelriDor.Web.CommonModules;
    using Config = TelriDor.Web.Config;
    using System.Collections.Generic;

    /// <summary>
    /// 商品信息处理类
    /// </summary>
    public class ManufacturePtypeProcess : Process
    {
        /// <summary>
        /// 实例化商品信息处理类
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="configInfo"></param>
        public ManufacturePtypeProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {
        }

        /// <summary>
        /// 批量比对商品信息
        /// </summary>
        /// <param name="detail">明细行</param>
        /// <param name="UserCode">商品编号字段名</param>
        /// <param name="IgnoreFreeitem">是否忽略自由项</param>
        /// <returns>处理结果，成功时为空</returns>
        public Result PtypeInfo<T>(T detail, string UserCode, bool IgnoreFreeitem = false)
        {
            #region 具体处理

            // 得到用户编号
            string usercode = detail.GetStringValue(UserCode);
            // ItemCode holds the free-item text that is later handed to ItemInfo.
            string itemcode = detail.GetStringValue("ItemCode");

            // 分别用于保存编号和名称的变量
            string checkusercode = "";
            string fullname = "";


            // An empty code fails the row. The exception is the SideProductCode column, where an
            // empty cell counts as success and skips every lookup.
            if (string.IsNullOrEmpty(usercode))
            {
                if ("SideProductCode" == UserCode)
                {
                    return null;
                }

                return new Result("信息不能为空!", -1);
            }

            //得到口令对应的商品类型 过滤器。
            var parames = new SqlDbParameters()
                .Add("@EID", SessionManager.EID);


            // Works out the products the session user may manage. The user's MangerPTypeID from
            // Sys_Loginuser is passed to F_PType, and the text it returns in the ptype column is
            // inserted into the join below as source P1.
            var plantinfo = _dbContext.SelectFirstRow(@"DECLARE @MangerPTypeID VARCHAR(500)
            SELECT  @MangerPTypeID = MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @EID
             SELECT  dbo.F_PType(@EID,@MangerPTypeID,0,0) AS ptype", parames);

            StringBuilder builder = new StringBuilder(500);
            builder.AppendFormat(" SELECT P.PID,P.deleted,StopBuy,P.typeId,sonnum,IfUseGoodsNum,FloatUID,IfSerial,IsService,SerialCount,Iscombinationproduct,I.ItemTypeid,I.IsCombined,CostingMethod,BaseUnitId ");
            builder.AppendFormat(" FROM dbo.Bas_PType P");

            // When ptype is absent, Bas_PType itself is joined as P1, so the join then limits
            // nothing.
            builder.AppendFormat(" INNER JOIN " + plantinfo.GetValue("ptype", "Bas_PType") + " P1 ON P1.PID = P.PID ");
            builder.AppendFormat(" LEFT JOIN dbo.Bas_PType_ItemType I ON P.ItemTypeid=I.ItemTypeid");

            SqlDbParameters parameters = new SqlDbParameters();

            // BaseInfoKey decides whether the cell is compared with UserCode or with FullName.
            // Either way the cell value is bound as a parameter.
            if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
            {
                builder.AppendFormat(" WHERE P.UserCode = @UserCode ");
                // 赋值
                checkusercode = usercode;
                parameters.Add("@UserCode", checkusercode);
            }
            else
            {
                builder.AppendFormat(" WHERE P.FullName = @FullName");
                // 赋值
                fullname = usercode;
                parameters.Add("@FullName", fullname);
            }

            var infolist = _dbContext.Select(builder.ToString(), parameters);

            // 如果结果为空则提示
            if (infolist == null || infolist.Count == 0)
            {
                // The message names the column's role: ProductionCode is the finished product,
                // SideProductCode the side product, and any other column a material.
                return new Result(_configInfo.tip + ("ProductionCode" == UserCode ? "产成品信息不存在或者已停用或者非子节点或者不在权限范围内！" : ("SideProductCode" == UserCode ? "副产成品" : "物料") + "信息不存在或者已停用或者非子节点或者不在权限范围内！"), -1);
            }
            // More than one matching product is rejected instead of picking one of them.
            if (infolist.Count > 1)
            {
                return new Result("ProductionCode" == UserCode ? "按名称匹配导入情况下：产成品信息存在重复名称，无法匹配一个具体的信息，请选择按编号匹配！" : "按名称匹配导入情况下：" + ("SideProductCode" == UserCode ? "副产成品" : "物料") + "信息存在重复名称，无法匹配一个具体的信息，请选择按编号匹配！", -1);
            }

            var ptypeinfo = infolist[0];

            var pid = ptypeinfo.GetValue("pid", string.Empty);

            if (string.IsNullOrEmpty(pid))
            {
                return new Result("商品信息不合法!", -1);
            }

            //是否叶子 0: 是 1：不是
            var sonNum = ptypeinfo.GetValue("sonnum", 0);

            // A sonnum above 0 means the product has children, so it is a category rather than a
            // leaf.
            if (sonNum > 0)
            {
                return new Result("不能导入父类商品！", -1);
            }

            // PID and the base unit (stored as MUID) are written before the free-item and service
            // checks, so a row rejected later still carries them. PtypeUnitInfo later overwrites
            // MUID with the configured main unit.
            detail.SetPropertyValue("PID", pid);

            detail.SetPropertyValue("MUID", ptypeinfo.GetValue("baseunitid", 0));

            var bItemTypeid = ptypeinfo.GetValue("itemtypeid", 0);

            // An iscombined value of 1 marks a combined item type. For such a type, ItemInfo
            // matches the free-item text as several parts instead of one.
            var bisCombined = ptypeinfo.GetValue("iscombined", 0) == 1;

            detail.SetPropertyValue("IsCombined", bisCombined);

            #region 自由项处理


            // Free items are matched only when the product has an item type and the IsFreeItem
            // user setting is on. Otherwise ItemInfo only accepts an empty cell.
            var ifProcess = bItemTypeid > 0;

            //处理自由项
            string freeItemvalue = "";
            // The builder is cleared and reused as scratch space for the SQL that ItemInfo builds.
            builder.Length = 0;
            if (!IgnoreFreeitem)
            {
                freeItemvalue = ItemInfo(detail, Config.UserConfigSetting.IsFreeItem && ifProcess, builder, itemcode, bisCombined, bItemTypeid, _configInfo.billtype);

                // A non-null string from ItemInfo is an error message and becomes a failed Result.
                if (freeItemvalue != null)
                {
                    return new Result(freeItemvalue, -1);
                }
            }

            #endregion

            //是否服务商品 0是 1不是
            var ifService = ptypeinfo.GetValue("isservice", 0) == 1;

            // The service-product refusal comes after the free-item match, so a service product
            // may already have ItemID set when it is rejected.
            if (ifService)
            {
                return new Result(string.Format("标准BOM导入不支持服务商品{0}", usercode), -1);
            }

            return null;



            #endregion
        }

        /// <summary>
        /// 批量比对自由项信息
        /// </summary>
        /// <param name="detail"></param>
        /// <param name="ifProcess"></param>
        /// <param name="stringBuilder"></param>
        /// <param name="ItemInfo"></param>
        /// <returns></returns>
        public string ItemInfo<T>(T detail, bool ifProcess, StringBuilder stringBuilder, string ItemInfo, bool isCombined, int itemTypeid, CoreModules.UI.Tools.Excel.Import.ExcelType ExcelType)
        {
            // When matching is off, only an empty cell is valid, and it sets ItemID to 0. When
            // matching is on, an empty cell passes without touching ItemID.
            if (ifProcess)
            {
                if (string.IsNullOrEmpty(ItemInfo))
                {
                    return null;
                }

                // Slashes between parts become 'я', the separator used by f_split and by the
                // stored combined names. For example, "Red/XL" becomes "RedяXL". ItemName later
                // turns 'я' back into '/'.
                ItemInfo = ItemInfo.Replace('/', 'я');

                SqlDbParameters parameters;

                // A combined item is found in two steps. First each part is matched by full name.
                // Then the combination row is looked up by the joined part names and joined part
                // IDs. A plain item is matched by full name and item type alone.
                stringBuilder.Length = 0;
                //组合件
                if (isCombined)
                {
                    //使用分隔符分割出来的
                    stringBuilder.Append(" SELECT distinct ItemTypeid,FullName,UserCode,ItemID  ");
                    stringBuilder.Append(" FROM Bas_PType_Item D");
                    // f_split turns the joined text into one row per part (column a), so all parts
                    // are matched in a single query.
                    stringBuilder.Append(" INNER JOIN f_split(@values, 'я') a ");
                    stringBuilder.Append(" ON a.a = D.FullName ");

                    parameters = new SqlDbParameters();
                    parameters.Add("@values", ItemInfo);

                    var itemLists = _dbContext.Select(stringBuilder.ToString(), parameters);
                    var itemvaluename = ItemInfo.Split('я');
                    // The row count must equal the part count. For example, "RedяXL" needs exactly
                    // two rows. An unknown part, or a name matching several distinct rows, fails
                    // here, and so does a repeated part: "RedяRed" gives two parts but only one
                    // distinct row.
                    if (itemLists == null
                           || itemLists.Count != itemvaluename.Length)
                    {
                        return "自由项填写内容不存在或不属于该商品，不能导入!";
                    }

                    var tempItemDatas = new Dictionary<string, ItemData>();
                    foreach (var item in itemLists)
                    {
                        var usercode = item.GetValue("usercode", string.Empty);
                        var fullname = item.GetValue("fullname", string.Empty);
                        var itemid = item.GetValue("itemid", string.Empty);

                        if (string.IsNullOrEmpty(usercode) || string.IsNullOrEmpty(fullname) || string.IsNullOrEmpty(itemid))
                        {
                            return "自由项填写内容不存在或不属于该商品，不能导入!";
                        }

                        // Keys are lower-cased so that each cell part finds its row regardless of
                        // letter case.
                        var key = fullname.ToLower();

                        tempItemDatas.Add(key, new ItemData()
                        {
                            BaseItemID = int.Parse(itemid),
                            valueName = fullname,
                            valueUserCode = usercode
                        });
                    }

                    var itemIds = new StringBuilder();
                    var itemValueNames = new StringBuilder();
                    // IDs and names are rebuilt in the cell's order, not the query's, and use the
                    // stored spelling of each name. For example, parts red and XL with IDs 5 and 9
                    // give "5я9" and "RedяXL".
                    foreach (var item in itemvaluename)
                    {
                        ItemData data;
                        tempItemDatas.TryGetValue(item.ToLower(), out data);
                        if (data == null)
                        {
                            return "自由项填写内容不存在或不属于该商品，不能导入!";
                        }

                        // The first part is appended without a leading separator.
                        if (itemIds.Length == 0 && itemValueNames.Length == 0)
                        {
                            itemIds.Append(data.BaseItemID);
                            itemValueNames.Append(data.valueName);
                        }
                        else
                        {
                            itemIds.AppendFormat("я{0}", data.BaseItemID);
                            itemValueNames.AppendFormat("я{0}", data.valueName);
                        }
                    }

                    stringBuilder.Length = 0;
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    // The combination is the row whose FullName equals the joined names and whose
                    // ReferenceItemID equals the joined IDs, within the product's item type.
                    stringBuilder.Append(" WHERE FullName = @itemValueFullNameKey AND ReferenceItemID = @itemIDKey AND ItemTypeID = @ItemTypeid");

                    parameters = new SqlDbParameters();
                    parameters.Add("@itemValueFullNameKey", itemValueNames.ToString());
                    parameters.Add("@itemIDKey", itemIds.ToString());
                    parameters.Add("@ItemTypeid", itemTypeid);
                }
                else
                {
                    stringBuilder.Append(" SELECT ItemID,ItemTypeid,FullName ");
                    stringBuilder.Append(" FROM Bas_PType_Item ");
                    stringBuilder.Append(" WHERE FullName = @FreeItemValue AND ItemTypeid = @ItemTypeid");

                    parameters = new SqlDbParameters();
                    parameters.Add("@FreeItemValue", ItemInfo);
                    parameters.Add("@ItemTypeid", itemTypeid);
                }
                // Both branches end in this single-row lookup. Finding no row, or a row with an
                // empty itemid, means the free item does not exist for this product.
                var info = _dbContext.SelectFirstRow(stringBuilder.ToString(), parameters);

                if (info == null || string.IsNullOrEmpty(info.GetValue("itemid", string.Empty)))
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }

                if (info.GetValue("itemtypeid", 0) != itemTypeid)
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }

                // ItemName is stored with '/' restored, matching the form typed in the cell.
                detail.SetPropertyValue("ItemID", info.GetValue("itemid", 0));
                detail.SetPropertyValue("ItemName", info.GetValue("fullname", "").Replace("я", "/"));
            }
            else
            {
                if (!string.IsNullOrEmpty(ItemInfo))
                {
                    return "自由项填写内容不存在或不属于该商品，不能导入!";
                }
                detail.SetPropertyValue("ItemID", 0);
            }
            return null;
        }

        /// <summary>
        /// Reads PID from the row, so it must run after PtypeInfo has set PID.
        /// </summary>
        public string PtypeUnitInfo<T>(T detail)
        {
            StringBuilder builder = new StringBuilder(500);
            // {0} is filled with the configured main-unit column name (munitid), so the main unit
            // comes from whichever Bas_PType column the import uses. For example, with BaseUnitId
            // the main unit equals the base unit. The floating-unit joins are LEFT joins, but the
            // base- and main-unit joins are INNER joins. So a missing base or main unit rate row
            // removes the whole result and produces the read-failure message.
            builder.Append(@"SELECT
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

            var parameters = new SqlDbParameters()
                .Add("@PID", detail.GetIntValue("PID"));

            var info = _dbContext.SelectFirstRow(string.Format(builder.ToString(), _configInfo.munitid), parameters);

            if (info == null)
            {
                return "商品单位信息读取失败";
            }

            // {0} receives the display name of the unit that failed, such as the configured
            // main-unit name.
            string warningTip = "{0}信息读取错误！";

            //主单位
            if (string.IsNullOrEmpty(info.GetValue("muid", string.Empty)))
            {
                return string.Format(warningTip, _configInfo.munitname);
            }

            // 基本计量单位
            detail.SetPropertyValue("UID", info.GetValue("unitid", 0));

            detail.SetPropertyValue("MUID", info.GetValue("muid", 0));
            // The rate falls back to 1 when the column is null.
            detail.SetPropertyValue("MUnitRate", info.GetValue("munitrate", 1m));

            // Only an empty floating unit id means the product has none, which is stored as
            // FloatUID 0 with rate 1. An id that reads as 0 is reported as a floating-unit read
            // error.
            if (string.IsNullOrEmpty(info.GetValue("nunitid", string.Empty)))
            {
                detail.SetPropertyValue("FloatUID", 0);
                detail.SetPropertyValue("FloatUnitRate", 1m);
            }
            else
            {
                if (info.GetValue("nunitid", 0) == 0)
                {
                    return string.Format(warningTip, "浮动单位");
                }

                detail.SetPropertyValue("FloatUID", info.GetValue("nunitid", 0));

                detail.SetPropertyValue("FloatUnitRate", info.GetValue("nunitrate", 1m));
            }

            return null;
        }

        /// <summary>
        /// Being static, this is a single list shared by all instances for the life of the
        /// application domain.
        /// </summary>
        public static List<string> serialList = new List<string>();
    }
}
