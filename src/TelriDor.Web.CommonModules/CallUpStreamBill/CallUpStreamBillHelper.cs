/*
 * Looks up the auxiliary units of a set of product ids in one query and groups them by product id,
 * so the call-up data providers can attach each product's units to its detail rows. The SQL joins
 * every auxiliary unit to its unit's full name and keeps only rows whose pid is in the requested
 * list.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models.Bill;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    class CallUpStreamBillHelper
    {
        private const string auxiliarySql = @"
                                                        SELECT
                                                                    au.uid as assistantuid
                                                                    ,pu.fullname as assistantunit
                                                                    ,au.unitrate as assistantunitrate
                                                                    ,au.pid
                                                        FROM Bas_PType_AuxiliaryUnits AU
                                                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                                                        INNER JOIN  (SELECT a FROM 	dbo.f_split('{0}',',')) pe ON au.pid=pe.a
                                                        ORDER BY AU.UnitRate";

        internal static IDictionary<int, List<Assistant>> GetPtypeAuxiliaryUnits(IDbContext conn, List<long> idList)
        {
            // A null or empty id list returns an empty dictionary without a database call, so
            // callers can run TryGetValue on the result without checking it first.
            if (idList == null || idList.Count <= 0)
            {
                return new Dictionary<int, List<Assistant>>();
            }
            // The ids are joined with commas and written into the query text as the f_split
            // argument; ids 5 and 9 become '5,9'.
            string ids = string.Join(",", idList);

            // Rows arrive ordered by UnitRate and GroupBy keeps that order, so each product's list
            // runs from the smallest rate up; a product with no auxiliary unit gets no key at all.
            return conn.Query<Assistant>(string.Format(auxiliarySql, ids)).ToList().GroupBy(keySelector => keySelector.PID).ToDictionary(item => item.Key, values => values.ToList());
        }
    }
}
