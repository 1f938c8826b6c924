/*
 * Debug page that copies each session entry into a two-column DataTable of key and value, then
 * places it in the request Context under "bindsession".
 */
namespace TelriDor.Web.Debugs
{
    public class Session : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add(new System.Data.DataColumn("keys"));
            dt.Columns.Add(new System.Data.DataColumn("values"));

            foreach (string key in base.Session.Contents)
            {
                // Each value is stored as its ToString text, so the table holds only strings.
                var value = base.Session[key].ToString();
                System.Data.DataRow dr = dt.NewRow();
                dr["keys"] = key;
                dr["values"] = value;
                dt.Rows.Add(dr);
            }

            Context["bindsession"] = dt;

        }
    }
}
