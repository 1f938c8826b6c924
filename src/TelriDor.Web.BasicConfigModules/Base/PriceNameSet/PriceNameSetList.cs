/*
 * Shows the editable price name list and saves renamed entries. Initialize binds a
 * PriceNameSetListDataSource and starts the page in read mode through the two opposite edit flags.
 * Save updates each posted row's setname, matched by filedname, and then calls
 * PriceNameSetUtils.RemoveData. It reports success as true and any exception as false.
 */
using System.Collections;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.PriceNameSet.DataSource;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.BasicConfigModules.Base.PriceNameSet
{
	[Galbenia.Web.Script.NeedLogin]
    public class PriceNameSetList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["list"] = new PriceNameSetListDataSource();
            Context["isedit"] = false;
            Context["isnotedit"] = true;
        }

        [WebMethod]
        public bool Save(IList list)
        {
            using (DbHelper db = DbHelper.GetContextDbHelper())
            {
                try
                {
                    foreach (var item in list)
                    {
                        // An item that is not an IHashObject leaves hs null, the next GetValue
                        // call throws, and Save returns false.
                        var hs = item as IHashObject;
                        // A null value is treated as empty, and single quotes are doubled so the
                        // text stays inside its SQL string literal, for example O'Neil becomes
                        // O''Neil.
                        var sql = string.Format("update Bas_PriceNameSet set setname='{0}' where filedname='{1}'",
                            (hs.GetValue<string>("setname") ?? string.Empty).Replace("'", "''"),
                            (hs.GetValue<string>("filedname") ?? string.Empty).Replace("'", "''"));
                        db.ExecuteNonQuerySQL(sql);
                    }
                    var pricenameset = new PriceNameSetUtils();
                    // Runs only after every update has executed without throwing.
                    pricenameset.RemoveData();
                    return true;
                 
                }
                catch
                {
                    // Any exception, whether from an update or from RemoveData, is turned into
                    // false.
                    return false;
                }
            }
        }

    }
}
