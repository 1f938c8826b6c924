/*
 * Backs a picker where the operator chooses which stocks, workshops and outsourcing suppliers a
 * price code draws from, and saves that choice. Initialize decides from pricecode which of the
 * three lists to show. It then runs three loaders, each adding an "all" flag and a row list to one
 * HashObject that is placed in Context as DataSource. When HasDataSource is set, a loader uses the
 * ids sent with the page; otherwise it reads them from the Bill_SelfMadeProfit_CostPriceConfig row
 * for the pricecode, treating "0" or empty as all. The web methods return unfiltered lists, and
 * SaveConfig writes the three id strings back to that row.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Common;
using Newtonsoft.Json;
using TelriDor.Web.Config;
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit
{
    /// <summary>
    /// MRP查询方案
    /// </summary>
    [Serializable]
    public class SelfMadeProfitChooseStockPageParams : PageBaseParams
    {
        /// <summary>
        /// 标识ID(必须)
        /// </summary>
        public string pricecode { set; get; }

        /// <summary>
        /// 是否查看操作
        /// </summary>
        public bool IsView { get; set; }

        /// <summary>
        /// When true, the loaders use KIDs, WIDs and SubcontractBIDs from the request instead of
        /// the stored config, as long as the matching string is not empty.
        /// </summary>
        public bool HasDataSource { get; set; }

        /// <summary>
        /// Comma-separated stock KIDs; "0" means all stocks, and SaveConfig turns "undefined" into
        /// "0".
        /// </summary>
        public string KIDs { get; set; }

        /// <summary>
        /// Comma-separated workshop WIDs, with the same "0" rule.
        /// </summary>
        public string WIDs { get; set; }

        /// <summary>
        /// Comma-separated supplier BIDs, with the same "0" rule.
        /// </summary>
        public string SubcontractBIDs { get; set; }

    }
    /// <summary>
    /// Report controller whose Context receives the show flags, the DataSource hash and the masking
    /// texts used to render the picker.
    /// </summary>
    public class SelfMadeProfitChooseStock : ReportBaseController<SelfMadeProfitChooseStockPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            var result = new HashObject();

            string pricecode = pageParams.pricecode;

            // Only "goodscostprice" shows all three lists. "stockcostprice", "workshopcostprice"
            // and "subcontractcostprice" each show just their own list, and any other code shows
            // none, yet all three loaders still run.
            base.Context["showstock"] = pricecode == "goodscostprice" || pricecode == "stockcostprice";
            base.Context["showworkshop"] = pricecode == "goodscostprice" || pricecode == "workshopcostprice";
            base.Context["showsubcontract"] = pricecode == "goodscostprice" || pricecode == "subcontractcostprice";
            // Each loader adds its own two keys (wtypeall/wtypeinfos, btypeall/btypeinfos,
            // ktypeall/ktypeinfos) exactly once on every path, so the three calls share result
            // without clashing.
            GetMRPWorkShop(base.pageParams, result);
            GetMRPSubcontract(base.pageParams, result);
            GetMRPStock(base.pageParams, result);
            base.Context["DataSource"] = result;

            // An empty replacement text leaves the code or name column visible. When the operator
            // lacks the matching column-view permission, "****" is shown in its place; for
            // suppliers only the code is covered.
            this.Context["WtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_CODE_VIEV ? "" : "****";
            this.Context["WtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? "" : "****";
            this.Context["KtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_KTYPE_CODE_VIEV ? "" : "****";
            this.Context["KtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? "" : "****";
            this.Context["BtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_BTYPE_CODE_VIEV ? "" : "****";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        /// <summary>
        /// 只保留逗号分隔的数字ID
        /// </summary>
        private static string ToIdList(string ids)
        {
            // Returns the literal "NULL" when nothing usable remains, so the callers' IN (NULL)
            // test matches no row and every row comes back with selected = 0.
            if (string.IsNullOrEmpty(ids))
                return "NULL";
            // Keeps only entries that parse as whole numbers, so only integers are joined into the
            // SQL text; for example " 3, x,5 " gives "3,5".
            var list = ids.Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out _)).ToList();
            return list.Count == 0 ? "NULL" : string.Join(",", list);
        }

        /// <summary>
        /// Sets ktypeall to 1 with a null ktypeinfos when all stocks apply. Otherwise it sets
        /// ktypeall to 0 and fills ktypeinfos with the leaf stocks (sonnum=0), marking selected = 1
        /// for the chosen KIDs. An empty query result also gives a null ktypeinfos.
        /// </summary>
        private void GetMRPStock(SelfMadeProfitChooseStockPageParams pageParams, HashObject result)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // 如果本来有数据，就按照当前数据来
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.KIDs))
                {
                    // A request value of "0" means all stocks, so no list is loaded.
                    if (pageParams.KIDs == "0")
                    {
                        result.Add("ktypeall", 1);
                        result.Add("ktypeinfos", null);
                    }
                    else
                    {
                        result.Add("ktypeall", 0);

                        // On this path, leaf stocks are listed without filtering on ParID.
                        var ktypeinfos = dbContext.Select("SELECT KID,UserCode,FullName,CASE WHEN KID IN (" + ToIdList(pageParams.KIDs) + ") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_Stock WHERE sonnum=0 ");
                        if (ktypeinfos == null || ktypeinfos.Count == 0)
                        {
                            result.Add("ktypeinfos", null);
                        }
                        else
                        {
                            result.Add("ktypeinfos", ktypeinfos);
                        }
                    }
                }
                else//从数据库查找
                {
                    var param = new SqlDbParameters();
                    param.Add("@operator", SessionManager.EID);
                    param.Add("@pricecode", pageParams.pricecode);
                    // Only the first config row for the pricecode is read; if there is no row, all
                    // stocks apply.
                    var config = dbContext.SelectFirstRow("SELECT kids FROM Bill_SelfMadeProfit_CostPriceConfig WHERE pricecode=@pricecode", param);
                    if (config == null || config.Count == 0)
                    {
                        result.Add("ktypeall", 1);
                        result.Add("ktypeinfos", null);
                    }
                    else
                    {
                        string kids = config.GetValue<string>("kids", string.Empty);
                        // An empty or "0" kids column also means all stocks.
                        if (string.IsNullOrEmpty(kids) || kids == "0")
                        {
                            result.Add("ktypeall", 1);
                            result.Add("ktypeinfos", null);
                        }
                        else
                        {
                            result.Add("ktypeall", 0);


                            // On this path, stocks whose ParID is 'root' are left out.
                            var ktypeinfos = dbContext.Select("SELECT KID,UserCode,FullName,CASE WHEN KID IN (" + ToIdList(kids) + ") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_Stock WHERE sonnum=0 AND ParID<>'root' ");
                            if (ktypeinfos == null || ktypeinfos.Count == 0)
                            {
                                result.Add("ktypeinfos", null);
                            }
                            else
                            {
                                result.Add("ktypeinfos", ktypeinfos);
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Lists every leaf stock as unselected for the picker, and returns null rather than an
        /// empty list when there are none.
        /// </summary>
        [WebMethod("", false)]
        /// <summary>
        /// 获取仓库信息数据
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetStock()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@operator", SessionManager.EID);
                var sql = "SELECT KID,UserCode,FullName,0 AS selected FROM dbo.Bas_Stock WHERE sonnum=0 ";

                var dt = dbContext.Select(sql, param);
                if (dt == null || dt.Count == 0)
                    return null;
                else
                    return dt;
            }
        }

        /// <summary>
        /// Workshop version of the GetMRPStock flow, writing wtypeall and wtypeinfos. The return
        /// after a missing config row only skips the else block.
        /// </summary>
        private void GetMRPWorkShop(SelfMadeProfitChooseStockPageParams pageParams, HashObject result)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.WIDs))
                {
                    if (pageParams.WIDs == "0")
                    {
                        result.Add("wtypeall", 1);
                        result.Add("wtypeinfos", null);
                    }
                    else
                    {
                        result.Add("wtypeall", 0);

                        // This request path excludes root-parented workshops while the config path
                        // below does not, the reverse of the stock loader.
                        var wtypeinfos = dbContext.Select("SELECT WID,UserCode,FullName,CASE WHEN WID IN (" + ToIdList(pageParams.WIDs) + ") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_WorkShop WHERE sonnum=0 AND ParID<>'root' ");
                        if (wtypeinfos == null || wtypeinfos.Count == 0)
                        {
                            result.Add("wtypeinfos", null);
                        }
                        else
                        {
                            result.Add("wtypeinfos", wtypeinfos);
                        }
                    }
                }
                else
                {
                    var param = new SqlDbParameters();
                    param.Add("@operator", SessionManager.EID);
                    param.Add("@pricecode", pageParams.pricecode);
                    var config = dbContext.SelectFirstRow("SELECT wids FROM Bill_SelfMadeProfit_CostPriceConfig WHERE pricecode=@pricecode", param);
                    if (config == null || config.Count == 0)
                    {
                        result.Add("wtypeall", 1);
                        result.Add("wtypeinfos", null);
                        return;
                    }
                    else
                    {

                        string wids = config.GetValue<string>("wids", string.Empty);
                        if (string.IsNullOrEmpty(wids) || wids == "0")
                        {
                            result.Add("wtypeall", 1);
                            result.Add("wtypeinfos", null);
                        }
                        else
                        {
                            result.Add("wtypeall", 0);

                            var wtypeinfos = dbContext.Select("SELECT WID,UserCode,FullName,CASE WHEN WID IN (" + ToIdList(wids) + ") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_WorkShop WHERE sonnum=0 ");
                            if (wtypeinfos == null || wtypeinfos.Count == 0)
                            {
                                result.Add("wtypeinfos", null);
                            }
                            else
                            {
                                result.Add("wtypeinfos", wtypeinfos);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Workshop counterpart of GetStock: every leaf workshop with selected = 0, or null when
        /// there are none.
        /// </summary>
        [WebMethod("", false)]
        /// <summary>
        /// 获取车间信息数据
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetWorkShop()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@operator", SessionManager.EID);
                var sql = "SELECT WID,UserCode,FullName,0 AS selected FROM dbo.Bas_WorkShop WHERE sonnum=0 ";

                var dt = dbContext.Select(sql, param);
                if (dt == null || dt.Count == 0)
                    return null;
                else
                    return dt;
            }
        }

        /// <summary>
        /// Supplier version of the same flow, limited to outsourcing suppliers (IsOutsourcing=1)
        /// that are leaves and not root-parented. BID is aliased as SubcontractBID in the returned
        /// rows.
        /// </summary>
        private void GetMRPSubcontract(SelfMadeProfitChooseStockPageParams pageParams, HashObject result)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                if (pageParams.HasDataSource && !string.IsNullOrEmpty(pageParams.SubcontractBIDs))
                {
                    if (pageParams.SubcontractBIDs == "0")
                    {
                        result.Add("btypeall", 1);
                        result.Add("btypeinfos", null);
                    }
                    else
                    {
                        result.Add("btypeall", 0);

                        var subcontractinfos = dbContext.Select("SELECT BID SubcontractBID,UserCode,FullName,CASE WHEN BID IN (" + ToIdList(pageParams.SubcontractBIDs) + ") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_Btype WHERE sonnum=0 AND IsOutsourcing=1   AND ParID<>'root' ");
                        if (subcontractinfos == null || subcontractinfos.Count == 0)
                        {
                            result.Add("btypeinfos", null);
                        }
                        else
                        {
                            result.Add("btypeinfos", subcontractinfos);
                        }
                    }
                }
                else
                {
                    var param = new SqlDbParameters();
                    param.Add("@operator", SessionManager.EID);
                    param.Add("@pricecode", pageParams.pricecode);

                    var config = dbContext.SelectFirstRow("SELECT subcontractbids FROM Bill_SelfMadeProfit_CostPriceConfig WHERE pricecode=@pricecode", param);
                    if (config == null || config.Count == 0)
                    {
                        result.Add("btypeall", 1);
                        result.Add("btypeinfos", null);
                        return;
                    }
                    else
                    {

                        string subcontractbids = config.GetValue<string>("subcontractbids", string.Empty);
                        if (string.IsNullOrEmpty(subcontractbids) || subcontractbids == "0")
                        {
                            result.Add("btypeall", 1);
                            result.Add("btypeinfos", null);

                        }
                        else
                        {
                            result.Add("btypeall", 0);

                            var subcontractinfos = dbContext.Select("SELECT BID SubcontractBID,UserCode,FullName,CASE WHEN BID IN (" + ToIdList(subcontractbids) + ") THEN 1 ELSE 0 END AS selected FROM dbo.Bas_BType WHERE sonnum=0 AND IsOutsourcing=1  AND ParID<>'root' ");
                            if (subcontractinfos == null || subcontractinfos.Count == 0)
                            {
                                result.Add("btypeinfos", null);
                            }
                            else
                            {
                                result.Add("btypeinfos", subcontractinfos);
                            }
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Uses the same supplier filter as GetMRPSubcontract, with selected = 0, or returns null
        /// when nothing matches.
        /// </summary>
        [WebMethod("", false)]
        /// <summary>
        /// 获取委外供应商数据
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetSubcontract()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@operator", SessionManager.EID);
                var sql = "SELECT BID SubcontractBID,UserCode,FullName,0 AS selected FROM dbo.Bas_BType WHERE sonnum=0 AND IsOutsourcing=1 AND ParID<>'root'";

                var dt = dbContext.Select(sql, param);
                if (dt == null || dt.Count == 0)
                    return null;
                else
                    return dt;
            }
        }

        /// <summary>
        /// Returns an empty string on success or the exception message on failure, so callers check
        /// for a non-empty result rather than catching.
        /// </summary>
        [WebMethod("", false)]
        /// <summary>
        /// 保存成本取价配置
        /// </summary>
        /// <returns></returns>
        public string SaveConfig(SelfMadeProfitChooseStockPageParams param)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Starts a transaction unless the context already has one, so the update and
                    // commit below run inside it.
                    if (!dbContext.HasBeginTransaction())
                    {
                        dbContext.BeginTransaction();
                    }

                    var paramSql = new SqlDbParameters();
                    // The string "undefined" in any id field is stored as "0", which the loaders
                    // read as all.
                    if (param.WIDs == "undefined")
                    { param.WIDs = "0"; }
                    if (param.KIDs == "undefined")
                    { param.KIDs = "0"; }
                    if (param.SubcontractBIDs == "undefined")
                    { param.SubcontractBIDs = "0"; }
                    paramSql.Add("@WIDs", param.WIDs);
                    paramSql.Add("@KIDs", param.KIDs);
                    paramSql.Add("@SubcontractBIDs", param.SubcontractBIDs);
                    paramSql.Add("@pricecode", param.pricecode);

                    // Only updates an existing row for the pricecode. If there is none, nothing is
                    // written and the method still returns an empty string.
                    dbContext.Execute("Update Bill_SelfMadeProfit_CostPriceConfig SET KIDS=@KIDs,WIDS=@WIDs,SubcontractBIDs=@SubcontractBIDs WHERE pricecode=@pricecode ",
                        paramSql, dbContext.Transaction);

                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }

                    return "";
                }
                catch (Exception ex)
                {

                    // Logs the message, rolls back if a transaction is open, and returns the
                    // message as the result.
                    IocInstance.Log.Error("成本取价保存指定仓库、车间、委外异常：" + ex.Message);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }

                    return ex.Message;
                }

            }
        }

    }
}
