/*
 * Prepares the CentChange detail report page. Initialize runs the base setup and copies the
 * requested date range, parid and several chv filter values from pageParams into Context. It also
 * stores the export and print settings and a CentChangeDetailDataProvider built from the same
 * pageParams. GetLoadUrl is an Ajax method that hands a bill type on to SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;
using AutoMapper;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    [NeedLogin]
    public class CentChangeDetail : ReportBaseController<CentChangeDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // BindData runs right after base setup, so the dates come from the request's
            // pageParams; CentChangeList fills default dates instead.
            BindData(); 
            this.Context["parid"] = this.pageParams.parid;
            this.Context["chvDID"] = this.pageParams.chvDID;
            this.Context["chvEID"] = this.pageParams.chvEID;
            this.Context["chvBID"] = this.pageParams.chvBID;
            this.Context["chvKID"] = this.pageParams.chvKID;
            this.Context["chvPID"] = this.pageParams.chvPID;
            this.Context["chvSID"] = this.pageParams.chvSID;
            this.Context["isExport"] = LimitSetting.LIMIT_JFDHCX_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_JFDHCX_PRINT;
            // Built from the same pageParams object whose values were copied into Context above.
            this.Context["CentChangeDetail"] = new CentChangeDetailDataProvider(this.pageParams);
        }
        private void BindData()
        {
            this.Context["startdate"] = this.pageParams.startdate;
            this.Context["enddate"] = this.pageParams.enddate;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "积分兑换明细表"
            };
        }

    }
}
