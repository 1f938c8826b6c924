/*
 * Sets up a page that lists bills for selection and modification. Initialize fixes the date range
 * to run from the month processing date to today before building the data provider, then computes
 * visibility flags from the bill type, permissions, costing mode and product version.
 * InitializeContext sends the date defaults, the bill type, the B-type kind and a currency list
 * with a blank first entry. The web methods return a load URL and check whether a bill may be
 * modified by running a stored procedure and passing back any error message.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;


namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectAuditBill : SelectBillBaseController<SelectAuditBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            string ConType = pageParams.BillType.ToString();

            // The dates are overwritten before the provider is created, so any StartDate or
            // EndDate passed in is ignored.
            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            Context["FillSelectAuditBillDs"] = new SelectAuditBillDataProvider(pageParams);
            // Bill editing requires the edit permission, costing mode 0, and a version that is
            // neither S1 nor S3.
            Context["canModifyBill"] = LimitSetting.LIMIT_BILL_ALLOWEDITOVERALLBILL && UserConfigSetting.Costing == 0 && !(VersionInfo.IsS1OrS3Version());
            Context["IsVisibleSType"] = VersionInfo.IsS9Version();
            // ConType is the bill type number as text. For example, type 6 without the cost-price
            // permission sets passWordText to "****".
            Context["passWordText"] = !LimitSetting.LIMIT_CHECKCOSTPRICE && StringExtensions.ListContains("34,6,161", ConType) ? "****" : "";
            Context["showRedword"] = pageParams.ShowRedWord;
            Context["MoveMoneyVisible"] = pageParams.BillType == (int)BillType.MONEY_CHANGE_VCHTYPE;//资金转拨单
            Context["stockVisible"] = !StringExtensions.ListContains("36,77,158,93", ConType);
            Context["dealbidVisible"] = !StringExtensions.ListContains("77,158", ConType);
            // For money transfer bills, third-party pay follows the setting; every other bill type
            // shows it.
            Context["ThirdPartyPayVisible"] = pageParams.BillType == (int)BillType.MONEY_CHANGE_VCHTYPE ? UserConfigSetting.UsedThirdPartyPay : true;//资金转拨单
            // BillType is an int here, so type 6 gives "SelectAuditBill6".
            Context["SelectAuditBill"] = $"SelectAuditBill{pageParams.BillType }";
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency && pageParams.BillType != (int)BillType.QP_VIP_PLADDMONEY_VCHTYPE;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
 

            item.AddContext("billtype", pageParams.BillType);//控件型名不合理，直接使用（数值应该对等,本人之前搞错了，用billtype来过滤查询数据）
            //设置btypelx的值 根据billtype和系统设置得到
            var BillInfo = ApplicationUtil.CheckBillInfo(Convert.ToInt16(pageParams.BillType.ToString()), 2, 4);
            item.AddContext("btypeLx", getBtypeLx(BillInfo));
            item.AddContext("moneytype", SetMoneyType());
        }

        /// <summary>
        ///取购销存类型
        ///strBillStyle:单据信息( B1,B2,B1B2)
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            #region 取购销存类型
            //如果系统单位、客户交易中心和供应商交易中心相同
            if (UserConfigSetting.BtypeAll)
            {
                return 3;//B1B2
            }
            if (strBillStyle.IndexOf("B1B2") >= 0)
            {
                return 3;//B1B2
            }
            if (strBillStyle.IndexOf("B1") >= 0)
            {
                return 1;//B1
            }
            if (strBillStyle.IndexOf("B2") >= 0)
            {
                return 2;//B2
            }
            return 1;
            #endregion
        }

        /// <summary>
        /// 设置币别下拉框
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList data = new HashObjectList();
    
                string strSql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    data = context.Select(strSql);
                }

                    // A row with every field empty is inserted at index 0. This gives the dropdown
                    // an empty choice and keeps the list non-empty even when there are no
                    // currencies.
                    var dy = new
                    {
                        cid = "",
                        usercode = "",
                        fullname = "",
                        Sysrow = "",
                        basistype = "",
                        rate = ""
                    };
                    data.Insert(0, new HashObject(dy));
                return data;
        }

        /// <summary>
        ///获得对应单据类型的载入路径
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);

        }

        /// <summary>
        /// 检查指定单据是否能修改
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public string ValidModifyAuditBill(long billnumberid, int billtype) 
        {
            string tmpErrMsg = "";
            try
            {

                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                var sqlParam = new SqlDbParameters()
                                {
                                        { "@BillNumberID",billnumberid },
                                        { "@BillType",billtype }
                                };
                    // The procedure's result set is not read. Success is signalled by an empty
                    // return; an exception from the call is caught and its message returned to the
                    // client.
                    db.Select("GP_ModifyBill_Common_GetState", sqlParam, commandType: CommandType.StoredProcedure);

                }

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return tmpErrMsg;
        }
    }
}
