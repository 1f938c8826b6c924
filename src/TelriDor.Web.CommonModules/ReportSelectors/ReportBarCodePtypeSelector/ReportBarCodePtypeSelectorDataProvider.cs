/*
 * Loads goods types for the bar-code selector into memory and adds a price column. Query runs
 * Web_GoodsBigTypeSelect_List with the stored parameters. PriceDeal then reads the
 * Sys_OperatorConfig row for SessionManager.EID through GetBarCodeSettings to pick which price
 * field to copy. Prices are filled only for rows whose sonnum is 0, and only when the limit
 * setting matching the chosen field is on; otherwise those rows get DBNull.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBarCodePtypeSelector
{
    using JalviTec.ORM;
    [Serializable]
    public class ReportBarCodePtypeSelectorDataProvider : MemoryDataProviderBase<ReportBarCodePtypeSelectorPageParam>
    {
        public ReportBarCodePtypeSelectorDataProvider(ReportBarCodePtypeSelectorPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", queryParams.OperatorId);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            parameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            parameters.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            parameters.Add("@showBarCode", queryParams.ShowBarCode);
            using (IDbContext eassisdbContext = DbContextFactory.Create())
            {
                DataTable dataTable = eassisdbContext.QueryDataTable("Web_GoodsBigTypeSelect_List", parameters);
                // PriceDeal runs while the context is still open, because GetBarCodeSettings
                // queries through the same context.
                return PriceDeal(dataTable, eassisdbContext);
            }
        }

        /// <summary>
        /// OperatorId is not copied here, so it keeps the value set when the stored parameters were
        /// built.
        /// </summary>
        public override void SetQueryParams(ReportBarCodePtypeSelectorPageParam argument)
        {
            queryParams.SID = argument.SID;
            queryParams.ParId = argument.ParId.AsEmptyIfNull();
            queryParams.UserCode = argument.UserCode.AsEmptyIfNull();
            queryParams.FullName = argument.FullName.AsEmptyIfNull();
            queryParams.EntryCode = argument.EntryCode.AsEmptyIfNull();
            queryParams.ShowBarCode = argument.ShowBarCode;
        }
        /// <summary>
        /// Changes and returns the same table. Adding the price column throws
        /// DuplicateNameException if dt already has a column of that name, so this must run only
        /// once per table.
        /// </summary>
        public static DataTable PriceDeal(DataTable dt, DbConnection.IDbContext dbContext)
        {
            var configModel = GetBarCodeSettings(SessionManager.EID, dbContext);
            dt.Columns.Add("price", typeof(decimal));
            // The price setting chooses the field. A value of 0 means no field; 11, 12 and 13 map
            // to retailprice, topsaleprice and lowsaleprice; any other value n maps to
            // presaleprice n. For example, 3 gives presaleprice3.
            var priceState = configModel["price"].ToString();
            //money
            decimal money;
            bool IfDefaultLimit = false;
            string priceFieldName = "";
            if (priceState != "0")
            {
                priceFieldName = "preprice" + priceState;
                if (priceState == "11")
                {
                    priceFieldName = "retailprice";
                }
                else if (priceState == "12")
                {
                    priceFieldName = "topsaleprice";
                }
                else if (priceState == "13")
                {
                    priceFieldName = "lowsaleprice";
                }
                else
                {
                    priceFieldName = "presaleprice" + priceState;
                }

                // CheckBool is true when any entry is true. Since priceFieldName equals at most
                // one key, this tests only the limit setting for the chosen field. A value such as
                // 14 gives presaleprice14, matches no key and leaves IfDefaultLimit false.
                if (CheckBool(new Dictionary<string, bool>
                {
                    {"presaleprice1",priceFieldName=="presaleprice1" && LimitSetting.LIMIT_DEFAULT_SALEPRICE1 },
                     { "presaleprice2",priceFieldName=="presaleprice2" && LimitSetting.LIMIT_DEFAULT_SALEPRICE2 },
                     { "presaleprice3",priceFieldName=="presaleprice3" && LimitSetting.LIMIT_DEFAULT_SALEPRICE3 },
                     { "presaleprice4",priceFieldName=="presaleprice4" && LimitSetting.LIMIT_DEFAULT_SALEPRICE4 },
                     { "presaleprice5",priceFieldName=="presaleprice5" && LimitSetting.LIMIT_DEFAULT_SALEPRICE5 },
                     { "presaleprice6",priceFieldName=="presaleprice6" && LimitSetting.LIMIT_DEFAULT_SALEPRICE6 },
                      { "presaleprice7",priceFieldName=="presaleprice7" && LimitSetting.LIMIT_DEFAULT_SALEPRICE7 },
                       { "presaleprice8",priceFieldName=="presaleprice8" && LimitSetting.LIMIT_DEFAULT_SALEPRICE8 },
                        { "presaleprice9",priceFieldName=="presaleprice9" && LimitSetting.LIMIT_DEFAULT_SALEPRICE9 },
                         { "presaleprice10",priceFieldName=="presaleprice10" && LimitSetting.LIMIT_DEFAULT_SALEPRICE10 },
                          { "retailprice",priceFieldName=="retailprice" && LimitSetting.LIMIT_DEFAULT_RETAILPRICE },
                          { "topsaleprice",priceFieldName=="topsaleprice" && LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE },
                          { "lowsaleprice",priceFieldName=="lowsaleprice" && LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE },
                }))
                {
                    IfDefaultLimit = true;
                }

            }
            // Rows whose sonnum is not "0" are skipped and keep the new column's DBNull.
            foreach (DataRow row in dt.Rows)
            {
                if (row["sonnum"].ToString() == "0")
                {
                    // When the price setting is 0, IfDefaultLimit stays false, so the column named
                    // by the empty priceFieldName is never read.
                    if (!IfDefaultLimit)
                        row["price"] = DBNull.Value;
                    else
                    {
                        // money serves only as the TryParse target; the cell's own value is what
                        // gets stored. For example, " 12.50 " parses, so the field's value is
                        // copied, while "abc" gives DBNull.
                        row["price"] = !decimal.TryParse(Convert.ToString(row[priceFieldName]).Trim(), out money) ? DBNull.Value : row[priceFieldName];
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns true at the first true value, and false for an empty dictionary.
        /// </summary>
        private static bool CheckBool(Dictionary<string, bool> isBoolItems)
        {
            foreach (var item in isBoolItems)
            {
                if (item.Value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first Sys_OperatorConfig row for eid, or a new object with associate and
        /// price set to 0 when there is none. An empty associate or price is also replaced by 0, so
        /// PriceDeal reads "0" rather than empty text.
        /// </summary>
        private static IHashObject GetBarCodeSettings(int eid, DbConnection.IDbContext dbContext)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@EID", eid);
            IHashObject m = dbContext.SelectFirstRow("select * from Sys_OperatorConfig where EID = @EID ", parameters);
            if (m == null)
            {
                m = new HashObject();
                m["associate"] = 0;
                m["price"] = 0;
            }
            if (m["associate"].ToString().Length == 0)
            {
                m["associate"] = 0;
            }
            if (m["price"].ToString().Length == 0)
            {
                m["price"] = 0;
            }
            return m;
        }
    }
}
