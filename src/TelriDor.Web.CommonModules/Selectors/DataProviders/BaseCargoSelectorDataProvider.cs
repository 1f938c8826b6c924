/*
 * Lists cargo types for a stock in two database steps on one context. It first reads the stock's
 * TypeID by KID. It then runs inline SQL that keeps cargo types that are not deleted and whose
 * stock is not deleted and has sonnum 0. The stock's type must also be among those returned by
 * F_GetAllManagerBaseTypeId for that TypeID and the session EID. The full result is returned in
 * one call with no paging.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using Dapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.Models;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JalviTec.ORM;

    [Serializable]
    public class BaseCargoSelectorDataProvider : MemoryDataProviderBase<BaseCargoSelectorPageParams>
    {
        public BaseCargoSelectorDataProvider( BaseCargoSelectorPageParams queryParams )
            : base( DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true )
        {
            // Set to false here, whereas the other providers in this document leave
            // IsFirstSkipQuery untouched.
            IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        {
            var p = new SqlDbParameters();
            p.Add("@KID", queryParams.Kid);
            using (var db = DbContextFactory.Create())
            {
                var t = db.SelectFirstRow("SELECT TypeID FROM Bas_Stock WHERE KID=@KID", p)?.GetValue<string>("typeid") as string;
                // When no Bas_Stock row matches the KID, or its TypeID is null, the fixed fallback
                // type id is sent instead.
                p.Add("@KTypeID", t?? "00000");
                p.Add("@Filter", queryParams.Filter == "" ? string.Empty : queryParams.Filter);
                p.Add("@EID",SessionManager.EID);
                // An empty filter takes the unfiltered branch. Otherwise the filter must appear as
                // a substring of UserCode, FullName or PyCode. Both branches return the same
                // columns, ordered by UserCode.
                return db.QueryDataTable(@"
	            IF @Filter = ''
	               SELECT a.CargoID,a.CargoID AS typeid, a.FullName,a.UserCode ,a.KID,a.PyCode,T2.Fullname as KFullname,a.Comment FROM dbo.Bas_CargoType a
	               INNER JOIN dbo.Bas_Stock T2 ON a.KID=T2.KID
	               inner  JOIN  F_GetAllManagerBaseTypeId(@KTypeId,4,@EID) s ON T2.typeId=s.TypeId
	               WHERE a.deleted=0 AND T2.sonnum=0 and T2.deleted=0
	               ORDER BY UserCode
	            ELSE
	               SELECT a.CargoID,a.CargoID AS typeid ,a.FullName,a.UserCode ,a.KID,a.PyCode,T2.Fullname as KFullname,a.Comment FROM 	dbo.Bas_CargoType a
	               INNER JOIN dbo.Bas_Stock T2 ON a.KID=T2.KID
	               INNER  JOIN  F_GetAllManagerBaseTypeId(@KTypeId,4,@EID) s ON T2.typeId=s.TypeId
	               WHERE  a.deleted=0 AND T2.sonnum=0 and T2.deleted=0 AND (a.UserCode LIKE '%'+@Filter+'%' OR a.FullName LIKE '%'+@Filter+'%' OR a.PyCode LIKE '%'+@Filter+'%') 
	               ORDER BY UserCode", p);
            }
        }
        public override void SetQueryParams( BaseCargoSelectorPageParams queryParams )
        {
			this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
		}
	}
}
