/*
 * Drives the selector page for self-made receive bills. It requires login. Initialize puts the
 * month processing date and today's date into the page context and builds the index and detail
 * sources from pageParams. GetLoadUrl hands the bill type to the shared selector service.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeReceive
{
    [NeedLogin]
    public class SelectSelfMadeReceiveBill : SelectBillBaseController<SelectSelfMadeReceiveBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Unlike the QC page, the start date here always comes from the month processing date.
            // It is placed in Context only, not in pageParams.
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = DateTime.Now.FormatCN();
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            Context["IndexDataSource"] = new SelectSelfMadeReceiveIndexDataSource(pageParams);
            Context["DetailDataSource"] = new SelectSelfMadeReceiveDetailDataSource(pageParams);
        }
       
        /// <summary>
        /// Only IfSType is sent through InitializeContext.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }
        
        [WebMethod]
        public CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billType) 
        {
            return CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billType);
        }
    }
}
