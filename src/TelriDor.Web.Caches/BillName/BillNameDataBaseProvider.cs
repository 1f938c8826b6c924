/*
 * Loads every row of dbo.sys_billname from the database of the caller's tenant and returns them in
 * one HashObject keyed by billtype. The base DataBaseProvider supplies dbFactory and calls this
 * GetData override.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using System.Data;

namespace TelriDor.Web.Caches.BillName
{
    public class BillNameDataBaseProvider : DataBaseProvider
    {
        public BillNameDataBaseProvider(IDbContextFactory factory) : base(factory)
        { }

        protected override object GetData(IUserContext tenantIdInfo)
        {
            string sql = @"SELECT 
                                                billtype
                                                ,billname
                                                ,billmodule
                                                ,billmodulename
                                                ,sortid,indextable
                                                ,detailtable
                                                ,userdefineindextable
                                                ,userdefinedetailtable
                                                ,serialdetailtable
                            FROM dbo.sys_billname ";

            // The user context is cast to IDBIdentifier to get the database name, so it must also
            // implement that interface or the cast throws. The using block disposes the context
            // once the rows are read.
            using (IDbContext db = dbFactory.CreateString(((IDBIdentifier)tenantIdInfo).DBName))
            {
                IHashObjectList hafdata = db.Select(sql, null);
                var result = new HashObject();

                foreach(IHashObject item in hafdata)
                {
                    var billtype = item.GetValue<string>("billtype").ToString();
                    // If two rows share a billtype, the later row in the result set replaces the
                    // earlier one.
                    result[billtype] = item;
                }
                return result;
            }
            
        }

    }
}
