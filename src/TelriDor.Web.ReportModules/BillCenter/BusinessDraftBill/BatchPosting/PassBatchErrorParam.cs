/*
 * Error page for batch audit. It reads PassBatchErrorParam, a serializable parameter object, and
 * puts the error text into the view context, as an empty string when null, along with its messages
 * as a one-column DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 批量审核错误页
    /// </summary>
    public class PassBatchError : ParamsPagerController<PassBatchErrorParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["error"] = base.pageParams.Error ?? string.Empty;
            this.Context["errormsg"] = this.ConvertToDt(base.pageParams.ErrorMsg);
        }

        /// <summary>
        /// Builds a table with the single column msg and one row per message in list order;
        /// duplicates are kept and an empty list yields an empty table.
        /// </summary>
        private DataTable ConvertToDt(List<string> msgs)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("msg");
            foreach (var msg in msgs)
            {
                DataRow dr = dt.NewRow();
                dr["msg"] = msg;
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }

    [Serializable]
    public class PassBatchErrorParam : PageBaseParams
    {
        /// <summary>
        ///     错误
        /// </summary>
        public string Error { get; set; }

        public List<string> ErrorMsg { get; set; }
    }
}
