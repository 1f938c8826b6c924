/*
 * Serves the multi-barcode selection page. Initialize builds a data source from the page
 * parameters and exposes it to the view as DataSource. Getsontree is an Ajax method that calls the
 * same stored procedure to load the rows under a given parent.
 */
using Galbenia.Web.Script;
using Galbenia.Web.UI.Collection;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.BarcodeManagement.MultiBarcodePrint;
using System.Web;

namespace TelriDor.Web.ReportModules.Common.BarcodeManagement
{
    public class MultiBarcidePrintSelect : ParamsPagerController<BarcodeMangementEnitiy>
    {
        public override void Initialize()
        {
            // Runs before the data source is built, because that step reads this.pageParams.
            base.Initialize();
            //dataSource
            Context["DataSource"] = new MultiBarcidePrintSelectDataSource(this.pageParams);
        }

        [Galbenia.Web.Ajax.WebMethodAttribute]
        public System.Data.DataTable Getsontree(string Parid, int HoldEntyCode)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only the parent, operator, HoldEntyCode and @IsGetAllSon are sent, with no name
                // or code filters. The operator comes from the session rather than from the
                // caller.
                var args = new SqlDbParameters();
                args.Add("@ParId", Parid);
                args.Add("@OperatorID", SessionManager.EID);  //加盟
                args.Add("@HoldEntyCode", HoldEntyCode);
                args.Add("@IsGetAllSon", 1);//只查询和下级
                // A context is created for each call and disposed by the using block once the
                // table has been returned.
                return context.QueryDataTable("GP_MultiBarcidePrintSelect", args, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }
    }
  }
