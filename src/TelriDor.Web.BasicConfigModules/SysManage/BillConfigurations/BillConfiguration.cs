/*
 * Serves the bill-settings page. Initialize reads the stored settings through
 * FunctionConfigHelper, turns them into a BillConfigEntity and fills Context with that options
 * object plus flags and option-list strings taken from UserConfigSetting, SysDataSetting and
 * VersionInfo. Web methods then let the page check whether a setting may be changed, save the
 * edited entity and maintain the per-bill-type numbering rules in Sys_CodeConfig. Save writes the
 * options that have a known FromType through a stored procedure and then clears both settings
 * caches. The small types at the end are a permission stub for the page, a property attribute
 * carrying a FromType, and a Json.NET resolver that lower-cases property names.
 */
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using static TelriDor.DbConnection.CustomDapperExtensions;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations
{
    /// <summary>
    /// Each method that touches the database creates its own context from IDbContextFactory and
    /// disposes it when its using block ends, so no connection is kept between calls.
    /// </summary>
    public class BillConfiguration : ParamsPagerController
    {
        /// <summary>
        /// Resolved from the container when the controller is built; in this class only SaveOptions
        /// writes through it, while the other methods log through Log or LogWrite.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        public override void Initialize()
        {
            base.Initialize();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var config = new FunctionConfigHelper(db);
                var ajaxSerializer = JavaScriptSerializer.CreateInstance();
                var entity = ajaxSerializer.ConvertToType<BillConfigEntity>(config.Settings);
                var optionsmodel = JsonConvert.SerializeObject(entity, new JsonSerializerSettings { ContractResolver = new LowerPropertyNamesContractResolver() });
                // The flag is the inverse of the stored value. A PaymentForPtype of 1 disables the
                // payment-for-bill setting, and any other value enables it.
                if (entity.PaymentForPtype == 1)
                {
                    Context["paymenforbillenabled"] = false;
                }
                else
                {
                    Context["paymenforbillenabled"] = true;
                }

                // Both price-control flags start false. Each one becomes true when its check
                // setting is anything other than the string "1", including null or empty. For
                // example, a TopBuyPriceCheck of "0" gives enablehighcontrolprice = true.
                Context["enablelowcontrolprice"] = false;
                Context["enablehighcontrolprice"] = false;
                if (entity.TopBuyPriceCheck != "1")
                {
                    Context["enablehighcontrolprice"] = true;
                }

                if (entity.LowSalePriceCheck != "1")
                {
                    Context["enablelowcontrolprice"] = true;
                }

                Context["Options"] = ajaxSerializer.DeserializeObject(optionsmodel);
                Context["IsT9"] = VersionInfo.IsS9Version();
                Context["IsS1"] = VersionInfo.IsS1Version();
                // From here most entries copy UserConfigSetting switches as they are. The derived
                // ones are ShowSerialsCheck, which is the negation of serialRelation;
                // ShowAllotVirtualQty, which is true only when Costing is 3; and
                // UseProduceAndValidDate, which needs both date switches on.
                Context["IsInvoice"] = UserConfigSetting.IsInvoice;
                Context["IsCombination"] = UserConfigSetting.CombinAtionProduct;
                Context["ShowAllotVirtualQty"] = UserConfigSetting.Costing == 3;
                Context["ShowSerialsCheck"] = !UserConfigSetting.serialRelation;
                Context["UseRelectronWeigh"] = UserConfigSetting.userelectronweigh;
                Context["UseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
                Context["UseProduceDate"] = UserConfigSetting.IfUseProduceDate;
                Context["UseFreeItem"] = UserConfigSetting.IsFreeItem;
                Context["SaveOnlyReferBill"] = UserConfigSetting.allowsaveonlyreferbill;
                Context["UseProduceAndValidDate"] = UserConfigSetting.IfUseProduceDate && UserConfigSetting.IfUseValidDate;
                // GetPrePriceEntries opens a second context of its own while this one is still
                // open.
                Context["PrePriceEntries"] = GetPrePriceEntries();
                Context["CanModify"] = config.CanModify;
                // Option lists use the comma-separated "value=label" form. The fourth entry,
                // "3=...", is appended only when the version is neither S1 nor S3, so on S1 the
                // list has three entries.
                Context["BillHeadCateList"] = "0=销售类,1=采购类,2=仓储类" + (VersionInfo.IsS1OrS3Version() ? "" : ",3=维修类");
                Context["ShowSaleCategory"] = true;
                Context["ShowBuyCategory"] = true;
                Context["ShowStockCategory"] = true;
                Context["ShowArapCategory"] = true;
                Context["ShowCostCategory"] = true;
                Context["ShowOtherCategory"] = UserConfigSetting.UseVipManage;
                Context["ShowFixedCategory"] = UserConfigSetting.Assets == 1;
                Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
                Context["StockCategoryTitle"] = VersionInfo.IsS1OrS3Version() ? "仓储类" : "仓储运输类";
                // This entry is an integer 1 or 0 rather than a bool, and it follows the same
                // IsS1OrS3Version test as StockCategoryTitle.
                Context["IsT3Version"] = VersionInfo.IsS1OrS3Version() ? 1 : 0;
                Context["isvirtualstockenabled"] = UserConfigSetting.isVirtualStock;
                Context["usevipmanage"] = UserConfigSetting.UseVipManage;
                Context["salerecordsalebackenabled"] = UserConfigSetting.CostPriceSaleBack;
                Context["SamePtypebtypMulcodeEnabled"] = Convert.ToBoolean(entity.IfMultiCode);
                Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
                Context["generatebuybilltonumlist"] = GetGenerateBuyBillToBumList(); //生成采购单按缺货数量
                Context["subontractbasecalcurulelist"] = getSubontractbasecalcurulelist(); //委外加工费率计费基数
                Context["querygoodsnullstockqtytext"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999" ? "选择商品时未选择仓库(车间、委外加工单位)，库存数量显示为全部库存(车间、委外加工单位)数量" : "选择商品时未选择仓库，库存数量显示为全部库存数量";
            }
        }

        [WebMethod]
        public bool RecountQty()
        {
            // Both recount procedures run in order on one context without a transaction. If the
            // second one throws, the first one's work stays in place, and the method still logs
            // the error and returns false.
            var flag = true;
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    db.ExecuteNonQueryProcedure("QP_Recount_OrderQty_Update");
                    db.ExecuteNonQueryProcedure("QP_Recount_DraftQty");
                }
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// 是否可以修改结算方式参与往来账  设置为不参与往来账时，判断是否存在由此选择的单据，提示不可以修改(T3有 6-订货通知单、10-询价单)
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CheckPaymentForBill()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Counts non-red-word (RedWord = 0) rows of bill types 66 and 4 in Bill_ARAPIndex
                // whose BillNumberId does not appear as a MoneyBillNumberID in bill_CompleteTotal.
                string sql = @"  
                                    SELECT    COUNT(1) AS COUNT
                                    FROM      dbo.Bill_ARAPIndex
                                    WHERE     BillType IN ( 66, 4 )
                                            AND BillNumberId NOT IN ( SELECT    MoneyBillNumberID
                                                                        FROM      bill_CompleteTotal )
                                            AND RedWord = 0
                                ";
                var dt = db.QueryDataTable(sql);
                // Returns true only when the count is zero. It returns false when the count is
                // above zero, and also when the query returns no table or no row.
                if (dt == null || dt.Rows.Count == 0) return false;
                return ((int)dt.Rows[0][0]) == 0;
            }
        }

        /// <summary>
        /// 店铺往来账设置为使用，判断是否使用了往来账相关的功能，提示不可以修改 （销售出库单（审核） ,其他往来查账单(审核)，银行往来账单(审核)）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CheckPayMentForPtype()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Adds three counts, each limited to RedWord 0 with SettleStyle and SettleState
                // not equal to 2. The first counts sale bills referenced as GoodsBillID in
                // Bill_CompleteTotal with a BillType other than 404. The second counts ARAP bills
                // not referenced as MoneyBillNumberID. The third counts ARAP bills referenced in
                // Bill_ChargeOffBill. For example, counts of 0, 3 and 1 sum to 4, so the method
                // returns false.
                string sql = @"SELECT  SUM(COUNT) AS sum
                        FROM    ( SELECT    COUNT(1) AS COUNT
                                  FROM      dbo.Bill_SaleIndex
                                  WHERE     BillNumberId IN ( SELECT  DISTINCT
                                                                        GoodsBillID
                                                              FROM      dbo.Bill_CompleteTotal
                                                              WHERE     BillType != 404
                                                                        AND BillType != 404 )
                                            AND SettleStyle != 2
                                            AND SettleState != 2
                                            AND RedWord = 0
                                
                                  UNION ALL
                                  SELECT    COUNT(1) AS COUNT
                                  FROM      dbo.Bill_ARAPIndex
                                  WHERE     BillNumberId NOT IN ( SELECT    MoneyBillNumberID
                                                                      FROM      Bill_CompleteTotal )
                                            AND RedWord = 0
                                            AND SettleStyle != 2
                                            AND SettleState != 2

                                  UNION ALL
                                  SELECT    COUNT(1) AS COUNT
                                  FROM      dbo.Bill_ARAPIndex
                                  WHERE     BillNumberId IN ( SELECT  DISTINCT
                                                                        BillNumberID
                                                              FROM      dbo.Bill_ChargeOffBill )
                                            AND RedWord = 0
                                            AND SettleStyle != 2
                                            AND SettleState != 2
                                ) a;
                                ";
                var dt = db.QueryDataTable(sql);
                if (dt == null || dt.Rows.Count == 0) return false;
                return ((int)dt.Rows[0][0]) == 0;
            }
        }

        [WebMethod]
        public void Save(BillConfigEntity configEntity)
        {
            // The caches are cleared only after SaveOptions returns, so the next read through
            // UserConfigSetting or SysDataSetting loads the values just written.
            SaveOptions(configEntity);
            UserConfigSetting.InvalidateCache();
            SysDataSetting.InvalidateCache();
        }


        private void SaveOptions(BillConfigEntity config)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Only the exact string "False" becomes "0". Every other value becomes "1",
                    // including null, "True" and even "0".
                    config.saleOrderArLimit = config.saleOrderArLimit == "False" ? "0" : "1";
                    // The whole incoming entity is logged as JSON at Fatal level before anything
                    // is written.
                    this.Logger.Fatal($"单据配置（保存）：配置数据：{(string.IsNullOrEmpty(JsonConvert.SerializeObject(config)) ? "" : JsonConvert.SerializeObject(config))}");
                    db.BeginTransaction();
                    SaveSysOptions(config);
                    db.Commit();
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and rethrown after rollback, so Save does not
                    // invalidate the caches and the client sees the failure.
                    LogWrite.Exception(ex, null);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates its own context from the factory rather than receiving one from SaveOptions.
        /// </summary>
        private void SaveSysOptions(BillConfigEntity config)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // ConfigOptionsCreator turns the entity into key/value options. Options whose Type
                // is FromType.Unknown are skipped, and each remaining option is written with one
                // Web_SaveConfig call. A null value is stored as "0".
                foreach (var option in ConfigOptionsCreator.Instance.CreateConfigOptions(config).Where(item => item.Type != FromType.Unknown))
                {
                    param.Add("@ConfigName", option.ConfigKey);
                    param.Add("@value", option.ConfigValue ?? "0");
                    db.ExecuteNonQueryProcedure("Web_SaveConfig", param);
                }
            }
        }

        /// <summary>
        /// Sets isShow to 1 for the ids in ShowBillHeaderIds and to 0 for those in
        /// HideBillHeaderIds, in that order, so an id listed in both ends up hidden. Ids reach the
        /// SQL text only after ToIdList has reduced them to parsed integers.
        /// </summary>
        private void SaveBillHeaderOptions(BillConfigEntity configEntity)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                if (configEntity.ShowBillHeaderIds.IsNotNullOrEmpty())
                {
                    var showIds = ToIdList(configEntity.ShowBillHeaderIds);
                    // ToIdList returns an empty string when no entry parses, and in that case no
                    // UPDATE runs.
                    if (showIds.Length > 0)
                    {
                        db.Execute($"UPDATE dbo.BillHeadControlField SET isShow=1 WHERE id IN ( {showIds} ) ");
                    }
                }
                if (configEntity.HideBillHeaderIds.IsNotNullOrEmpty())
                {
                    var hideIds = ToIdList(configEntity.HideBillHeaderIds);
                    if (hideIds.Length > 0)
                    {
                        db.Execute($"UPDATE dbo.BillHeadControlField SET isShow=0 WHERE id IN ( {hideIds} ) ");
                    }
                }
            }
        }

        /// <summary>
        /// Splits on commas, trims each part, keeps only the parts that int.TryParse accepts and
        /// writes them back in invariant digit form. For example, "12, 7,abc,,-3" gives "12,7,-3",
        /// while null input throws on Split.
        /// </summary>
        private static string ToIdList(string ids)
        {
            var list = new List<string>();
            foreach (var id in ids.Split(','))
            {
                int value;
                if (int.TryParse(id.Trim(), out value))
                {
                    list.Add(value.ToString());
                }
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// Builds the list "0=name,1=name,...,12=name" from the first 13 rows by position, so each
        /// label index is the row's position, not its Id. Rows after the thirteenth are ignored.
        /// </summary>
        private string GetPrePriceEntries()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The query must return at least 13 rows; with fewer, a later Rows[n] throws
                // IndexOutOfRangeException. The lookup "setname" finds the SetName column because
                // DataTable matches column names case-insensitively when the match is unique.
                var dt = db.QueryDataTable(" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  dbo.Bas_PriceNameSet ps WHERE Id>=7 ");
                var sb = new List<string>();
                sb.Add("0=" + dt.Rows[0]["setname"].ToString());
                sb.Add("1=" + dt.Rows[1]["setname"].ToString());
                sb.Add("2=" + dt.Rows[2]["setname"].ToString());
                sb.Add("3=" + dt.Rows[3]["setname"].ToString());
                sb.Add("4=" + dt.Rows[4]["setname"].ToString());
                sb.Add("5=" + dt.Rows[5]["setname"].ToString());
                sb.Add("6=" + dt.Rows[6]["setname"].ToString());
                sb.Add("7=" + dt.Rows[7]["setname"].ToString());
                sb.Add("8=" + dt.Rows[8]["setname"].ToString());
                sb.Add("9=" + dt.Rows[9]["setname"].ToString());

                sb.Add("10=" + dt.Rows[10]["setname"].ToString());
                sb.Add("11=" + dt.Rows[11]["setname"].ToString());
                sb.Add("12=" + dt.Rows[12]["setname"].ToString());
                return string.Join(",", sb.ToArray());
            }
        }

        /// <summary>
        /// Returns one field list per distinct tabtype, keyed by that tabtype. DISTINCT keeps
        /// Dictionary.Add from meeting a duplicate key.
        /// </summary>
        private Dictionary<string, IHashObjectList> GetBillHeaderFields()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dict = new Dictionary<string, IHashObjectList>();
                var list = db.Select("SELECT DISTINCT tabtype from BillHeadControlField ");
                var allfields = db.QueryDataTable("SELECT  b.id,b.NameField,FullName,num,BillType,tabtype,isShow FROM  dbo.BillHeadControlField b order by b.BillType,b.num");
                for (int i = 0; i < allfields.Rows.Count; i++)
                {
                    // Rewrites every billtype cell by comparing its text with "1". All later
                    // filtering works on this changed table.
                    allfields.Rows[i]["billtype"] = allfields.Rows[i]["billtype"].ToString() == "1" ? true : false;
                }
                foreach (IHashObject item in list)
                {
                    var tab = FilterHeaderFileds(allfields, item.GetValue<string>("tabtype"));
                    dict.Add(item.GetValue<string>("tabtype"), DbHelper.DataTableToObjectList(tab));
                }
                return dict;
            }
        }

        /// <summary>
        /// Clone copies only the schema. DataTable.Select then picks the rows matching the tabtype
        /// filter, ordered by num, and each one is copied column by column into the new table. For
        /// example, classify "2" gives the filter tabtype='2'.
        /// </summary>
        private static DataTable FilterHeaderFileds(DataTable fields, string classify)
        {
            var cloneDt = fields.Clone();
            var row = fields.Select(string.Format("tabtype='{0}'", classify), "num");
            foreach (DataRow r in row)
            {
                var nr = cloneDt.NewRow();
                foreach (DataColumn c in r.Table.Columns)
                {
                    nr[c.ColumnName] = r[c.ColumnName];
                }
                cloneDt.Rows.Add(nr);
            }
            return cloneDt;
        }

        #region 单据编号规则

        /// <summary>
        /// 根据类别获得单据种类
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetBillTypesByCategory(string category)
        {
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@chvoperatorid", SessionManager.EID);
            sqlparam.Add("@strbilltypes", category);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //前缀和自动编号之间的连接分隔符
                string codesplitter = new BillUtils().BillCodeSplit();

                //根据参数，得到单据编号显示对象
                var dt = db.QueryDataTable("Gp_SetCode", sqlparam, commandType: CommandType.StoredProcedure);

                //编号前缀
                for (int i = 0, len = dt.Rows.Count; i < len; i++)
                {
                    // Runs one Sys_CodeConfig lookup per returned row. When no row is found or its
                    // prefix is blank, the prefix comes from ApplicationUtil.CheckBillInfo for
                    // that bill type instead.
                    string prefix;
                    var sqlparam1 = new SqlDbParameters();
                    sqlparam1.Add("@chvBilltype", Convert.ToInt32(dt.Rows[i]["billtype"]));
                    var sql = "select prefix from Sys_CodeConfig where BillType = @chvBilltype";
                    var row = db.SelectFirstRow(sql.ToString(), sqlparam1);
                    if (row != null && !string.IsNullOrWhiteSpace((row.GetValue<string>("prefix")).AsEmptyIfNull()))
                    {
                        prefix = (row.GetValue<string>("prefix")).AsEmptyIfNull();
                        dt.Rows[i]["prebillcode"] = prefix + codesplitter + dt.Rows[i]["prebillcode"];
                    }
                    else
                    {
                        dt.Rows[i]["prebillcode"] = ApplicationUtil.CheckBillInfo(Convert.ToInt32(dt.Rows[i]["billtype"]), 2, 1) + codesplitter + dt.Rows[i]["prebillcode"];
                    }
                }

                return dt;
            }
        }

        /// <summary>
        /// 清空编号规则
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool ClearConfigOfBills()
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    db.Execute("TRUNCATE TABLE Sys_CodeConfig");
                }
                return true;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex, null);
                return false;
            }
        }

        /// <summary>
        /// 把单据编号规则应用与其它单据
        /// </summary>
        /// <param name="fromBillType"></param>
        /// <param name="ifUsedKType"></param>
        /// <param name="ifUsedDType"></param>
        /// <param name="ifUsedDealBType"></param>
        /// <param name="ifUsedWType"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CopyConfigToBills(int fromBillType, bool ifUsedKType, bool ifUsedDType, bool ifUsedDealBType, bool ifUsedWType)
        {
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@intBilltype", fromBillType);
            sqlparam.Add("@intIfKType", ifUsedKType ? 1 : 0);
            sqlparam.Add("@intIfDType", ifUsedDType ? 1 : 0);
            sqlparam.Add("@intIfDealBType", ifUsedDealBType ? 1 : 0);
            sqlparam.Add("@intIfWType", ifUsedWType ? 1 : 0);
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var rr = db.Execute("GP_ApplyToBillCode", sqlparam, null, null, System.Data.CommandType.StoredProcedure);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex, null);
                return false;
            }
        }

        /// <summary>
        /// 清空单个单据的编号规则
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ClearConfig(int billType)
        {
            // Deletes only the rows for the given bill type. A type with no rule deletes nothing
            // and still returns true.
            var sqlparam = new SqlDbParameters();
            sqlparam.Add("@Billtype", billType);
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    db.Execute("DELETE FROM dbo.Sys_CodeConfig WHERE Billtype = @Billtype", sqlparam);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex, null);
                return false;
            }
        }

        #endregion

        #region 其他

        /// <summary>
        /// 有效性校验：检查是否存在配送期内调出未签收的单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CheckIsExistAllotInTran()
        {
            // Each branch takes at most one row, so the result has zero, one or two rows. Any row
            // means some allot quantity above zero exists in either table.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @" SELECT TOP 1  1 FROM Main_GoodsStocks_Allot WHERE Qty > 0
                UNION ALL
                SELECT TOP 1  1 FROM Ini_Main_GoodsStocks_Allot WHERE Qty > 0";
                var dt = db.QueryDataTable(sql);
                if (dt == null || dt.Rows.Count == 0) return false;
                return true;
            }
        }

        /// <summary>
        /// 更新调出、调入单配送期内不允许签收的字段值
        /// </summary>
        /// <param name="cancel"></param>
        [WebMethod]
        public void UpdateAllotInTran(bool cancel)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlparam = new SqlDbParameters();
                // The stored value is the inverse of cancel: true writes 0, and false writes 1.
                // The update touches only draft bills (Draft = 1) of types 17 and 21.
                sqlparam.Add("@cancel", cancel ? 0 : 1);
                db.Execute("UPDATE dbo.Bill_StockIndex SET IsNeedAllotReceive = @cancel WHERE BillType IN (17,21) AND Draft = 1", sqlparam);
            }
        }

        /// <summary>
        /// 判断是否可以取消多条码功能
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanCancelMulbarcode()
        {
            // Returns true when some PID/BID pair has more than one row in Bas_PType_PBUsercode,
            // and false when every pair has at most one row or no table comes back.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @" SELECT TOP 1 PID,BID FROM Bas_PType_PBUsercode GROUP BY PID,BID HAVING COUNT(*) > 1";
                var dt = db.QueryDataTable(sql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 是否可以修改交货退货提前,判断订购单退货、询价单退货、询价应答单退货等
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CheckBackForOrder()
        {
            // Returns true only when none of the four bill tables holds a row with BackQty above
            // zero. An empty or missing result counts as no such row.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"select TOP 1 1 from dbo.Bill_OrderBill where BackQty>0
                            union all
                            select TOP 1 1 from dbo.Bill_AskPriceBill where BackQty>0
                            union all
                            select TOP 1 1 from dbo.Bill_PriceResponseBill where BackQty>0
                            union all
                            select TOP 1 1 from dbo.Bill_BuyRequestBill where BackQty>0";
                var dt = db.QueryDataTable(sql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 获得生成采购单按缺货数量选择项
        /// </summary>
        /// <returns></returns>
        private string GetGenerateBuyBillToBumList()
        {
            // Values 0 to 2 mean the same in both lists. Values 3 and 4 exist only when virtual
            // stock is on.
            if (UserConfigSetting.isVirtualStock)
            {
                return "0=原单数量,1=当前仓库账面缺货数量,2=所有仓库账面缺货数量,3=当前仓库虚拟缺货数量,4=所有仓库虚拟缺货数量";
            }
            else
            {
                return "0=原单数量,1=当前仓库账面缺货数量,2=所有仓库账面缺货数量";
            }
        }

        /// <summary>
        /// 获得委外加工费率计费基数选择项
        /// </summary>
        /// <returns></returns>
        private string getSubontractbasecalcurulelist()
        {
            // Two choices are offered when Gridtype is 1 or 4; any other Gridtype offers only
            // value 0.
            if (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4)
            {
                return "0=加工单价,1=加工含税单价";
            }
            else
            {
                return "0=加工单价";
            }
        }
    }

    /// <summary>
    /// Reports the page as a menu entry that is always shown, with no limit items and no page
    /// owners. GetPageOwner ignores its argument.
    /// </summary>
    public class BillConfigurationPageAction : IPageLimit
    {
        public bool IsMenu => true;

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }

    /// <summary>
    /// May be placed on properties only, once per property, and is not inherited by overriding
    /// properties. It only stores the FromType it is given.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class FromAttribute : System.Attribute
    {
        public FromType Type { get; }

        public FromAttribute(FromType fromType)
        {
            Type = fromType;
        }
    }

    public class LowerPropertyNamesContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Only the property name changes; values and other settings come from the default
        /// resolver. Null properties and empty names are returned untouched. ToLower uses the
        /// current culture, so "PaymentForPtype" becomes "paymentforptype".
        /// </summary>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);
            if (prop == null || string.IsNullOrEmpty(prop.PropertyName))
            {
                return prop;
            }

            prop.PropertyName = prop.PropertyName.ToLower();
            return prop;
        }
    }
}
