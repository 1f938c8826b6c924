/*
 * Sets up a paged cargo-type selector and answers one lookup call from the page. Initialize works
 * out display flags from the bill type and the page parameters and stores them in Context. It also
 * rewrites IsZero and IsShowStockQty on pageParams, and only after that builds
 * CargoTypeSelectorDataProvider from the same pageParams, so the provider sees the rewritten
 * values. GetMaxUsercode is a web method that returns the highest UserCode stored under a given
 * KID.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

using Galbenia.Web.Ajax;  

using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Logger;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class CargoColumnSelector : ParamsPagerController<CargoTypeSelectorPageParam>
    {   
        public override void Initialize()
        {
            base.Initialize();

            var ifStockQty  = StockQtyAvaliable(pageParams.BillType);

            // b is true only when IsZero is not -1, the bill type is in the stock-quantity list,
            // and Pid is positive. For example, IsZero 0, SALE_VCHTYPE and Pid 5 give true. It
            // must be computed before IsZero is rewritten below, because it reads the incoming
            // value.
            var b = !(pageParams.IsZero == (-1)) && ifStockQty && pageParams.Pid > 0;


            bool ischeck = IsZeroChecked(pageParams.BillType);
            Context["CanAddCargo"] = LimitSetting.LIMIT_DEPOSITORY_BASE_ADD;

            Context["IfMult"] = pageParams.IsMult;//是否是多选的
            // The filter box is narrowed when the stock quantity check is shown beside it.
            Context["FilterWidth"] = b ? 350 : 472;
            Context["IsShowStockQty"] = pageParams.Pid > 0 && QtyAvaliable(pageParams.BillType);
            Context["IsShowStockQtyCheck"] = b;
            Context["IsZeroChecked"] = pageParams.IsZero == 0 && !ischeck;
            // An incoming IsZero of 0 with a bill type that IsZeroChecked rejects becomes 1. Every
            // other case, including -1, becomes 0, so the provider only ever receives 0 or 1.
            pageParams.IsZero = pageParams.IsZero == 0 && !ischeck ? 1 : 0;
            Context["PagerNumericButtonCount"] = 5;
            // Passes b on to the provider as 1 or -1.
            pageParams.IsShowStockQty = b ? 1 : -1;
            // Created last so the provider reads the rewritten IsZero and IsShowStockQty.
            Context["PagerDataSource"] = new CargoTypeSelectorDataProvider(pageParams);
        }


        /// <summary>
        /// Returns true for every bill type except the eight listed ones.
        /// </summary>
        private bool QtyAvaliable(BillType billType)
        {
            var billTypes = new[] { BillType.入库盘点单, BillType.出库盘点单, BillType.商品报价, BillType.期初数量录入, BillType.采购合同, BillType.销售合同, BillType.采购申请, BillType.销售申请 };
            return !billTypes.Contains(billType);
        }

        private bool StockQtyAvaliable(BillType billType)
        {
            var billTypes = new[] { BillType.BUYBACK_VCHTYPE, BillType.OTHEROUTBILL_VCHTYPE, BillType.SALE_VCHTYPE, BillType.OTHERINBILLL_VCHTYPE, BillType.生产补料, BillType.ALLOT_VCHTYPE, BillType.调整出库, BillType.BUY_VCHTYPE, BillType.SALEBACK_VCHTYPE, BillType.生产完工, BillType.虚拟销售出库, BillType.虚拟销售订单, BillType.生产订单, BillType.生产工单, BillType.SELFMADE_PLAYBILL_VCHTYPE, BillType.SALEGOODS_EXCHANGE_VCHTYPE, BillType.BUYGOODS_EXCHANGE_VCHTYPE, BillType.销售发货, BillType.采购问题, BillType.委托单, BillType.受托单, BillType.生产退料, BillType.生产领料, BillType.销售问题, BillType.SALEORDER_VCHTYPE, BillType.BUYORDER_VCHTYPE, BillType.RETAILSALE_VCHTYPE, BillType.虚拟生产领料单, BillType.生产装配单 };
            return billTypes.Contains(billType);
        }

        /// <summary>
        /// Returns true for the listed bill types. For the two goods-exchange types it returns true
        /// only when InorOut is 0. It reads pageParams, so it is only meaningful after
        /// base.Initialize has filled them.
        /// </summary>
        private bool IsZeroChecked(BillType billType)
        {
            var billTypesArr = new[] { BillType.虚拟生产退料单, BillType.虚拟完工入库单, BillType.BUYORDER_VCHTYPE, BillType.BUY_VCHTYPE, BillType.生产完工, BillType.生产退料, BillType.OTHERINBILLL_VCHTYPE, BillType.SALEBACK_VCHTYPE };
            if (billTypesArr.Contains(billType))
                return true;

            if (billType == BillType.SALEGOODS_EXCHANGE_VCHTYPE && pageParams.InorOut == 0)
                return true;

            if (billType == BillType.BUYGOODS_EXCHANGE_VCHTYPE && pageParams.InorOut == 0)
                return true;
           
            return false;
           
        }


        [WebMethod]
        public string GetMaxUsercode(int kid)
        {
            string sql = @"select top 1 UserCode from Bas_CargoType where KID=@KId order by UserCode desc";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@KId", kid);

            string usercode = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = context.ExecuteScalar<string>(sql, parameters);
            }

            // ExecuteScalar yields null when the KID has no rows; the caller then gets an empty
            // string instead.
            if (usercode != null)
            {
                return usercode;
            }
            else
            {
                return "";
            }
        }
    }
}
