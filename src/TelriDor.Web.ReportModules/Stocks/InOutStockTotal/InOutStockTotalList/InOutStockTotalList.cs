/*
 * Serves the tree version of the stock in/out summary report. Initialize registers an
 * InOutStockTotalListDataProvider, reads the Sys_StockTotal_Config row for the session's EID to
 * set the money and product-type display flags, and puts permission and unit flags into Context.
 * GetConfig reads the same row and returns its settings as one underscore-joined string, removing
 * or adding the 703-705 and 802-805 bill type codes depending on ProdcutClassify.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalList
{
    public class InOutStockTotalList : ReportBaseController<InOutStockTotalListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new InOutStockTotalListDataProvider(pageParams);
            if (SysDataSetting.ProdcutClassify== "1" || SysDataSetting.ProdcutClassify == "999")
            {
                Context["ShowProduct"] = true;
            }
            else
            {
                Context["ShowProduct"] = false;
            }
            // showsp is never changed, so it always reaches Context as true; showJe turns false
            // only when the stored IsShowMoney converts to false.
            bool showsp = true, showJe = true;
            int xsspChecked = 0;
            DataRow dr = GetUserStockConfig();
            if (dr != null)
            {
                if (!Convert.ToBoolean(dr["IsShowMoney"])) showJe = false;


                // IsShowPType is remapped through the array: 0 gives 1, 1 gives 0 and 2 gives 2. A
                // value outside 0-2 throws IndexOutOfRangeException, and a non-numeric one makes
                // int.Parse throw FormatException.
                xsspChecked = new int[] { 1, 0, 2 }[int.Parse(dr["IsShowPType"].ToString())];
            }
            Context["showsp"] = showsp;
            Context["xsspChecked"] = xsspChecked;
            Context["showJe"] = showJe;
            Context["isExport"] = LimitSetting.LIMIT_GOODS_COLLECT_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_COLLECT_PRINT;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // PageID matches the prefix InitConfigId uses, which yields
            // "LIMIT_GOODS_COLLECT_SEARCH_0".
            return new ReportPageInfo { PageID = "LIMIT_GOODS_COLLECT_SEARCH", PageTitle = "进销存汇总表树形表" };
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string prefix = "LIMIT_GOODS_COLLECT_SEARCH";
            return string.Format("{0}_0", prefix);
        }
        /// <summary>
        /// 获取configid
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetConfig()
        {
            bool showJe = true;
            string BillTypeList = "";
            bool includeAdj = true;
            DataRow dr = null;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters spm = new SqlDbParameters();
                spm.Add("@eid", SessionManager.EID);
                dr = dbContext.ExecuteFirstRowSQL("select * from Sys_StockTotal_Config where eid=@eid", spm);
            }

            if (dr != null)
            {
                showJe = Convert.ToInt32(dr["IsShowMoney"]) == 1;
                includeAdj = Convert.ToInt32(dr["IsIncludeStockAdjust"]) == 1;
                BillTypeList = dr["BillTypeList"].ToString();
                // When ProdcutClassify is "0", each code is removed together with its leading
                // comma, e.g. "34,703,704" becomes "34"; Replace removes every occurrence of the
                // substring.
                if (SysDataSetting.ProdcutClassify == "0")
                {
                    BillTypeList = BillTypeList.Replace(",703","");
                    BillTypeList = BillTypeList.Replace(",704", "");
                    BillTypeList = BillTypeList.Replace(",705", "");
                    BillTypeList = BillTypeList.Replace(",802", "");
                    BillTypeList = BillTypeList.Replace(",803", "");
                    BillTypeList = BillTypeList.Replace(",804", "");
                    BillTypeList = BillTypeList.Replace(",805", "");
                }

            }
            else
            {
                showJe = true;
                includeAdj = true;
                // The extra codes are appended only for ProdcutClassify "1" or "999", the same
                // values that turn ShowProduct on in Initialize.
                BillTypeList = "34,45,215,14,17,21,23,161,160,16,11,305,6,9,-17,-21,-161,-160,183,-16,57,202,201";
                if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                {
                    BillTypeList += ",703,704,705,802,803,804,805";
                }
            }
            return showJe.ToString() + "_" + BillTypeList + "_" + includeAdj.ToString();
        }
        /// <summary>
        /// 获取客户库存单据配置
        /// </summary>
        /// <returns></returns>
        private DataRow GetUserStockConfig()
        {
            // This runs the same lookup as GetConfig; Initialize keeps its default flags when the
            // result is null.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters spm = new SqlDbParameters();
                spm.Add("@eid", SessionManager.EID);
                return dbContext.ExecuteFirstRowSQL("select * from Sys_StockTotal_Config where eid=@eid", spm);
            }
        }
    }
}
