/*
 * A page controller that passes its parameter's error text and message list to the page context,
 * with the list reshaped into a one-column DataTable for the template.
 */
using TelriDor.Web.Core.Pages;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    public class OrderDelBatchError : ParamsPagerController<OrderDelBatchErrorParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // A null Error becomes an empty string, so the page gets a string either way.
            this.Context["error"] = this.pageParams.Error==null? string.Empty:this.pageParams.Error;
            this.Context["errormsg"] = this.ConvertToDt(this.pageParams.ErrorMsg);
           
        }
        /// <summary>
        /// Adds one "msg" row per string, in list order; a null list makes the foreach throw.
        /// </summary>
        private DataTable ConvertToDt(List<string> msgs) {
            DataTable dt = new DataTable();
            dt.Columns.Add("msg");
            foreach (string msg in msgs) {
                DataRow row = dt.NewRow();
                row["msg"] = msg;
                dt.Rows.Add(row);
            }
            return dt;

        }
    }
}
