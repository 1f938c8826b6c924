/*
 * Supplies the rows for the other in/out type selector by calling the stored procedure
 * Web_OtherBillOperation. It passes the store id, a type code derived from the bill type, the
 * session operator and the search text. Only the filter text can change after construction.
 */
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 其他出入库类型选择器数据提供类
    /// </summary>
    [Serializable]
    public class OtherInOutTypeSelectorDataProvider : MemoryDataProviderBase<OtherInOutTypeSelectorPageParam>
    {
        public OtherInOutTypeSelectorDataProvider(OtherInOutTypeSelectorPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters parms = new DbConnection.SqlDbParameters();
            parms.Add("@SID", queryParams.Sid);
            // The bill type picks the code: the other-in bill type sends "INTYPE", the other-out
            // bill type sends "OUTTYPE", and any other type sends an empty string. Both sides are
            // cast to int, so the match is on the numeric value.
            if ((int)queryParams.BillType == (int)TelriDor.Web.Models.BillType.OTHERINBILLL_VCHTYPE)
            {
                parms.Add("@BillType", "INTYPE");
            }
            else if ((int)queryParams.BillType == (int)TelriDor.Web.Models.BillType.OTHEROUTBILL_VCHTYPE)
            {
                parms.Add("@BillType", "OUTTYPE");
            }
            else
            {
                parms.Add("@BillType", "");
            }
            parms.Add("@OperatorId", SessionManager.EID);
            // The procedure's search parameter is named @Serch and receives the filter text.
            parms.Add("@Serch", queryParams.Filter.AsEmptyIfNull());

            using (var context = DbContextFactory.Create())
            {                
                // The table is returned from inside the using block, and the context is still
                // disposed when the method exits.
                return context.QueryDataTable("Web_OtherBillOperation", parms);
            }
        }

        public override void SetQueryParams(OtherInOutTypeSelectorPageParam queryParams)
        {
            // Only Filter is copied, so Sid and BillType keep their constructor values.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
