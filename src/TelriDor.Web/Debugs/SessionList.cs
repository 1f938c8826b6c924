/*
 * Shows every key in the current ASP.NET session with its value, serialized to JSON where
 * possible, as a keys/values DataTable stored in Context["bindsession"] for a debug page.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using System.Data;

namespace TelriDor.Web.Debugs
{
    public class SessionList:Page
    {
        public override void Initialize()
        {

            base.Initialize();
            DataTable dataSource = new DataTable();
            dataSource.Columns.Add(new DataColumn("keys"));
            dataSource.Columns.Add(new DataColumn("values"));
            foreach (string item in Session.Contents)
            {
                string values;
                // A value that Json.NET cannot serialize falls back to its ToString text, so one
                // bad entry does not stop the listing.
                try
                {
                   values = JsonConvert.SerializeObject(Session[item]);
                }
                catch
                {
                   values =  Session[item].ToString();
                }
                DataRow row = dataSource.NewRow();
                row["keys"] = item;
                row["values"] = values;
                dataSource.Rows.Add(row);
            }
            Context["bindsession"] = dataSource;
        }
    }
}
