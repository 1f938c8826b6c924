/*
 * Runs the business-process report query and hides money figures from users who may not see them.
 * Query builds parameters from BusinessProcessPageParam and calls the stored procedure
 * Web_QueryBusinessProcess. It also stores the distinct bill types of the result in the BillType
 * field as a comma-joined string. AddSummaryItems reads that field, so its masking reflects a
 * result only after Query has run. GetResultDataTable applies the same masking rule row by row.
 * Totals are replaced with **** unless the session EID is 2 or the LimitSetting flag covering the
 * bill type is on.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessProcess
{
    [Serializable]
    public class BusinessProcessDataProvider : ReportMemoryDataSource<BusinessProcessPageParam>
    {
        /// <summary>
        /// Query overwrites this with the comma-joined distinct billtype values of its last result;
        /// for example, rows of types 11, 11 and 34 give "11,34".
        /// </summary>
        protected string BillType = $@"";

        public BusinessProcessDataProvider(BusinessProcessPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            
        }

        protected override DataTable Query()
        {
            // These bounds are sent in place of a null minimum or maximum price, discount or tax
            // filter.
            long minValue = -999999999999;
            long maxValue = 999999999999;

            // IsFirst set to true means nothing is queried: an empty table with no columns is
            // returned without a database call, and BillType keeps its previous value.
            if (queryParams.IsFirst == true)
            {
                return new DataTable();
            }
            SqlDbParameters dynamicParameters = new SqlDbParameters();
            // @OperatorId comes from the session, while queryParams.EID is sent separately as
            // @EID.
            dynamicParameters.Add("@OperatorId", SessionManager.EID);
            dynamicParameters.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            dynamicParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dynamicParameters.Add("@StartDate", queryParams.StartDate);
            dynamicParameters.Add("@EndDate", queryParams.EndDate);
            dynamicParameters.Add("@SId", queryParams.SID.AsEmptyIfNull());
            dynamicParameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            dynamicParameters.Add("@BID", queryParams.BID.AsEmptyIfNull());
            dynamicParameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            dynamicParameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            dynamicParameters.Add("@KID", queryParams.KID.AsEmptyIfNull());
            dynamicParameters.Add("@KID2", queryParams.KID2.AsEmptyIfNull());
            dynamicParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dynamicParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dynamicParameters.Add("@Kcsp", queryParams.KCSP.AsEmptyIfNull());
            dynamicParameters.Add("@AID", queryParams.AID.AsEmptyIfNull());
            dynamicParameters.Add("@WID", queryParams.Wid.AsEmptyIfNull());
            dynamicParameters.Add("@FeePytype", queryParams.FeePaytype.AsEmptyIfNull());
            dynamicParameters.Add("@FeeAid", queryParams.FeeAid.AsEmptyIfNull());
            // @MINTotal and @MAXTotal are added only when set, so a null bound leaves the
            // parameter out of the call instead of sending a default.
            if (queryParams.MinTotal != null)
            {
                dynamicParameters.Add("@MINTotal", queryParams.MinTotal);
            }
            if (queryParams.MaxTotal != null)
            {
                dynamicParameters.Add("@MAXTotal", queryParams.MaxTotal);
            }
            // A null YH or HY is sent as 9; the nullable status filters further down are sent as 0
            // when null.
            dynamicParameters.Add("@YH", this.queryParams.YH ?? 9);
            dynamicParameters.Add("@HY", this.queryParams.HY ?? 9);

            dynamicParameters.Add("@MinPrice", this.queryParams.MinPrice ?? minValue);
            dynamicParameters.Add("@MaxPrice", this.queryParams.MaxPrice ?? maxValue);
            dynamicParameters.Add("@MinDiscount", this.queryParams.MinDiscount ?? minValue);
            dynamicParameters.Add("@MaxDiscount", this.queryParams.MaxDiscount ?? maxValue);
            dynamicParameters.Add("@MinTax", this.queryParams.MinTax ?? minValue);
            dynamicParameters.Add("@MaxTax", this.queryParams.MaxTax ?? maxValue);
            dynamicParameters.Add("@CreateDateStart", queryParams.CreateDateStart.AsEmptyIfNull());
            dynamicParameters.Add("@CreateDateEnd", queryParams.CreateDateEnd.AsEmptyIfNull());
            dynamicParameters.Add("@PostDateStart", queryParams.PostDateStart.AsEmptyIfNull());
            dynamicParameters.Add("@PostDateEnd", queryParams.PostDateEnd.AsEmptyIfNull());
            dynamicParameters.Add("@Reviser", queryParams.Reviser.AsEmptyIfNull());
            dynamicParameters.Add("@Poster", queryParams.Poster.AsEmptyIfNull());
            dynamicParameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            dynamicParameters.Add("@PtypeID", queryParams.PtypeID.AsEmptyIfNull());
            dynamicParameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            dynamicParameters.Add("@PrintCount", queryParams.PrintCount);
            dynamicParameters.Add("@ARID", queryParams.ARID.AsEmptyIfNull());
            dynamicParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dynamicParameters.Add("@Red", queryParams.Red ?? 0);
            dynamicParameters.Add("@AcCreate", queryParams.AcCreate ?? 0);
            dynamicParameters.Add("@PZMB", queryParams.PZMB ?? 0);
            // VocherDown and ShowCostBill become booleans: only the value 1 gives true, and 0,
            // null or any other number gives false.
            dynamicParameters.Add("@VocherDown", queryParams.VocherDown == 1 ? true : false);
            dynamicParameters.Add("@ShowCostBill", queryParams.ShowCostBill == 1 ? true : false);
            dynamicParameters.Add("@VocherCreate", queryParams.VocherCreate ?? 0);
            dynamicParameters.Add("@IsCWCheck", queryParams.IsCWCheck ?? 0);
            dynamicParameters.Add("@WayBillCode", queryParams.WayBillCode.AsEmptyIfNull());
            dynamicParameters.Add("@CarrierUnitName", queryParams.CarrierUnitName.AsEmptyIfNull());
            dynamicParameters.Add("@PackWay", queryParams.PackWay.AsEmptyIfNull());
            dynamicParameters.Add("@ArticlesNumber", queryParams.ArticlesNumber.AsEmptyIfNull());
            dynamicParameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            dynamicParameters.Add("@MakerCode", queryParams.MakerCode.AsEmptyIfNull());
            dynamicParameters.Add("@MakerName", queryParams.MakerName.AsEmptyIfNull());
            // Unlike the text filters above, this value is not passed through AsEmptyIfNull; the
            // parameter class initialises it to an empty string.
            dynamicParameters.Add("@diyconditon", queryParams.DiyConditon); //自定义查询条件
            // The context is disposed when the block ends, but the returned DataTable has already
            // been read into memory.
            using (IDbContext db = this.DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_QueryBusinessProcess",
                    dynamicParameters,
                    commandType: CommandType.StoredProcedure);

                // Reads each row's billtype as text and removes repeats before joining, so
                // AddSummaryItems sees every type present in the result.
                var uniqueData = dt.Select().Select(row => row["billtype"].ToString()).ToList().Distinct().ToList();
                BillType = string.Join(",", uniqueData);
                return dt;
            }


        }

        /// <summary>
        /// 成本价 成本总额 利润控制查看
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetResultDataTable(DataTable dt)
        {
            // This local variable hides the field, so each row is checked against its own type
            // rather than against the type list built by Query.
            string BillType = "";
            foreach (DataRow row in dt.Rows)
            {
                BillType = row["billtype"].ToString();
                // A session EID of 2 skips masking entirely.
                if (SessionManager.EID != 2)
                {
                    // A row is masked when cost-price viewing is off and its type is in the first
                    // list, or when sale-price viewing is off and its type is in the second; for
                    // example, type 11 appears only in the second list, so only the sale-price
                    // setting masks it.
                    if ((!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE && IsContain("34,6,145,17,21,57,144,146,147,157,161,173,174,187,188,201,202,9,14,400,401,16,23,703,704,705,706,802,803,807,711,712", BillType)) || !TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215", BillType))
                    {
                        row["totalmoney"] = "****";
                        row["ntotalmoney"] = "****";
                        row["naftermolingmoney"] = "****";
                        row["aftermolingmoney"] = "****";
                        row["discountmoney"] = "****";
                        row["costtotal"] = "****";
                        row["maoli"] = "****";
                    }
                }
            }
            // The same table is changed in place and returned.
            return dt;
        }

        /// <summary>
        /// Uses the BillType field set by Query, so a mixed result is masked as a whole when any
        /// one type is restricted: for example, "11,34" with cost-price viewing off matches 34 and
        /// masks every total.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            if (SessionManager.EID != 2)
            {
                if ((!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE && IsContain("34,6,145,17,21,57,144,146,147,157,161,173,174,187,188,201,202,9,14,400,401,16,23,703,704,705,706,802,803,807,711,712", BillType)) || !TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215", BillType))
                {
                    // The masked branch adds seven columns with a **** value and no fee columns;
                    // the unmasked branches add plain money totals and the four fee totals
                    // instead.
                    items.Add("totalmoney", "****");
                    items.Add("ntotalmoney", "****");
                    items.Add("naftermolingmoney", "****");
                    items.Add("aftermolingmoney", "****");
                    items.Add("discountmoney", "****");
                    items.Add("costtotal", "****");
                    items.Add("maoli", "****");
                }
                else
                {
                    items.Add("totalmoney");
                    items.Add("ntotalmoney");
                    items.Add("naftermolingmoney");
                    items.Add("aftermolingmoney");

                    items.Add("totalfee");
                    items.Add("totalpayfee");
                    items.Add("ntotalfee");
                    items.Add("ntotalpayfee");
                }
            }
            else
            {
                items.Add("totalmoney");
                items.Add("ntotalmoney");
                items.Add("naftermolingmoney");
                items.Add("aftermolingmoney");

                items.Add("totalfee");
                items.Add("totalpayfee");
                items.Add("ntotalfee");
                items.Add("ntotalpayfee");
            }
            // These four totals are added in every case, masked or not.
            items.Add("totalqty");
            items.Add("molingmoney");
            items.Add("ntotalinmoney");
            items.Add("totalinmoney");

            base.AddSummaryItems(items, true, false , TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Returns true when any comma-separated item of target is also an item of source. Items
        /// must match exactly, so "1" does not match "11". Source is split again for each target
        /// item.
        /// </summary>
        public bool IsContain(string source, string target)
        {
            string[] ss = target.Split(',');
            foreach (string s in ss)
            {
                if (source.Split(',').Contains(s))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces queryParams with the new argument; nothing is merged with the previous
        /// parameters.
        /// </summary>
        public override void SetQueryParams(BusinessProcessPageParam argument)
        {
            queryParams = argument;
        }

        public override string reportName()
        {
            return "经营历程";
        }
    }
}
