/*
 * Sets up a selector for audited voucher bills. Initialize sets the date range through
 * GetStartDate and builds a template key from the bill type. InitializeContext supplies the filter
 * defaults and the currency list for the page. Currency options come from ac_currency with a blank
 * entry added at the top.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectCredenceAuditBill : SelectBillBaseController<SelectCredenceAuditBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            var strBillType = this.pageParams.BillType.ToString();

            var strStartDate = GetStartDate();

            this.pageParams.StartDate = strStartDate;

            this.pageParams.EndDate = DateTime.Now.FormatCN();

            // The template key is the class name followed by the bill type number. For example,
            // bill type 11 gives "SelectCredenceAuditBill11".
            this.Context["SelectCredenceAuditBill"] = "SelectCredenceAuditBill" + strBillType;
            this.Context["FillSelectAuditBillDs"] = new SelectCredenceAuditBillDataProvider(this.pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("moneytype", SetMoneyType(), false);
            // GetStartDate is called again here instead of reusing the pageParams value. Both
            // calls follow the same IsIni rule, so the filter default and the query start date
            // agree.
            item.AddContext("startDate", GetStartDate(), false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", this.pageParams.BillType, false);
            item.AddContext("showStype", UserConfigSetting.IfSType, false);
        }

        /// <summary>
        /// An IsIni value of exactly 1 selects the initial-bill date. Any other value, including 0,
        /// uses the month-processing date.
        /// </summary>
        private string GetStartDate()
        {
            if (this.pageParams.IsIni != 1)
            {
                return StypeMonthProcSetting.MonthProcDate;
            }
            else
            {
                return ApplicationUtil.GetIniBillDate();
            }
        }

        /// <summary>
        /// Returns the undeleted currencies, highest CID first, with an extra row at index 0.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList list = new HashObjectList();

            string strSql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                list = dbContext.Select(strSql, null, null, null, System.Data.CommandType.Text);
            }
            Dictionary<string, object> _dic = new Dictionary<string, object>();
            // The blank row has the same six keys as the query columns, and every value is an
            // empty string. The client can therefore bind it like any other currency row and show
            // an empty first choice.
            _dic.Add("cid", "");
            _dic.Add("usercode", "");
            _dic.Add("fullname", "");
            _dic.Add("Sysrow", "");
            _dic.Add("basistype", "");
            _dic.Add("rate", "");
            list.Insert(0, new HashObject(_dic));
            return list;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);




        }

    }
}
