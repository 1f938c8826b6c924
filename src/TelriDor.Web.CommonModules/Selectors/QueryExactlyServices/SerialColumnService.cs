/*
 * Looks up one serial number exactly for a selector. QueryExactly forwards every filter on the
 * page parameter object, with the current operator, to the Web_SearchOneSerial procedure. It
 * returns the rows only when a serial was given and something was found; any other outcome yields
 * null, so callers treat null as no match.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.QueryExactlyServices
{
    public class SerialColumnService : WebService
    {
        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get
            {
                return IocInstance.Resolve<IDbContextFactory>();
            }
        }

        [WebMethod]
        public DataTable QueryExactly(SerialColumnSelectorPageParam queryParams)
        {
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@OperatorID", SessionManager.EID);
            dbParameters.Add("@InOrOut", queryParams.InOrOut);
            dbParameters.Add("@SID", queryParams.SID);
            dbParameters.Add("@BID", queryParams.BID);
            dbParameters.Add("@DealBId", queryParams.DealBId);
            dbParameters.Add("@BillType", queryParams.BillType);
            dbParameters.Add("@PID", queryParams.PID);
            dbParameters.Add("@KID", queryParams.KID);
            dbParameters.Add("@WID", queryParams.WID);
            dbParameters.Add("@SubcontractBID", queryParams.SubcontractBID);
            dbParameters.Add("@CargoId", queryParams.CargoId);
            dbParameters.Add("@ItemId", queryParams.ItemId);
            dbParameters.Add("@GoodsNumber", queryParams.GoodsNumber);
            dbParameters.Add("@ProduceDate", queryParams.ProduceDate);
            dbParameters.Add("@ValidDate", queryParams.ValidDate);
            dbParameters.Add("@CostPrice", queryParams.CostPrice);
            dbParameters.Add("@WxProperty", queryParams.WxProperty);
            dbParameters.Add("@LendToSaleOrBuy", queryParams.LendToSaleOrBuy);
            dbParameters.Add("@Serial", queryParams.Serial);
            using(var context = DbContextFactory.Create())
            {
                var serialDatatable = context.QueryDataTable("Web_SearchOneSerial", dbParameters, null, null, CommandType.StoredProcedure);
                // The procedure runs even with an empty serial, but its result is then discarded;
                // a null or empty table also yields null.
                if (!string.IsNullOrEmpty(queryParams.Serial) && serialDatatable != null && serialDatatable.Rows.Count > 0)
                {
                    return serialDatatable;
                }
                else
                {
                    return null;
                }
            }

        }

    }
}
