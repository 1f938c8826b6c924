/*
 * Fetches price base data rows for a selector from Web_SearchPriceBaseDataInfoData, then reshapes
 * and trims them in memory. Each row's packed stypedata value is split into two new columns, sids
 * and stypenames. For non-admin users under the price-base modify limit, rows whose checke value
 * differs from the user's UserTypeID are dropped. SetQueryParams changes only Filter.
 */
using TelriDor.DbConnection;
using System;
using System.Collections;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class PriceBaseDataSelectorDataProvider : SelectorSpDataProviderBase<PriceBaseDataSelectorPageParams>
    {
        public PriceBaseDataSelectorDataProvider(string connectionString, PriceBaseDataSelectorPageParams queryParams)
            : base(queryParams)
        { 
        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parms = new SqlDbParameters();

            parms.Add("@filter", queryParams.Filter);
            parms.Add("@OperatorID", SessionManager.EID);
            using (var context = DbContextFactory.Create())
            {
                var dt = context.QueryDataTable("Web_SearchPriceBaseDataInfoData", parms);

                // The two columns are added to the returned table before the rows are filled, so
                // every row has them; they stay empty where stypedata is null or DBNull.
                DataColumn dc = new DataColumn("sids");
                DataColumn dc2 = new DataColumn("stypenames");

                dt.Columns.Add(dc);
                dt.Columns.Add(dc2);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["stypedata"] != null && dt.Rows[i]["stypedata"] != DBNull.Value)
                    {
                        // stypedata holds names and then ids separated by '#', and each part ends
                        // in a trailing character that Remove drops. Example: "A,B,#1,2," splits
                        // into "A,B," and "1,2,", which gives sids "1,2" and stypenames "A;B".
                        // With fewer than two non-empty parts, datas[1] throws.
                        var datas = dt.Rows[i]["stypedata"].ToString().Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["sids"] = datas[1].Remove(datas[1].Length - 1);
                        dt.Rows[i]["stypenames"] = datas[0].Remove(datas[0].Length - 1).Replace(",", ";");
                    }
                }

                var bondpricebaseinfo = new System.Collections.ArrayList();

                // Admins, and users for whom LIMIT_PRICE_BASEINFO_MODIFYOTHER is off, see every
                // row.
                if (!TelriDor.Web.Config.UserInfoSetting.IsAdmin && TelriDor.Web.Config.LimitSetting.LIMIT_PRICE_BASEINFO_MODIFYOTHER) {
                    // Matching rows are collected first and removed afterwards, because removing
                    // them inside this indexed loop would shift later rows down and skip some.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["checke"] != null && dt.Rows[i]["checke"].ToString() != TelriDor.Web.Config.UserInfoSetting.UserTypeID) {
                            bondpricebaseinfo.Add(dt.Rows[i]);
                        }
                    }

                    foreach (var row in bondpricebaseinfo) {
                        dt.Rows.Remove((DataRow)row);
                    }
                }

                return dt;
            }

        }
        public override void SetQueryParams(PriceBaseDataSelectorPageParams queryParams)
        {
            // A null filter is stored as returned by AsEmptyIfNull, and Query binds it unchanged
            // as @filter.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }

    }
}
