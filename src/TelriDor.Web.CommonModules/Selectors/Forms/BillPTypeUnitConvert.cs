/*
 * Serves the unit-conversion selector. Initialize binds a data provider built from the page
 * parameters. GetMUnits re-reads the same parameter shape from JSON and returns the stored
 * procedure's conversion and price rows.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Data;
using Galbenia.Web.Ajax;
using Newtonsoft.Json;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BillPTypeUnitConvert:ParamsPagerController<BillPTypeUnitConvertPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["list"] = new BillPTypeUnitConvertDataProvider(this.pageParams);
        }

        [WebMethod]
        public object GetMUnits(string data) {
            // The client sends the parameters as a JSON string, which is deserialized into the
            // page-parameter type. Its fields are passed one-to-one as procedure parameters,
            // including the bill date, VIP card number and input price.
            BillPTypeUnitConvertPageParam inputparam = JsonConvert.DeserializeObject<BillPTypeUnitConvertPageParam>(data);
            var p = new SqlDbParameters();
            p.Add("@MUID", inputparam.MUID);
            p.Add("@PID", inputparam.PID);
            p.Add("@CID", inputparam.CID);
            p.Add("@SID", inputparam.SID);
            p.Add("@BID", inputparam.BID);
            p.Add("@DealBID", inputparam.DealBID);
            p.Add("@BillType", inputparam.BillType);
            p.Add("@KID", inputparam.KID);
            p.Add("@EID", inputparam.EID);
            p.Add("@BillDate", inputparam.BillDate);
            p.Add("@VipCardNo", inputparam.VipCardNo);
            p.Add("@InputPrice", inputparam.InputPrice);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                 
                // The DataTable is filled before the context is disposed, so the returned data
                // does not depend on the closed connection.
                return db.QueryDataTable("Web_QueryConvertUnitPriceInfo", p, null, null, CommandType.StoredProcedure);
            }
 
        }
    }
}
