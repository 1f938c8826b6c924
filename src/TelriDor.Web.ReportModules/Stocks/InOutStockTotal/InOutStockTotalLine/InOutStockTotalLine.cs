/*
 * Serves the linear version of the stock in/out summary report. Initialize puts a provider built
 * from pageParams and several permission flags into Context. GetConfig reads the
 * Sys_StockTotal_Config row for the session's EID and returns it as one string. ExportExcel
 * fetches the provider registered for a page id, pulls every row and the totals, and passes them
 * to ExcelHelper, but only when LIMIT_GOODS_COLLECT_EXPORT is granted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine
{
    public class InOutStockTotalLine : ReportBaseController<InOutStockTotalLinePageParam>
    {
        

        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new InOutStockTotalLineDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_GOODS_COLLECT_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_COLLECT_PRINT;
            Context["IsDoubleUnit"] =  UserConfigSetting.DoubleUnit;
            // isExport and allowExport carry the same permission value under two keys.
            Context["allowExport"] = LimitSetting.LIMIT_GOODS_COLLECT_EXPORT;
            // ShowProduct is true only for ProdcutClassify "1" or "999"; any other value, null
            // included, gives false.
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                Context["ShowProduct"] = true;
            }
            else
            {
                Context["ShowProduct"] = false;
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = "进销存汇总表线性表" };
        }
        #region
        /// <summary>
        /// 获取configid
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetConfig()
        {
            // The result is showJe, the bill type list and includeAdj joined by underscores, e.g.
            // "True_34,45,..._False"; the list itself uses commas.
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
                // A flag is true only when the stored value converts to exactly 1; a DBNull makes
                // Convert.ToInt32 throw.
                showJe = Convert.ToInt32(dr["IsShowMoney"]) == 1;
                includeAdj = Convert.ToInt32(dr["IsIncludeStockAdjust"]) == 1;
                BillTypeList = dr["BillTypeList"].ToString();
            }
            else
            {
                showJe = true;
                includeAdj = true;
                // Unlike the tree report, this default always includes the 703-705 and 802-805
                // codes.
                BillTypeList = "34,45,215,14,17,21,23,161,160,16,11,305,6,9,-17,-21,-161,-160,183,-16,57,202,201,703,704,705,802,803,804,805";
            }
            return showJe.ToString() + "_" + BillTypeList + "_" + includeAdj.ToString();
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The entity argument is ignored; the id is always
            // "LIMIT_GOODS_COLLECT_LINE_SEARCH_0".
            string prefix = "LIMIT_GOODS_COLLECT_LINE_SEARCH";
            return string.Format("{0}_0", prefix);
        }
        #endregion

        #region 导出
        /// <summary>
        /// 导出excel
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string ExportExcel(List<ColumnsInfo> CunInfo, String titleName, string pageId)
        {
            if (!LimitSetting.LIMIT_GOODS_COLLECT_EXPORT)
            {
                return string.Empty;
            }
            InOutStockTotalLineDataProvider dataProvider = this.GetPagerDataSource(pageId) as InOutStockTotalLineDataProvider;//通过这个pageid获取dataprovider     
            // With first 0 and count 999999999, Query computes page ceil(1 / 999999999) = 1, so
            // every row comes back in one page.
            DataTable GridData = dataProvider.GetDataTable(0,999999999);//0，不会影响查询，所以设置为0 
            SummaryItemCollection sumData = new SummaryItemCollection();
            (dataProvider as IPagerDataSummary).AddSummaryItems(sumData);
            string hostname = base.Request.Url.Authority;//域名带端口号
            hostname = base.Request.Url.Scheme + "://" + hostname;//域名协议   
            return new ExcelHelper().Export(GridData, CunInfo, titleName, hostname, sumData);
        }
        #endregion
    }
}
