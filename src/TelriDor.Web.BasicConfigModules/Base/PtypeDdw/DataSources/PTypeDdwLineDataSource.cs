/*
 * A data source for the product multi-unit report. The constructor copies five filters from the
 * page parameters into queryParams. DoQuery calls Web_QueryPtypeMultiCUnit with the session
 * operator id followed by those five filters in a fixed order. Empty text filters are sent as "0",
 * and if queryParams is empty when the query runs, it is first filled with zeros. Both branches
 * call the same procedure with the same argument order.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;

using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDdw.DataSources
{
    /// <summary>
    /// 商品多单位信息
    /// </summary>
    [Serializable()]
    public class PTypeDdwLineDataSource : DbPagerDataSource
    {
        public PTypeDdwLineDataSource(IHashObject pageParams, string connectionString)
        {
            // GetValue supplies "" for the text filters or 0 for pStop and UIsUse when a key is
            // missing, so all five keys exist after construction.
            queryParams["Pfullname"] = pageParams.GetValue<string>("Pfullname", "");
            queryParams["Categoryfullname"] = pageParams.GetValue<string>("Categoryfullname", "");
            queryParams["Ufullname"] = pageParams.GetValue<string>("Ufullname", "");
            queryParams["pStop"] = pageParams.GetValue<int>("pStop", 0);
            queryParams["UIsUse"] = pageParams.GetValue<int>("UIsUse", 0);
        }


        protected override DataTable DoQuery()
        {

            // A new DbHelper is created for each query on the session connection string and
            // disposed when the using block ends.
            using (DbHelper dataEngine = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // Runs when queryParams has no entries at query time; all five filters are set to
                // the number 0 and stored back, so a later query finds them present.
                if (queryParams.Count == 0)
                {
                    queryParams["Pfullname"] = 0;
                    queryParams["Categoryfullname"] = 0;
                    queryParams["Ufullname"] = 0;
                    queryParams["pStop"] = 0;
                    queryParams["UIsUse"] = 0;
                    // Arguments are positional: operator id, then Pfullname, Categoryfullname,
                    // Ufullname, pStop and UIsUse; reordering them changes what the procedure
                    // receives.
                    return dataEngine.ExecuteProcedure("Web_QueryPtypeMultiCUnit",
                                                 SessionManager.EID,
                                                  queryParams["Pfullname"],
                                                  queryParams["Categoryfullname"],
                                                  queryParams["Ufullname"],
                                                  queryParams["pStop"],
                                                  queryParams["UIsUse"]);

                }
                else
                {
                    // An empty text filter is replaced by the string "0" and written back into
                    // queryParams, so Pfullname "" becomes "0" for this query and every later one;
                    // pStop and UIsUse are passed as they are.
                    if (queryParams["Pfullname"].ToString() == "")
                    {
                        queryParams["Pfullname"] = "0";
                    }
                    if (queryParams["Categoryfullname"].ToString() == "")
                    {
                        queryParams["Categoryfullname"] = "0";
                    }
                    if (queryParams["Ufullname"].ToString() == "")
                    {
                        queryParams["Ufullname"] = "0";
                    }

                    return dataEngine.ExecuteProcedure("Web_QueryPtypeMultiCUnit",
                             SessionManager.EID,
                              queryParams["Pfullname"].ToString(),
                              queryParams["Categoryfullname"],
                              queryParams["Ufullname"],
                              queryParams["pStop"],
                              queryParams["UIsUse"]);
                }
            }
        }
       

    }
}
