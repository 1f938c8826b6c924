/*
 * Opens a condition page whose only setup, after base initialization, is to copy
 * SingleBtypeCaption from its page parameters into Context. ShowPid and IsSelectAll are carried in
 * the parameter object but not read by this controller.
 */
using System;
using System.Data.SqlClient;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BaseModules.Utils;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail
{
    public class ArapShowSummaryDetailCondition : ParamsPagerController<ArapShowSummaryDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SingleBtypeCaption"] = this.pageParams.SingleBtypeCaption;
        }
    }

    /// <summary>
    /// Page parameter object for this page; its flags default to false and the caption to null.
    /// </summary>
    [Serializable]
    public class ArapShowSummaryDetailConditionPageParam : PageBaseParams
    {
        public bool ShowPid { get; set; }
        public bool IsSelectAll { get; set; }
        public string SingleBtypeCaption { get; set; }
    }

}
