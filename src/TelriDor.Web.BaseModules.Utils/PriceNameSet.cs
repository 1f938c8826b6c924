/*
 * Loads every price-name configuration row from the bas_priceNameSet table into a list of
 * PriceNameSetModel objects. It uses a database context from the registered factory and runs one
 * plain-text query with no parameters. PriceNameSetUtils calls GetListData and caches the list it
 * returns.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BaseModules.Utils
{
    public class PriceNameSet
    {
        public PriceNameSet()
        {
        }

        public List<PriceNameSetModel> GetListData()
        {
            // The context is disposed when the using block ends, after the list is fully built, so
            // no open connection outlives the method.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlDbParameter = new SqlDbParameters();
                List<PriceNameSetModel> priceNameSetModels = new List<PriceNameSetModel>();
                // The column LimitValue is renamed to limit in the query, and the row mapping
                // below reads it by that name.
                IEnumerable<IHashObject> hashObjects = (IEnumerable<IHashObject>)dbContext.Select("SELECT id,filedname,defaultname,setname,LimitValue as limit FROM  bas_priceNameSet", null, null, null, CommandType.Text, true);
                foreach (IHashObject hashObject in hashObjects)
                {
                    // The limit value is turned into text and parsed as a 16-bit integer before
                    // the OperatorLimit cast. If the table is empty, the result is an empty list.
                    priceNameSetModels.Add(new PriceNameSetModel()
                    {
                        ID = Convert.ToInt16(hashObject["id"]),
                        DefaultName = hashObject["defaultname"].ToString(),
                        FiledName = hashObject["filedname"].ToString(),
                        SetName = hashObject["setname"].ToString(),
                        LimitValue = (OperatorLimit)Convert.ToInt16(hashObject["limit"].ToString())
                    });
                }
                return priceNameSetModels;
            }
        }
    }
}
