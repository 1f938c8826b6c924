/*
 * Backs a selector for supplier price response bills. InitializeContext fills the Context entries
 * the page reads, including StartDate and EndDate. Initialize reads those two entries back from
 * Context, so they must already be there when it runs. Initialize then builds a paged source of
 * bill headers from the page parameters and the date range, plus a detail source keyed by an empty
 * bill number. The remaining methods supply lookups: currencies, order-state choices, a load URL,
 * and a 1/2 code for whether an active auditing flow exists.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 供货商报价单选择器
    /// </summary>
    public class LoadPriceResponseBill : SelectBillBaseController<LoadPriceResponseBillPageParam>, IPageIdentity
    {
        public override void Initialize()
        {

            base.Initialize();
            // The header source combines fixed values (IfAudit 0, OrderState "1,3") with page
            // parameters and the date range from Context. DID is passed as a string.
            var dp = new LoadPriceResponseBillPagerDataSourceProvider(new LoadPriceResponseBillQueryParams
            {
                IfAudit = 0,
                SID = pageParams.SID,
                DID = pageParams.DID.ToString(),
                BillProperty = pageParams.BillProperty,
                StartDate = this.Context["StartDate"].ToString(),
                EndDate = this.Context["EndDate"].ToString(),
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                CID = pageParams.Cid,
                OrderState = "1,3"
            });
            Context["RequestPagerDataSource"] = dp;  //绑定数据源
            // The detail source starts with an empty BillNumberId, so at this point it is tied to
            // no particular bill.
            Context["RequestDetailPagerDataSource"] = new LoadPriceResponseBillDetailPagerDataSourceProvider(new LoadPriceResponseBillDetailQueryParams
            {
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                BillNumberId = string.Empty
            });
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // The default range runs from the month process date to today, with today formatted by
            // FormatCN.
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            item.AddContext("StypeVisible", UserConfigSetting.IfSType);
            item.AddContext("OrderBillType", (int)pageParams.OrderBillType); //订单类型
            item.AddContext("BillType", (int)pageParams.BillType);//单据类型
            item.AddContext("Cid", pageParams.Cid);//CID
            item.AddContext("Currencies", GetCurrencies());
            // HasDiscount is true for Gridtype 2 or 4, and HasTax for 1 or 4. So 4 sets both, 3
            // sets neither, and 1 sets only HasTax.
            item.AddContext("HasDiscount", UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            item.AddContext("HasTax", UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            // The style string from CheckBillInfo is only scanned by getBtypeLx for the B1/B2
            // markers.
            string strBillStyle = ApplicationUtil.CheckBillInfo((int)pageParams.OrderBillType, 2, 4);
            item.AddContext("btypelx", getBtypeLx(strBillStyle));
            item.AddContext("showDealBID", true);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay);
            // The dropdown model is built once, and its items, default value and display text go
            // into three separate entries.
            DropDownItemsModel orderdm = OrderState();
            item.AddContext("OrderState", orderdm.Items);
            item.AddContext("OrderStateValue", orderdm.DefaultValue);
            item.AddContext("OrderStateText", orderdm.DisplayText);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 是否存在审核
        /// </summary>
        /// <returns></returns>
        public int IsExistsAuditingFlow(BillType billtype, int sid)
        {
            // Only flow sets that are not stopped and have at least one detail row are counted.
            string strSql = @"SELECT count(billtype)
                                        FROM RE_AuditingFlowSet
                                    WHERE   SID=@SID AND  BillType=@billtype AND IfStopped = 0
                                                    AND EXISTS(SELECT 1 FROM Re_AuditingFlowDetail WHERE Re_AuditingFlowDetail.AuditingID=RE_AuditingFlowSet.AuditingID)";

            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@billtype", billtype);
                p.Add("@SID", sid);
                // A count of 0 gives 2, and any positive count (for example 3) gives 1.
                int count = dc.QueryFirstOrDefault<int>(strSql, p);
                if (count == 0)
                {
                    return 2;
                }
                return 1;
            }
        }
        private DropDownItemsModel OrderState()
        {
            DropDownItemsModel orderItems = new DropDownItemsModel();
            // Each AddItem passes a value, a text and two flags. The first flag is true for
            // UnSuccess and PartSuccess and false for Success; the second flag is true for all
            // three.
            orderItems.AddItem((int)OrderStateEnum.UnSuccess, "未成交", true, true);
            orderItems.AddItem((int)OrderStateEnum.Success, "已成交", false, true);
            orderItems.AddItem((int)OrderStateEnum.PartSuccess, "部分成交", true, true);
            return orderItems;
        }
        /// <summary>
        /// 获取SQL脚本实现动态绑定币种
        /// </summary>
        public IHashObjectList GetCurrencies()
        {
            // Only undeleted currencies are returned, ordered by CID from highest to lowest.
            var strSql = string.Format(@"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc");
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var allCurrency = dc.Select(strSql);
                return allCurrency;
            }
        }
        /// <summary>
        /// When BtypeAll is set the result is always 3. Otherwise "B1B2" is tested first, because
        /// any string containing it also contains "B1". So "A1B1B2" gives 3, "B2" gives 2, "B2B1"
        /// gives 1 (B1 is tested before B2), and a string with neither gives 1.
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            //系统参数是否允许往来单位拆分  true 允许
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            else
            {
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
                return 1;
            }
        }

        public override string IdentityID()
        {
            return "LoadPriceResponseBill";
        }

        /// <summary>
        /// The passed list is ignored, and the same single fixed mapping is returned on every call.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("510030199", "114");
            return dic;
        }
    }
}
