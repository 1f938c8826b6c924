/*
 * Sets up the line report page. Initialize copies nearly every filter from pageParams into
 * Context, along with the currency flag and the print and export limits. It then adds an
 * ArApDwHkListLineDataProvider built from the same pageParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Line
{
    public class ArApDwHkListLine : ReportBaseController<ArApDwHkListLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;
            Context["BillTypes"] = pageParams.BillTypes;
            Context["CID"] = pageParams.CID;
            Context["CStartDate"] = pageParams.CStartDate;
            Context["CEndDate"] = pageParams.CEndDate;
            Context["EIDS"] = pageParams.EIDS;
            Context["SIDS"] = pageParams.SIDS;
            Context["isprint"] = Config.LimitSetting.LIMIT_BTYPEBANKMONEY_PRINT;
            Context["isexport"] = Config.LimitSetting.LIMIT_BTYPEBANKMONEY_EXPORT;
            // The value of TypeId is exposed to the view under the key BTypeId, the same name the
            // data provider uses for the stored procedure parameter.
            Context["BTypeId"] = pageParams.TypeId;

            Context["DwHkFxLineDataSource"] = new ArApDwHkListLineDataProvider(pageParams);
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "结算单位回款分析线形表"
            };
        }
    }
}
