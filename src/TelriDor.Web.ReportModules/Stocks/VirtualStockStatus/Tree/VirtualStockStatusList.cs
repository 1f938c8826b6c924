/*
 * Sets up the virtual stock status report. Initialize gives the page a data provider built from
 * the page parameters, plus permission and setting flags that the page reads from Context. The web
 * methods rerun the recount procedures and ask whether a product uses item sub-tables. The recount
 * methods never throw: they log the exception and return false.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using AutoMapper;
using TelriDor.Web.BaseModules;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree
{
    public class VirtualStockStatusList : ReportBaseController<VirtualStockStausListPageParam>
    {
        #region 方法
        public override void Initialize()
        {
            base.Initialize();
            Context["VirtualStockStausListDataSource"] = new VirtualStockStausListDataProvider(pageParams);
            // Free items show only when the setting is on and the user also has the free-item
            // search limit.
            Context["showfreeitem"] = UserConfigSetting.IsFreeItem && LimitSetting.LIMIT_GOODSFREEITEM_SEARCH;
            Context["isExport"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_PRINT;
            // Note the negation: isusevirtualstock is true when UserConfigSetting.isVirtualStock
            // is false.
            Context["isusevirtualstock"] = !UserConfigSetting.isVirtualStock;
            Context["virtualstockexpress"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_EXPRESS_SET;
            Context["isshowdetail"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_SEARCH;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        /// <summary>
        /// 重算单据的草稿数量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool RecountDraftQty()
        {
            // The flag starts true and turns false only in the catch. Resolving the factory,
            // creating the context and calling the procedure all sit inside the try, so a failure
            // in any of them returns false.
            bool recountsuccess = true;
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    db.ExecuteNonQueryProcedure("QP_Recount_DraftQty");
                }
            }
            catch (Exception e)
            {
                Log.Log(LogLevel.Error, e.Message, e);
                recountsuccess = false;
            }
            return recountsuccess;
        }

        /// <summary>
        /// 重算单据的订货数量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool RecountOrderQty()
        {
            // This follows the same pattern as RecountDraftQty, but calls
            // QP_Recount_OrderQty_Update.
            bool recountsuccess = true;
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    db.ExecuteNonQueryProcedure("QP_Recount_OrderQty_Update");
                }
            }
            catch (Exception e)
            {
                Log.Log(LogLevel.Error, e.Message, e);
                recountsuccess = false;
            }
            return recountsuccess;
        }

        /// <summary>
        /// 判断当前商品是否使用多项子表
        /// </summary>
        /// <param name="PID">商品id</param>
        /// <returns>是否使用多项细表 true是    faslse否 </returns>
        [WebMethod]
        public bool checkPtypeIsUseItems(int PID)
        {
            // Delegates entirely to ServiceUtils.ItemProduct and passes its result through
            // unchanged.
            return TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils.ItemProduct(PID);
        }
        #endregion

        /// <summary>
        /// PageID "LIMIT_VIRTUALSTOCKSTATUS" is the same prefix as the LimitSetting flags read in
        /// Initialize. PageTitle is the report's displayed title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_VIRTUALSTOCKSTATUS",
                PageTitle = "虚拟库存状况表"
            };
        }


    }
}
