/*
 * Sets up the ticket summary report page. It attaches a SelfMadeTicketListDataProvider built from
 * the page parameters and puts the export, print, detail-search and salary permissions into the
 * view context. The grouping options it offers depend on whether the process function is enabled.
 */
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTicket {
    public class SelfMadeTicketList : ReportBaseController<SelfMadeTicketDetailParam> {
        public override void Initialize() {
            base.Initialize();
            this.Context["DataSource"] = new SelfMadeTicketListDataProvider(this.pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_SELFMADETICKETLIST_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_SELFMADETICKETLIST_PRINT;
            // Empty when salary may be viewed, otherwise the same **** mask the summary footers
            // use.
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY?"":"****";
            this.Context["detail"] = LimitSetting.LIMIT_SELFMADETICKETDETAIL_SEARCH;
            this.Context["ifprocedure"] = UserConfigSetting.allowprocessfunction ;
            if (UserConfigSetting.allowprocessfunction) {
                // Options are key=label pairs for grouping by workshop, work group, operator,
                // procedure and finished product.
                this.Context["list"] = "1=按车间,2=按工作组,3=按操作工,4=按工序,5=按产成品";//加上工序相关
            }
            else {
                this.Context["list"] = "1=按车间,3=按操作工,5=按产成品";//工序不相关，去掉2和4
            }
        }
        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo() { PageID = "LIMIT_SELFMADETICKETLIST_SEARCH", PageTitle = "工票汇总表" };
        }
    }
}
