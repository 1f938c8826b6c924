/*
 * Prepares the selector page for audited reconciliation bills of one bill type. Initialize sets
 * the query range from the month-process date to today. SetContextValue then fills Context with
 * the dates, the bill type, a counterparty list type derived from the bill's style string, and a
 * currency list read from ac_currency. The data provider is created from pageParams after the
 * dates are set. GetLoadUrl is a web method that delegates to SelectorUtilsService.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 业务往来对账单
    /// </summary>
    public class SelectArApAuditBill : SelectBillBaseController<SelectArApAuditBillPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();

            var billtype = pageParams.BillType.ToString();
            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();

            SetContextValue(billtype);

            Context["FillSelectAuditBillDs"] = new SelectArApAuditBillDataProvider(pageParams);
            // The page key carries the bill type, so type 7 gives "SelectArApAuditBill7".
            Context["SelectArApAuditBill"] = "SelectArApAuditBill" + billtype;
        }

        private void SetContextValue(string strBillType)
        {
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] =  DateTime.Now.FormatCN();

            Context["billtype"] = pageParams.BillType;

            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(strBillType), 2, 4);

            Context["btypeLx"] = getBtypeLx(strBillStyle);
            Context["moneytype"] = SetMoneyType();


            // The charge-off choices are a fixed comma-separated string of value=label pairs, with
            // 99 meaning all types.
            Context["chargeofftypelist"] = "99=所有类型,0=应收冲应付,1=预收冲预付,2=应收转应收,3=应付转应付,4=预收转应付,5=预付转应收";
        }

        /// <summary>
        /// 获取往来列表类型
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            if (UserConfigSetting.BtypeAll) //往来可跨应收应付
            {
                return 3;
            }
            else
            {
                // "B1B2" is checked before "B1" because a style containing "B1B2" also contains
                // "B1" and would otherwise give 1. A style with only "B2" gives 2, and one with
                // neither gives 1. When BtypeAll is on, the style is not read at all.
                if (strBillStyle.IndexOf("B1B2") >= 0)
                {
                    return 3;
                }
                else if (strBillStyle.IndexOf("B1") >= 0)
                {
                    return 1;
                }
                else if (strBillStyle.IndexOf("B2") >= 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// 绑定币种下拉框
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList ihashlist = new HashObjectList();
            string strSql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The query result replaces the empty list created above.
                ihashlist = context.Select(strSql);
            }

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("cid", "");
            dic.Add("usercode", "");
            dic.Add("fullname", "");
            dic.Add("Sysrow", "");
            dic.Add("basistype", "");
            dic.Add("rate", "");

            // A row with the same six keys and empty values is inserted at index 0. The list
            // therefore starts with a blank entry, ahead of the currencies in descending CID
            // order.
            ihashlist.Insert(0, new HashObject(dic));

            return ihashlist;
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("showStype", UserConfigSetting.IfSType, false);
        }
    }
}
