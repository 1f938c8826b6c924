/*
 * Loads per-column number settings from the tenant database into one flat map. Each column name
 * maps to its decimal digit count, and numberformat plus the column name maps to its number
 * format. All keys are lower-cased.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.Caches.DigitConfig
{
    public class DigitConfigDataBaseProvider : DataBaseProvider
    {
        public DigitConfigDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {
        }

        protected override object GetData(IUserContext tenantIdInfo)
        {
            try
            {
                using (var db = dbFactory.CreateString(tenantIdInfo.DBName))
                {
                    HashObject setting = new HashObject();
                    db.Select(@"SELECT ColumnName AS itemname ,DecimalDigit AS value FROM sys_DigitConfiguration Union All SELECT 'numberformat'+ColumnName AS itemName ,NumberFormat AS value FROM sys_DigitConfiguration").ToList().ForEach(item =>
                    {
                        // Names that differ only in case end up on one key, and the later row
                        // wins.
                        setting[item.GetValue("itemname", string.Empty).ToLower()] = item["value"];
                    });

                    return setting;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including opening the connection, is logged and yields null rather
                // than a partial map.
                Logger.Error($"缓存读取失败，原因如下：{ex}");
                return null;
            }
        }
    }
}
