/*
 * Serves the subcontract fee audit bill selector page. Initialize sets the default date range on
 * the shared page params and then hands those same params to the list data source. It also adds
 * page flags for editing, sales type and third-party pay. InitializeContext adds the dates, bill
 * type and a currency list whose first entry is blank. Two web methods return the load URL for a
 * bill type and check whether a bill can be edited.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask;
using JalviTec.ORM;
using Newtonsoft.Json;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Models;


namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSubcontractAuditBill
{
    public class SelectSubcontractFeeAuditBill: SelectBillBaseController<SelectSubcontractAuditBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            base.pageParams.BillType.ToString();
            // The dates are set before the provider is built from pageParams, so the first load
            // uses the month-processing date through today.
            base.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.EndDate = System.DateTime.Now.FormatCN();

            base.Context["FillSelectAuditBillDs"] = new SelectSubcontractAuditBillDataProvider(pageParams);
            // Editing needs both the permission and Costing equal to 0 on a version that is not S1
            // or S3. If any one of these fails, canModifyBill is false.
            base.Context["canModifyBill"] = LimitSetting.LIMIT_BILL_ALLOWEDITOVERALLBILL
                                      && (UserConfigSetting.Costing == 0 && !VersionInfo.IsS1OrS3Version());
            base.Context["IsVisibleSType"] = VersionInfo.IsS9Version();
            base.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // These dates are computed the same way as the ones Initialize sets on pageParams.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", System.DateTime.Now.FormatCN(), false);
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("billtype", base.pageParams.BillType, false);
            base.pageParams.BillType.ToString();
            item.AddContext("moneytype", SetMoneyType(), false);
        }
        /// <summary>
        /// 设置财务币种
        /// </summary>
        /// <returns></returns>
        protected IHashObjectList SetMoneyType()
        {
            // Loads the currencies that are not deleted, highest CID first, then puts a row with
            // all fields empty in front.
            IHashObjectList analysisItems = new HashObjectList();

            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                analysisItems = db.Select(sql, commandType: CommandType.Text);
            }
            var dic = new Dictionary<string, object>();
            dic.Add("cid", "");
            dic.Add("usercode", "");
            dic.Add("fullname", "");
            dic.Add("Sysrow", "");
            dic.Add("basistype", "");
            dic.Add("rate", "");
            // The blank row has the same six keys as the query rows, so code that reads those
            // fields works on it too. It lets the list start with no currency chosen.
            analysisItems.Insert(0, (IHashObject)new HashObject(dic));
            return analysisItems;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #region 编缉时 校验
        [WebMethod]
        public string ValidModifyAuditBill(long billnumberid, int billtype)
        {
            // The stored procedure's result is discarded, so only whether it throws matters. The
            // method returns an empty string on success and the exception message on any failure,
            // and the caller tells the two apart by whether the text is empty.
            try
            {
                using (var fac = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var dbPara = new SqlDbParameters();
                    dbPara.Add("@BillNumberID", billnumberid);
                    dbPara.Add("@BillType", billtype);
                    fac.Select("GP_ModifyBill_Common_GetState", dbPara, commandType: CommandType.StoredProcedure);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        #endregion


    }
}
