/*
 * Backs a page that configures spreadsheet settings by storing integer values keyed by field name
 * in Sys_PtypeExcelConfigure. Initialize fills the page Context with flags, the stored settings
 * from DataSource and the display names of the price columns. The client saves edits through
 * SaveData, which upserts each posted key in one batch.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    public class PtypeExcelConfigure : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // productclass is true only when the classify setting is "1" or "999"; other is true
            // when productclass or DoubleUnit is true.
            Context["productclass"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");
            Context["DoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["other"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999" || UserConfigSetting.DoubleUnit);
            Context["data"] = DataSource();
            InitializePrePriceContext();
        }
        /// <summary>
        /// Maps each stored datafield to its datavalue.
        /// </summary>
        public IHashObject DataSource()
        {
            IHashObject data = new HashObject();
            // Any exception ends loading and returns the entries read so far, which may be none,
            // so the page still renders.
            try {
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var rows = context.Select($"select * from Sys_PtypeExcelConfigure");
                    foreach (IHashObject row in rows)
                    {
                        string field = row.GetValue<string>("datafield");
                        int value = row.GetValue<int>("datavalue");
                        data.Add(field, value);
                    }
                }
            }
            catch
            { }
            return data;
        }
        protected void InitializePrePriceContext()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var rows = context.Select("SELECT *FROM Bas_PriceNameSet");
                foreach (var row in rows)
                {
                    // Each price column gets a Context key made of its filedname plus "name". The
                    // custom setname is used unless it is null or empty, in which case defaultname
                    // is used.
                    this.Context[row.GetValue<string>("filedname") + "name"] = (String.IsNullOrEmpty(row.GetValue<string>("setname")) ? row.GetValue<string>("defaultname") : row.GetValue<string>("setname"));
                }
            }
        }



        [WebMethod]
        public string SaveData(IHashObject obj)
        {
            try
            {
                string sql = "";
                SqlDbParameters parame = new SqlDbParameters();
                // The counter gives each key its own numbered parameters (@keyname1, @keyvalue1,
                // @keyname2, ...) so all statements share one parameter set without name clashes.
                int index = 1;
                foreach (var key in obj)
                {
                    var field = key.Key;
                    var value = Convert.ToInt32(key.Value);
                    parame.Add($"@keyname{index}", field);
                    parame.Add($"@keyvalue{index}", value);
                    sql += $@"if exists(select * from Sys_PtypeExcelConfigure where datafield=@keyname{index})
                             update Sys_PtypeExcelConfigure set datavalue = @keyvalue{index} where datafield=@keyname{index}
                            else 
                                 insert into Sys_PtypeExcelConfigure(datafield, datavalue) values(@keyname{index}, @keyvalue{index})";
                    index++;
                }
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    context.Execute(sql,parame,context.Transaction);
                }
                // An empty string means success; on failure the exception message is returned
                // instead, including when a value cannot be converted to an integer.
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

    }
}
