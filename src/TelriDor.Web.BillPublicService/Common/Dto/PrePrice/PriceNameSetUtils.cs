/*
 * Turns the price-type table Bas_PriceNameSet into lists of HashObject drop-down rows (value,
 * defaultname, text, field, limit, visible, enabled) and into PriceNameDto lists. Both paths read
 * through the static synchronized Hashtable priceNameList. QueryListData stores PriceNameEntity
 * lists per session user identifier, loaded by PriceNameDomainService, while
 * GetListData(PriceNameSet) stores one PriceNameDto list under the empty-string key, loaded by
 * PriceNameSet. Each Get…PriceTypeList method passes a fixed key set to GetData and hides rows
 * whose limit value LimitSetting rejects. PriceChangeDisplayNameHandle rewrites display names in
 * the caller's transaction after emptying the whole cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.Common.Dto.PrePrice
{
    /// <summary>
    /// 价格名称设置
    /// </summary>
    public class PriceNameSetUtils : ITransientDependency
    {
        /// <summary>
        /// The factory is passed on to the PriceNameDomainService built in the constructors and to
        /// each PriceNameSet created for DTO loads.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;

        /// <summary>
        /// Stays null when the one-argument constructor is used; QueryListData then returns an
        /// empty list, so GetAllData, GetData and every list built on them hold at most the
        /// optional 无 row.
        /// </summary>
        private ITelriDorSession _session;

        private PriceNameDomainService domainService;

        public PriceNameSetUtils(IDbContextFactory dbConnectionFacotry)
        {
            _dbConnectionFacotry = dbConnectionFacotry;
            domainService = new PriceNameDomainService(_dbConnectionFacotry);
        }

        public PriceNameSetUtils(IDbContextFactory dbConnectionFacotry, ITelriDorSession session)
        {
            _dbConnectionFacotry = dbConnectionFacotry;
            _session = session;
            domainService = new PriceNameDomainService(_dbConnectionFacotry);
        }


        #region 获取进销价类型
        /// <summary>
        /// 进价类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>      
        public IHashObjectList GetStockPriceTypeList(int isAddEmpty = 1, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // Unlike the other list methods, isAddEmpty defaults to 1 here, which gives a visible
            // 无 row at the end. Rows follow this array's order, not table order, and a key with no
            // table row is dropped.
            var dataKeys = new[] {
                                PriceNameEnum.GoodsCostPrice, PriceNameEnum.RecPrice, PriceNameEnum.ReferCostPrice,
                                PriceNameEnum.PreBuyPrice1, PriceNameEnum.PreBuyPrice2,
                                PriceNameEnum.PreBuyPrice3, PriceNameEnum.PreBuyPrice4, PriceNameEnum.PreBuyPrice5,
                                PriceNameEnum.TopBuyPrice
                                };
            // Rows start visible; for any ID not in ignoreLimitCheckID, visible becomes
            // LimitSetting.GetValue(LimitValue). Example: GetStockPriceTypeList(0,
            // PriceNameEnum.RecPrice) keeps the RecPrice row visible whatever its limit, lets the
            // others follow their limit values, and adds no 无 row.
            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }

        /// <summary>
        /// 销售类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetSalePriceTypeList(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // Fourteen sale keys: the ten preset sale prices, then retail, top and low sale price,
            // then ReferCostPrice.
            var dataKeys = new[] {
                                PriceNameEnum.PreSalePrice1, PriceNameEnum.PreSalePrice2, PriceNameEnum.PreSalePrice3,
                                PriceNameEnum.PreSalePrice4, PriceNameEnum.PreSalePrice5, PriceNameEnum.PreSalePrice6,
                                PriceNameEnum.PreSalePrice7, PriceNameEnum.PreSalePrice8, PriceNameEnum.PreSalePrice9,
                                PriceNameEnum.PreSalePrice10, PriceNameEnum.RetailPrice, PriceNameEnum.TopSalePrice,
                                PriceNameEnum.LowSalePrice,PriceNameEnum.ReferCostPrice
                                };

            // Same visibility rule as GetStockPriceTypeList; with the default isAddEmpty of 2, a
            // hidden 无 row ends the list.
            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }


        /// <summary>
        /// 销售类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetSalePriceTypeListBill(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // Same sale keys as GetSalePriceTypeList, but GoodsCostPrice and RecPrice take the
            // place of ReferCostPrice.
            var dataKeys = new[] {
                                PriceNameEnum.PreSalePrice1, PriceNameEnum.PreSalePrice2, PriceNameEnum.PreSalePrice3,
                                PriceNameEnum.PreSalePrice4, PriceNameEnum.PreSalePrice5, PriceNameEnum.PreSalePrice6,
                                PriceNameEnum.PreSalePrice7, PriceNameEnum.PreSalePrice8, PriceNameEnum.PreSalePrice9,
                                PriceNameEnum.PreSalePrice10, PriceNameEnum.RetailPrice, PriceNameEnum.TopSalePrice,
                                PriceNameEnum.LowSalePrice,PriceNameEnum.GoodsCostPrice,PriceNameEnum.RecPrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }

        /// <summary>
        /// 销售类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetSalePriceTypeListBillRecSale(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // GetSalePriceTypeListBill's keys, plus RecSalePrice as the last table row.
            var dataKeys = new[] {
                                PriceNameEnum.PreSalePrice1, PriceNameEnum.PreSalePrice2, PriceNameEnum.PreSalePrice3,
                                PriceNameEnum.PreSalePrice4, PriceNameEnum.PreSalePrice5, PriceNameEnum.PreSalePrice6,
                                PriceNameEnum.PreSalePrice7, PriceNameEnum.PreSalePrice8, PriceNameEnum.PreSalePrice9,
                                PriceNameEnum.PreSalePrice10, PriceNameEnum.RetailPrice, PriceNameEnum.TopSalePrice,
                                PriceNameEnum.LowSalePrice,PriceNameEnum.GoodsCostPrice,PriceNameEnum.RecPrice,PriceNameEnum.RecSalePrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }

        /// <summary>
        /// 销售类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetSalePriceTypeListRec(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // Sale keys ending in RecPrice alone, with neither GoodsCostPrice nor ReferCostPrice.
            var dataKeys = new[] {
                                PriceNameEnum.PreSalePrice1, PriceNameEnum.PreSalePrice2, PriceNameEnum.PreSalePrice3,
                                PriceNameEnum.PreSalePrice4, PriceNameEnum.PreSalePrice5, PriceNameEnum.PreSalePrice6,
                                PriceNameEnum.PreSalePrice7, PriceNameEnum.PreSalePrice8, PriceNameEnum.PreSalePrice9,
                                PriceNameEnum.PreSalePrice10, PriceNameEnum.RetailPrice, PriceNameEnum.TopSalePrice,
                                PriceNameEnum.LowSalePrice,PriceNameEnum.RecPrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }


        /// <summary>
        /// 采购类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetBuyPriceTypeListBill(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // Five preset buy prices, top buy price and retail price, then GoodsCostPrice and
            // RecPrice.
            var dataKeys = new[] {
                                PriceNameEnum.PreBuyPrice1, PriceNameEnum.PreBuyPrice2, PriceNameEnum.PreBuyPrice3,
                                PriceNameEnum.PreBuyPrice4, PriceNameEnum.PreBuyPrice5,
                                PriceNameEnum.TopBuyPrice, PriceNameEnum.RetailPrice,PriceNameEnum.GoodsCostPrice,
                                PriceNameEnum.RecPrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }


        /// <summary>
        /// 采购类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetBuyPriceTypeListBillRecSale(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // GetBuyPriceTypeListBill's keys, plus RecSalePrice at the end.
            var dataKeys = new[] {
                                PriceNameEnum.PreBuyPrice1, PriceNameEnum.PreBuyPrice2, PriceNameEnum.PreBuyPrice3,
                                PriceNameEnum.PreBuyPrice4, PriceNameEnum.PreBuyPrice5,
                                PriceNameEnum.TopBuyPrice, PriceNameEnum.RetailPrice,PriceNameEnum.GoodsCostPrice,
                                PriceNameEnum.RecPrice,PriceNameEnum.RecSalePrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }


        /// <summary>
        /// 采购类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetBuyPriceTypeListRec(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // GetBuyPriceTypeListBill's keys without GoodsCostPrice, so RecPrice is the last table
            // row.
            var dataKeys = new[] {
                                PriceNameEnum.PreBuyPrice1, PriceNameEnum.PreBuyPrice2, PriceNameEnum.PreBuyPrice3,
                                PriceNameEnum.PreBuyPrice4, PriceNameEnum.PreBuyPrice5,
                                PriceNameEnum.TopBuyPrice, PriceNameEnum.RetailPrice,
                                PriceNameEnum.RecPrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }


        /// <summary>
        /// 采购类型 isAddEmpty:0 不添加“无”；1:添加“无”；2:添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetBuyPriceTypeList(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // The plain buy list: five preset buy prices, top buy price and retail price, with no
            // cost-price or RecPrice rows.
            var dataKeys = new[] {
                                PriceNameEnum.PreBuyPrice1, PriceNameEnum.PreBuyPrice2, PriceNameEnum.PreBuyPrice3,
                                PriceNameEnum.PreBuyPrice4, PriceNameEnum.PreBuyPrice5,
                                PriceNameEnum.TopBuyPrice, PriceNameEnum.RetailPrice
                                };

            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }

        /// <summary>
        /// MRP中需要的采购价类型 ; isAddEmpty:2 添加隐藏的“无”
        /// </summary>
        public IHashObjectList GetMRPBuyPriceTypeList(int isAddEmpty = 2, params PriceNameEnum[] ignoreLimitCheckID)
        {
            // RecPrice comes first here, so it heads the MRP list; ReferCostPrice closes it.
            var dataKeys = new[] {
                                PriceNameEnum.RecPrice,
                                PriceNameEnum.PreBuyPrice1, PriceNameEnum.PreBuyPrice2, PriceNameEnum.PreBuyPrice3,
                                PriceNameEnum.PreBuyPrice4, PriceNameEnum.PreBuyPrice5,
                                PriceNameEnum.TopBuyPrice, PriceNameEnum.ReferCostPrice
                                };
            var rows = GetData(dataKeys, isAddEmpty, (entity, row) =>
            {
                if (Array.IndexOf(ignoreLimitCheckID, (PriceNameEnum)entity.ID) < 0)
                {
                    row["visible"] = LimitSetting.GetValue(entity.LimitValue);
                }
            });
            return rows;
        }

        /// <summary>
        /// MRP采购价类型，并追加“价格跟踪”
        /// </summary>
        public IHashObjectList GetMRPAllPriceList()
        {
            // Passing default(PriceNameEnum) puts only the enum's zero value in the ignore list.
            // GetData never hands a row with an ID of 0 or below to the callback, so every listed
            // row gets the limit check. The hidden 无 row comes last from GetData, and the 价格跟踪 row
            // below is appended after it.
            var rows = GetMRPBuyPriceTypeList(2, default(PriceNameEnum));
            // The row is built by hand with the same keys that addDropItemRow sets, so callers can
            // read it like a table row; it is always visible and enabled and carries limit 0.
            var itrcak = new HashObject();
            itrcak["value"] = 100000;
            itrcak["defaultname"] = "价格跟踪";
            itrcak["text"] = "价格跟踪";
            itrcak["field"] = "pricetrack";
            itrcak["limit"] = 0;
            itrcak["visible"] = true;
            itrcak["enabled"] = true;
            rows.Add(itrcak);
            return rows;
        }
        #endregion

        /// <summary>
        ///  获取价格类型列表
        /// </summary>
        /// <param name="isAddEmpty">0:不添加空行;1:开头位置添加空行;2:开头位置添加隐藏空行</param>
        /// <param name="fun">添加列时自定义回调</param>
        public IHashObjectList GetAllData(int isAddEmpty = 0, Action<PriceNameEntity, IHashObject> fun = null)
        {
            // Here the 无 row goes first, before any table row, whereas GetData appends it at the
            // end.
            IHashObjectList iRows = new HashObjectList();
            var items = QueryListData();
            if (isAddEmpty > 0)
            {
                iRows.Add(addDropItemEmptyRow(isAddEmpty == 1));
            }

            // Rows keep the table's order, and no limit check is applied unless fun applies one.
            foreach (var item in items)
            {
                PriceNameEnum enumItem;
                if (!Enum.TryParse(item.ID.ToString(), out enumItem)) continue;
                var r = addDropItemRow(item);
                // fun runs after the row is built and before it is added, so it can overwrite any
                // key, such as visible.
                fun?.Invoke(item, r);
                iRows.Add(r);
            }
            return iRows;
        }

        /// <summary>
        /// 获取指定的价格类型列表
        /// </summary>
        /// <param name="keys">价格类型</param>
        /// <param name="isAddEmpty">0:不添加空行;1:尾部位置添加空行;2:尾部位置添加隐藏空行</param>
        /// <param name="fun">添加列时自定义回调</param>
        public IHashObjectList GetData(PriceNameEnum[] keys, int isAddEmpty = 0, Action<PriceNameEntity, IHashObject> fun = null)
        {
            IHashObjectList iRows = new HashObjectList();
            // Reads the cached list once; each key is then looked up in it with List.Find, which
            // returns the first entry whose ID equals the key's integer value.
            var items = QueryListData();

            // A null or empty keys array gives no table rows, only the optional 无 row.
            if (keys != null && keys.Length > 0)
            {
                foreach (var item in keys)
                {
                    var data = items.Find(match => match.ID == (int)item);
                    // Keys missing from the table are skipped, and so are entries with an ID of 0
                    // or below; a key repeated in keys yields a repeated row.
                    if (data == null || data.ID <= 0) continue;
                    var r = addDropItemRow(data);
                    fun?.Invoke(data, r);
                    iRows.Add(r);
                };
            }
            // isAddEmpty 1 appends a visible 无 row, 2 or any larger value appends it hidden, and 0
            // or below adds none. Example: two matched keys with isAddEmpty 2 give three rows, the
            // last with value 0 and visible false.
            if (isAddEmpty > 0)
            {
                iRows.Add(addDropItemEmptyRow(isAddEmpty == 1));
            }
            return iRows;
        }

        /// <summary>
        /// Joins items as n=SetName pairs, where n is the item's 1-based position in items, still
        /// counted for items the limit check skipped, then cuts the text at the last separator.
        /// Example: items A, B, C with B failing LimitSetting and splitstr ";" build "1=A;3=C;" and
        /// return "1=A;3=C"; an empty list returns "".
        /// </summary>
        private string CovertToString(List<PriceNameEntity> items, string splitstr, bool isCheckLimt)
        {

            var text = "";

            for (int i = 0; i < items.Count; i++)
            {
                var it = items[i];
                if (isCheckLimt)
                {
                    if (!LimitSetting.GetValue(it.LimitValue)) continue;
                }


                text += $"{(i + 1)}={it.SetName}{splitstr}";

            }

            return text.LastIndexOf(splitstr) != -1 ? text.Substring(0, text.LastIndexOf(splitstr)) : text;
        }

        /// <summary>
        /// Maps an entry to the shared row shape: value is the ID, text the set name, field the
        /// field name and limit the raw limit value. enabled is always true, and visible comes from
        /// the argument.
        /// </summary>
        private HashObject addDropItemRow(PriceNameEntity item, bool isVisible = true)
        {
            var itemrow = new HashObject();
            itemrow["value"] = item.ID;
            itemrow["defaultname"] = item.DefaultName;
            itemrow["text"] = item.SetName;
            itemrow["field"] = item.FiledName;
            itemrow["limit"] = item.LimitValue;
            itemrow["visible"] = isVisible;
            itemrow["enabled"] = true;
            return itemrow;
        }

        private HashObject addDropItemEmptyRow(bool isVisible)
        {
            // The 无 row has value 0 and field "empty"; GetData never emits a table row with that
            // value, because it drops IDs of 0 or below.
            var itemrow = addDropItemRow(new PriceNameEntity { DefaultName = "无", FiledName = "empty", ID = 0, LimitValue = 0, SetName = "无" }, isVisible);
            return itemrow;
        }

        /// <summary>
        /// Returns empty when there is no session, and QueryListData treats that, like a blank DB
        /// name, as having no data.
        /// </summary>
        private string getDbName()
        {
            if (_session == null) return string.Empty;
            return _session.DBName;
        }

        //缓存当前账套下的价格类型
        public static Hashtable priceNameList = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Returns the session's cached PriceNameEntity list, loading it through
        /// PriceNameDomainService on first use; without a session or DB name, it returns a new
        /// empty list and neither queries nor caches.
        /// </summary>
        private List<PriceNameEntity> QueryListData()
        {
            var dbName = getDbName();
            if (string.IsNullOrWhiteSpace(dbName))
            {
                return new List<PriceNameEntity>();
            }
            // The cache key is the session's user identifier string, and the same session serves
            // as the IDBIdentifier naming the database. Each identifier therefore keeps its own
            // list until RemoveData or ClearData drops it.
            var key = _session.ToUserIdentifierString();
            if (!priceNameList.ContainsKey(key))
            {
                priceNameList[key] = domainService.GetListData(_session);
            }
            // Callers get the cached list itself, not a copy, so changing it changes what later
            // calls for the same key see.
            return (List<PriceNameEntity>)priceNameList[key] ?? new List<PriceNameEntity>();
        }

        /// <summary>
        /// 清除指定用户的价格类型缓存数据
        /// </summary>
        public void RemoveData(IUserIdentifier userIdentifier)
        {
            // Drops only this user's entry, so the next QueryListData for that identifier reloads
            // from the database; the empty-string PriceNameDto entry stays.
            var key = userIdentifier.ToUserIdentifierString();
            priceNameList.Remove(key);
        }

        /// <summary>
        /// 清除所有缓存
        /// </summary>
        public void ClearData()
        {
            // Besides emptying the table, this assigns a fresh synchronized Hashtable to the
            // static field, so code still holding the old instance sees it empty while new calls
            // use the new one.
            priceNameList.Clear();
            priceNameList = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// 价格换名 处理单据中的显示名
        /// </summary>
        public void PriceChangeDisplayNameHandle(IDbContext db, Dictionary<string, string> changeDisplayNames, int changeType = 0)
        {
            // Empties the whole cache, for every user and for the empty-string entry, before any
            // update, so later reads query the table again.
            ClearData();

            //更改单据价格显示的栏位名
            var DataPrintSerialSetlist = db.Select("select ID,ReasonValue from Sys_AuditingReason where ReasonValue<>''", null, db.Transaction);
            // {0} is filled with the row index, giving each statement its own parameter names so
            // that several updates can share one batch. Example: if rows 0 and 3 change, the batch
            // holds the statement using @ReasonValue0 and @ID0, followed by the one using
            // @ReasonValue3 and @ID3.
            var upSql = "update Sys_AuditingReason set ReasonValue=@ReasonValue{0} where ID=@ID{0};";
            var sql_upr = string.Empty;
            var sqlpr = new SqlDbParameters();
            var keys = changeDisplayNames.Select(a => a.Key.ToLower());
            for (int i = 0; i < DataPrintSerialSetlist.Count; i++)
            {
                bool is_up = false;
                var priceValue = "";//最新的废弃原因内容
                // ReasonValue holds comma-separated key=name pairs, and only the name of a pair
                // whose key matches is replaced. Example: "PreSalePrice1=Old,RetailPrice=Shop"
                // with {"presaleprice1": "New"} becomes "PreSalePrice1=New,RetailPrice=Shop".
                var ReasonValue = DataPrintSerialSetlist[i]["reasonvalue"].ToString();//取出废弃原因内容
                var ArryreasonValue = ReasonValue.Split(',');//通过逗号将字符串分开存入数组
                for (int j = 0; j < ArryreasonValue.Count(); j++)
                {
                    var haeve = ArryreasonValue[j].Split('=');//通过等号将字符串分开存入数组
                    // The pair's key is lowercased before the lookup, so it matches only lowercase
                    // dictionary keys, unless the dictionary was built with a case-insensitive
                    // comparer.
                    if (changeDisplayNames.TryGetValue(haeve[0].ToLower(), out var newName))
                    {
                        haeve[1] = newName;
                        ArryreasonValue[j] = haeve[0] + "=" + haeve[1];
                        is_up = true;
                    }
                }
                priceValue = string.Join(",", ArryreasonValue);
                // Only rows where at least one pair changed get parameters and a statement;
                // unchanged rows are not written back.
                if (is_up)
                {
                    sqlpr.Add("@ReasonValue" + i, priceValue);
                    sqlpr.Add("@ID" + i, DataPrintSerialSetlist[i]["id"]);
                    sql_upr += string.Format(upSql, i);
                }
            }
            if (!string.IsNullOrEmpty(sql_upr))
            {
                // All row updates go out in one Execute inside the caller's transaction, and
                // nothing is sent when no row changed.
                db.Execute(sql_upr, sqlpr, db.Transaction);
            }
            // changeType picks the tables: 0, the default, updates only Sys_RepLanguage, 1 updates
            // only Bas_PriceNameSet, and any other value updates both. The Sys_AuditingReason
            // rewrite above runs in every case.
            if (changeType != 0)
            {
                // Dictionary keys are used unchanged as FiledName values, with one parameter
                // object for each entry.
                db.Execute("update Bas_PriceNameSet set SetName=@value where FiledName=@filedName;", changeDisplayNames.Select(a => new { value = a.Value, filedName = a.Key }), db.Transaction);
            }

            if (changeType != 1)
            {
                // Here each key gets a "ptype_" prefix to match PlaceholderKey; for example, key
                // "RetailPrice" updates placeholder "ptype_RetailPrice".
                db.Execute("update Sys_RepLanguage set Value=@value where PlaceholderKey=@filedName;", changeDisplayNames.Select(a => new { value = a.Value, filedName = "ptype_" + a.Key }), db.Transaction);
            }
        }
        #region 【6.24.4.1.1	优化IQC检验登记】 2022.02.23

        /// <summary>
        /// 根据系统价格名称获取列表信息
        /// </summary>
        public PriceNameDto GetListData(string defaultName)
        {
            // Reads the full list through the empty-string cache entry and returns the first entry
            // whose DefaultName equals defaultName under string.Compare, which is case-sensitive
            // and culture-based.
            var data = GetListData();
            foreach (var item in data)
            {
                if (string.Compare(item.DefaultName, defaultName) == 0)
                {
                    return item;
                }
            }
            // A miss returns a new PriceNameDto rather than null, so it shows up as default field
            // values.
            return new PriceNameDto();
        }
        /// <summary>
        /// 获取价格类型
        /// </summary>
        public List<PriceNameDto> GetListData(int[] key)
        {
            List<PriceEnum> priceList = new List<PriceEnum>();
            for (int i = 0; i < key.Length; i++)
            {
                // Each int is cast to PriceEnum without checking that the value is defined; an
                // empty array ends up returning every entry.
                priceList.Add((PriceEnum)key[i]);
            }
            return GetListData(priceList.ToArray());
        }

        public List<PriceNameDto> GetListData(PriceEnum[] priceList)
        {
            // The new PriceNameSet uses the same factory and is queried only when the cache entry
            // is missing or empty.
            return GetListData(priceList, new PriceNameSet(_dbConnectionFacotry));
        }
        /// <summary>
        /// 获取所有数据
        /// </summary>
        public List<PriceNameDto> GetListData()
        {
            return GetListData(new PriceNameSet(_dbConnectionFacotry));
        }
        /// <summary>
        /// 获取指定表价格字段
        /// </summary>
        public List<PriceNameDto> GetListData(PriceEnum[] key, PriceNameSet clsGetData)
        {
            List<PriceNameDto> rList = new List<PriceNameDto>();
            // Always reads the full cached list first, and the filtering happens in memory.
            List<PriceNameDto> rListAll = GetListData(clsGetData);

            // An empty key array means no filter, so the method returns the cached list itself.
            if (key.Length == 0) return rListAll;
            for (int i = 0; i < rListAll.Count; i++)
            {
                // Kept entries follow the table's order, not the order of key, and a key repeated
                // in the array still yields its entry only once.
                if (Array.IndexOf(key, (PriceEnum)(rListAll[i].ID)) >= 0)
                {
                    rList.Add(rListAll[i]);
                }
            }
            return rList;
        }

        public List<PriceNameDto> GetListData(PriceNameSet clsGetData)
        {
            // The entry is keyed by the empty string, not by database or user, so one list serves
            // every caller; it shares the Hashtable with QueryListData's per-user entries.
            string DBName = string.Empty;
            // A missing entry is loaded and stored. An existing but empty entry, such as the one
            // RemoveData() leaves, is reloaded, so an empty table result is queried again on every
            // call.
            if (!priceNameList.ContainsKey(DBName))
            {
                priceNameList[DBName] = clsGetData.GetListData();
                return (List<PriceNameDto>)priceNameList[DBName] ?? new List<PriceNameDto>();
            }
            else
            {
                List<PriceNameDto> list = (List<PriceNameDto>)priceNameList[DBName] ?? new List<PriceNameDto>();
                if (list.Count <= 0)
                {
                    priceNameList[DBName] = clsGetData.GetListData();
                }
                return (List<PriceNameDto>)priceNameList[DBName] ?? new List<PriceNameDto>();
            }
        }
        /// <summary>
        /// 清空价格名称缓存数据
        /// </summary>
        public void RemoveData()
        {
            string DBName = string.Empty;

            // Stores an empty list instead of removing the key, and GetListData(PriceNameSet)
            // reloads when it finds that; per-user entries are untouched.
            priceNameList[DBName] = new List<PriceNameDto>();

        }

        #endregion
    }
}
