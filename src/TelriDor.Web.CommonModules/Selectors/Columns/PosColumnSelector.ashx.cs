/*
 * Sets up a POS selector. Initialize publishes a PosColumnSelectorDataProvider and replaces null
 * parameters with an empty string or -1. CheckPosPayRelation returns the id and full name of a
 * payment configuration linked to a POS with the given pay type.
 */
using System.Data;

using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;


using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
	public class PosColumnSelector : ParamsPagerController<PosColumnSelectorPageParam>
	{

		public override void Initialize()
		{
			base.Initialize();
            
            Context["SearchPosDataSource"] = new PosColumnSelectorDataProvider(pageParams);
            
            Context["sid"] = pageParams.StypeId.AsEmptyIfNull();
            // -1 marks a missing PayType or Id for the page script.
            Context["paytype"] = pageParams.PayType ?? -1;
            Context["id"] = pageParams.Id ?? -1;
            Context["operatetype"] = pageParams.OperateType.AsEmptyIfNull();
        }

        [WebMethod]
        public IHashObject CheckPosPayRelation(int posid, int paytype)
        {
            var retval = new HashObject();

            // The filter on B.PayType keeps only links whose payment configuration exists and has
            // that pay type.
            string sql = "SELECT B.ID as 'id',B.FullName as 'fullname' FROM POSPayConfigInfo A LEFT JOIN PayConfigInfo B ON A.PayConfigID=B.ID WHERE A.PosID=@PosID AND B.PayType=@PayType";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PosID", posid);
            parameters.Add("@PayType", paytype);

            DataTable dt = new DataTable();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = context.QueryDataTable(sql, parameters);
            }

            // Only the first matching row is returned. With no match the caller gets an empty
            // HashObject rather than null.
            if (dt.Rows.Count > 0)
            {
                retval = new BillUtils().ConvertHashFromRow(dt.Rows[0]);
            }

            return retval;
        }
	}
}
