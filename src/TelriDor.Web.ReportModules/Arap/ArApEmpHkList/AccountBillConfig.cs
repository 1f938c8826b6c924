/*
 * Fills the view context for a bill-type picker page: version and user-setting flags that toggle
 * options, the selected types from the page parameters, and a fixed comma-separated list of all
 * type codes.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList
{
    public class AccountBillConfig : ParamsPagerController<AccountBillConfigPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["showV3"] = VersionInfo.IsS6Version() || VersionInfo.IsS9Version(); //S9同S6
            Context["showCombin"] = UserConfigSetting.CombinAtionProduct;
            Context["showFY"] = UserConfigSetting.expensetoar == 1;
            // Passed through unchanged, so the view gets null when the page opens without
            // BillTypes.
            Context["billtypes"] = pageParams.BillTypes;
            Context["allbilltypes"] = "4,305,11,45,148,160,93,85,115,128,141,159,149,168,167,172,189,215,181,213,312,450,405,12,46,424,426,36";
        }
    }


    [Serializable]
    public class AccountBillConfigPageParam : PageBaseParams
    {
        public string BillTypes { get; set; }
    }
}
