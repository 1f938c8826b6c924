/*
 * Lists the active auxiliary units of one product for unit entry on a bill. Query selects the
 * units whose assist record has IsUse 1 and RateType 0. It puts the base unit first, marks it with
 * isdefaultunit 1 and gives every row a Qty column set to zero, so that it can be filled in on the
 * page.
 */
using System;
using System.Data;
	
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {
	
	[Serializable]
	public class BillPTypeDoubleUnitEntyDataProvider : MemoryDataProviderBase<BillPTypeDoubleUnitEntyPageParam> {
		
		public BillPTypeDoubleUnitEntyDataProvider(BillPTypeDoubleUnitEntyPageParam queryParams)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false) {
		}

	    protected override DataTable Query() {

	        // The join through Bas_PType limits the rows to the product in @pid. Ordering by
	        // IsBaseUnit descending puts the base unit at the top of the list.
	        const string sql = @"SELECT u.UserCode ,u.FullName,t.RateType,t.UnitRate,CASE WHEN t.IsBaseUnit = 1 THEN 1 ELSE 0 END AS isdefaultunit,0 AS Qty, t.UId,t.IsUse
                                            FROM    Bas_PType_Unit u
                                            INNER JOIN Bas_PType_Unit_Assist t ON u.UId = t.UId
                                            INNER JOIN Bas_PType p ON p.PID = t.PID
                                            WHERE  p.PID = @pid AND   t.IsUse = 1 AND t.RateType = 0
                                            ORDER BY t.IsBaseUnit DESC";

            var param = new SqlDbParameters();
            param.Add("@PID", base.queryParams.PID);
            using (var db = this.DbContextFactory.Create()) {
                return db.QueryDataTable(sql, param);
            }
        }
		
		public override void SetQueryParams(BillPTypeDoubleUnitEntyPageParam argument) {
		}
	}
}
