/*
 * Prepares a selector page for subcontract receive bills. Initialize runs the base setup and
 * publishes flags to Context. It then sets the date range and a default SID of 2 on pageParams,
 * and only after that builds the list data source from those parameters. InitializeContext sends
 * the client the dates, display flags and a currency list whose first row is blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractReceive
{
    public class SelectSubcontractReceiveBill : SelectBillBaseController<SelectSubcontractReceiveBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // True whenever DealBID is not the empty string, including when it is null.
            Context["hasdealbid"] = this.pageParams.DealBID != "";
            Context["hasbid"] = Config.UserConfigSetting.UsedThirdPartyPay;

            #region 设置开始结束日期

            //读取月结日期与启用日期中最晚的日期
            this.pageParams.StartDate = Config.StypeMonthProcSetting.MonthProcDate;
            // EndDate is today formatted by FormatCN. Both dates and SID are set before the data
            // source below is created from pageParams.
            this.pageParams.EndDate = DateTime.Now.FormatCN();

            #endregion

            //设置默认相关方类型
            this.pageParams.SID = 2;


            //下层列表数据源
            Context["PagerDataSource"] = new SelectSubcontractReceiveBillDataProvider(base.pageParams);
        }

        #region SelectBillBaseController<SelectSubcontractReceiveBillPageParam>

        protected override void InitializeContext(InitializeContextList item)
        {
            // These dates are computed again rather than read from pageParams, so they match the
            // ones set in Initialize only because both use the same sources.
            item.AddContext("StartDate", Config.StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", Config.UserConfigSetting.IfSType, false);
            item.AddContext("IsForeignCurrency", Config.UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("Currencies", this.SetMoneyType(), false);
        }

        /// <summary>
        /// Loads non-deleted currencies ordered by CID descending, then puts an all-empty row at
        /// index 0. The list therefore always starts with a blank choice, even when no currency is
        /// found.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList data = new HashObjectList();
            string sql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var db = IocInstance.Resolve<IDbContextFactory>("")
                .Create())
            {

                data = db.Select(sql, null, null, null, CommandType.Text, true);
            }

            Dictionary<string, object> model = new Dictionary<string, object>();
            model.Add("cid", "");
            model.Add("usercode", "");
            model.Add("fullname", "");
            model.Add("Sysrow", "");
            model.Add("basistype", "");
            model.Add("rate", "");
            data.Insert(0, new HashObject(model));
            return data;

        }

        /// <summary>
        /// Exposed as an Ajax method that passes the client's bill type on to SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        #endregion
    }
}
