/*
 * Prepares the selection page for picking bills to charge off against, and answers the page's
 * request for a bill's load URL. Initialize reads the page parameters, works out a date range,
 * creates a LoadBillDataProvider from those parameters and places the results in Context under
 * fixed keys. The charge-off type, the change-out flag and several user settings choose the
 * bill-type list the page gets. The currency list is read from the database with a blank first
 * row. The counterparty filter level comes from the bill's system option text.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Page controller typed on LoadBillPageParam; every value it publishes is derived from
    /// base.pageParams and user or application settings.
    /// </summary>
    public class LoadBill  : SelectBillBaseController<LoadBillPageParam>
    {
        /// <summary>
        /// Calls base.Initialize first, then fills Context; the dates are written back into
        /// pageParams before the provider is built from that same object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //单据类型
            var billType = base.pageParams.BillType.ToString();

            //业务员
            var businessMan = base.pageParams.Sid ?? UserInfoSetting.SID;
            //是否是初始化转入 0,有期初转化-保留单据状态 1,有期初转化-修改单据状态 2,无期初转化
            var isIni = base.pageParams.IsIni;

            //开始时间
            string startDate = (isIni == 1) ? ApplicationUtil.GetIniBillDate() : UserConfigSetting.MothFirstDay;
            // Only IsIni equal to 1 starts the range at the initial-bill date; 0, 2 or any other
            // value starts it at the first day of the month from the user settings.
            base.pageParams.StartDate = startDate;
            //结束时间
            base.pageParams.EndDate = ApplicationUtil.GetCruDate();

            //构建查询
            LoadBillDataProvider provider = new LoadBillDataProvider(base.pageParams);
            // The provider gets the pageParams object after StartDate and EndDate were set, so any
            // dates it reads from it are the ones just computed.
            this.Context["FillSelectDraftBillDs"] = provider;
            this.Context["startDate"] = startDate;
            // GetCruDate is called again here rather than reusing the value stored in
            // pageParams.EndDate.
            this.Context["endDate"] = ApplicationUtil.GetCruDate();
            this.Context["billtype"] = billType;
            this.Context["title"] = "核销单据选择";
            this.Context["bid"] = base.pageParams.Bid;

            // The result is a comma-separated "code=name" text, chosen by ChargeoffType and
            // IsChangeOut; see GetBillTypeList.
            this.Context["billtypelist"] = GetBillTypeList();

            //币种
            this.Context["Currencies"] = SetMoneyType();
            //单据系统选项
            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(billType), 2, 4);

            //BTYPE前端根据客户供应商进行筛选
            this.Context["btypeLx"] = getBtypeLx(strBillStyle);

            // These three values are copied straight from the page parameters so the page can show
            // the current unit and charge-off mode.
            this.Context["bidname"] = base.pageParams.BFullName;
            this.Context["chargeofftype"] = base.pageParams.ChargeoffType;
            this.Context["ischargeout"] = base.pageParams.IsChangeOut;
            this.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // The caption depends only on UsedThirdPartyPay: true keeps the first caption, false
            // switches to the second.
            var bidcaption = "结算单位";
            if (UserConfigSetting.UsedThirdPartyPay == false)
            {
                bidcaption = "往来单位";
            }
            this.Context["bidCaption"] = bidcaption;
            // The key's value is "LoadBill" followed by the bill type's text; a bill type whose
            // text is 11 gives "LoadBill11".
            this.Context["LoadBill"] = "LoadBill" + base.pageParams.BillType.ToString();
        }
        /// <summary>
        /// Adds the user's IfSType setting under the key "userstype", passing false as the third
        /// argument.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {

            item.AddContext("userstype", UserConfigSetting.IfSType, false);

        }
        /// <summary>
        /// Builds the page's bill-type choices as "code=name" pairs joined by commas, mostly with
        /// -99 first. The charge-off type picks the family. The change-out flag separates
        /// sales-side from purchase-side lists. expensetoar equal to 1 appends code 36, and
        /// CombinAtionProduct adds codes 12 and 46. Every path returns a string.
        /// </summary>
        private string GetBillTypeList()
        {
            // Both values are read once; the nested branches below also consult UserConfigSetting
            // and VersionInfo on each call.
            var chargOffType = base.pageParams.ChargeoffType;
            var isChangeOut = base.pageParams.IsChangeOut;
            //0 采购核销 1预收核销 2应收核销 3 应付核销 4预收转收款 5 预付转付款
            switch (chargOffType)
            {
                // Case 0 picks its list in three steps. With change-out and expensetoar 1 it takes
                // the sales list plus 36. With change-out alone it takes the sales list without
                // 36. Otherwise it takes the purchase list. For example, change-out true,
                // expensetoar 0, not S1/S3, and CombinAtionProduct false end at the list returned
                // in the non-S1/S3 branch below.
                case 0:
                    //应收核销   p_ChargeoffType==0 and p_IsChangeOut == true 应收核销 
                    if (isChangeOut && UserConfigSetting.expensetoar == 1)
                    {
                        // In the S1/S3 version the combination-product list also carries code 405;
                        // the non-S1/S3 combination list does not.
                        if (VersionInfo.IsS1OrS3Version())
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,405=销售发货开票,450=往来核销单,36=费用单";
                            }
                        }
                        else
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                        }

                    } if (isChangeOut)
                    {
                        // Reached only when the expense-to-receivable block above did not return,
                        // that is when expensetoar is not 1.
                        if (VersionInfo.IsS1OrS3Version())
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,\r\n                                    181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                                181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                        }
                        else
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                        }
                    }
                    else
                    {
                        // Without change-out, case 0 returns the purchase-side list; both version
                        // branches hold the same codes.
                        if (VersionInfo.IsS1OrS3Version())
                        {
                            return "-99=所有单据,34=采购入库单,6=采购退货单,161=采购换货单,36=费用单,\r\n                                    128=应付增加单,129=应付减少单,450=往来核销单";
                        }
                        return "-99=所有单据,34=采购入库单,6=采购退货单,161=采购换货单,36=费用单,\r\n                                 128=应付增加单,129=应付减少单,450=往来核销单";
                    }
                // Case 1 yields a single entry without the -99 "all" option: 189 with change-out,
                // 190 without.
                case 1:
                    if (isChangeOut)
                    {
                        return "189=预收款单";
                    }
                    return "190=预付款单";
                // Case 2 ignores IsChangeOut and always builds a sales-side list; expensetoar
                // equal to 1 adds code 36 at the end.
                case 2:
                    //应收核销   p_ChargeoffType==0 and p_IsChangeOut == true 应收核销 
                    if (UserConfigSetting.expensetoar == 1)
                    {
                        //费用增加到应收
                        if (VersionInfo.IsS1OrS3Version())
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                        }
                        else
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单,36=费用单";
                            }
                        }
                    }
                    else
                    {
                        if (VersionInfo.IsS1OrS3Version())
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                            181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                        }
                        else
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "-99=所有单据,11=销售出库单,45=销售退货单,160=销售换货单,93=其他收入单,\r\n                             181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                            else
                            {
                                return "-99=所有单据,11=销售出库单,12=组合品销售出库单,45=销售退货单,46=组合品销售退货单,160=销售换货单,93=其他收入单,\r\n                             181=会员储值充值单,312=会员批量储值充值单,116=应收增加单,115=应收减少单,450=往来核销单";
                            }
                        }
                    }
                // Case 3 always returns the purchase-side list, whatever the version check gives.
                case 3:
                    if (VersionInfo.IsS1OrS3Version())
                    {
                        return "-99=所有单据,34=采购入库单,6=采购退货单,161=采购换货单,36=费用单,\r\n                        128=应付增加单,129=应付减少单,450=往来核销单";
                    }
                    return "-99=所有单据,34=采购入库单,6=采购退货单,161=采购换货单,36=费用单,\r\n                    128=应付增加单,129=应付减少单,450=往来核销单";
                case 4:
                    return "189=预收款单";
                case 5:
                    return "190=预付款单";
                // Any charge-off type outside 0–5 yields only the -99 entry, with a trailing
                // comma.
                default:
                    return "-99=所有单据,";
            }

        }

        //根据核销类型获取可核销单据范围
        private string GetBillTypesByChargeOffType(int chargOffType)
        {
            // Returns bare comma-separated codes following the same branching as GetBillTypeList,
            // with no version check. These lists hold more codes than the display lists, such as
            // 141, 148 and 149. Code 405 appears in every sales-side list here.
            var isChangeOut = base.pageParams.IsChangeOut;
            //0 采购核销 1预收核销 2应收核销 3 应付核销 4预收转收款 5 预付转付款
            switch (chargOffType)
            {
                case 0:
                    //应收核销   p_ChargeoffType==0 and p_IsChangeOut == true 应收核销 
                    if (isChangeOut && UserConfigSetting.expensetoar == 1)
                    {
                        if (!UserConfigSetting.CombinAtionProduct)
                        {
                            // With change-out and expensetoar 1, code 36 is appended;
                            // CombinAtionProduct adds 12 and 46.
                            return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                        }
                        else
                        {
                            return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                        }

                    }
                    if (isChangeOut)
                    {
                        if (!UserConfigSetting.CombinAtionProduct)
                        {
                            return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                        }
                        else
                        {
                            return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                        }
                    }
                    else
                    {
                        // Without change-out, case 0 returns the purchase-side codes, which also
                        // include 36 and 404.
                        return "34,6,161,145,151,150,36,84,170,128,129,404,450";
                    }
                // Cases 1, 4 and 5 return a single code; case 1 chooses 189 or 190 by IsChangeOut.
                case 1:
                    if (isChangeOut)
                    {
                        return "189";
                    }
                    return "190";
                case 2:
                    //应收核销   p_ChargeoffType==0 and p_IsChangeOut == true 应收核销 
                    if (UserConfigSetting.expensetoar == 1)
                    {

                        //费用增加到应收
                        if (!UserConfigSetting.CombinAtionProduct)
                        {
                            return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                        }
                        else
                        {
                            return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                        }
                    }
                    else
                    {
                        if (!UserConfigSetting.CombinAtionProduct)
                        {
                            return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                        }
                        else
                        {
                            return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                        }
                    }
                case 3:
                    return "34,6,161,145,151,150,36,84,170,128,129,404,450";
                case 4:
                    return "189";
                case 5:
                    return "190";
                default:
                    // Unknown charge-off types give only "-99".
                    return "-99";
            }
        }

        //设置币种
        protected IHashObjectList SetMoneyType()
        {
            // Builds the currency list for the page: all rows of ac_currency not marked deleted,
            // in descending CID order, with an all-empty row in front.
            IHashObjectList hlistMoney = new HashObjectList();

            string SQL = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";

            // The context is created and disposed around the single query; the insert below works
            // on the returned list after disposal.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                hlistMoney = dbContext.Select(SQL);
            }
            // Each of the six column names gets an empty string, so the inserted row has the same
            // keys as the query rows.
            var hashmc = new Dictionary<string, object>();
            hashmc.Add("cid", "");
            hashmc.Add("usercode", "");
            hashmc.Add("fullname", "");
            hashmc.Add("Sysrow", "");
            hashmc.Add("basistype", "");
            hashmc.Add("rate", "");
            // Inserting at index 0 makes the empty row the first entry, ahead of the highest CID.
            hlistMoney.Insert(0, new HashObject(hashmc));

            return hlistMoney;
        }
        //BTYPE前端根据客户供应商进行筛选
        private int getBtypeLx(string strBillStyle)
        {
            // Returns 3 when BtypeAll is set, whatever the bill style text holds. Otherwise it
            // scans strBillStyle for B1B2, B1 or B2 in that order.
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            else
            {
                // B1B2 must be tested first because any text containing "B1B2" also contains "B1";
                // for "B1B2" this returns 3 rather than 1.
                if (strBillStyle.IndexOf("B1B2") >= 0)
                {
                    return 3;
                }
                else if (strBillStyle.IndexOf("B1") >= 0)
                {
                    // Text with B1 but not B1B2 gives 1; text with only B2 gives 2.
                    return 1;
                }
                else if (strBillStyle.IndexOf("B2") >= 0)
                {
                    return 2;
                }
                else
                {
                    // When none of the markers appear, for example for an empty string, the result
                    // falls back to 1.
                    return 1;
                }
            }

        }
        /// <summary>
        /// Ajax web method: passes the bill type straight to SelectorUtilsService.GetLoadUrl and
        /// returns its result unchanged.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
