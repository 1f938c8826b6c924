/*
 * Loads bill rows for a report-style memory data source by calling the Web_WLInvokBillQuery stored
 * procedure with the filters held in queryParams. The constructor and SetQueryParams both derive
 * the direction text ("in" or "out") from IsChangeOut. When no explicit bill type list is given,
 * or it is the "-99" marker, they also build one from the direction, the charge-off type and two
 * user configuration settings. Query sends these stored values as they are, so the derived list
 * must already be in place. reportName applies the same fallback when it reports the list.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class LoadBillDataProvider
        : ReportMemoryDataSource<LoadBillPageParam>
    {
        public LoadBillDataProvider(LoadBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            // The direction text is stored for the @inorout parameter: true gives "out" and false
            // gives "in".
            this.queryParams.Inorout = queryParams.IsChangeOut ? "out" : "in";
            // "-99" is treated like an empty list, since both mean the bill types must be derived;
            // it is also what the derivation returns for an unknown charge-off type.
            if (string.IsNullOrEmpty(queryParams.Billtypelist) || queryParams.Billtypelist.Equals("-99"))
            {
                this.queryParams.Billtypelist = GetBillTypesByChargeOffType(this.queryParams.IsChangeOut,
                                                                            this.queryParams.ChargeoffType);
            }
            else
            {
                this.queryParams.Billtypelist = queryParams.Billtypelist;
            }
        }

        protected override DataTable Query()
        {
            return LoadBillQuery();
        }
        /// <summary>
        /// 查询（账单查询）
        /// </summary>
        /// <returns></returns>
        private DataTable LoadBillQuery()
        {
            var cmd = new SqlDbParameters();

            cmd.Add("@OperatorId", SessionManager.EID);
            cmd.Add("@StartDate", queryParams.StartDate);
            cmd.Add("@EndDate", queryParams.EndDate);
            // Absent ids (Bid, DealBid, Sid, Eid, Cid) are sent as 0 and absent strings as empty,
            // so none of these parameters goes out as null.
            cmd.Add("@BID", queryParams.Bid.HasValue ? queryParams.Bid : 0);
            cmd.Add("@DEALBID", queryParams.DealBid.HasValue ? queryParams.DealBid : 0);
            cmd.Add("@SID", queryParams.Sid.HasValue ? queryParams.Sid : 0);
            // Billtypelist is the comma-separated list fixed by the constructor or SetQueryParams;
            // it is not recomputed here.
            cmd.Add("@Billtypelist", queryParams.Billtypelist);
            cmd.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            cmd.Add("@EID", queryParams.Eid.HasValue ? queryParams.Eid : 0);
            cmd.Add("@did", queryParams.did.AsEmptyIfNull());
     
            cmd.Add("@ChargeType", queryParams.ChargeoffType);
            cmd.Add("@Cid", queryParams.Cid.HasValue ? queryParams.Cid : 0);
            cmd.Add("@inorout", queryParams.Inorout.AsEmptyIfNull());
            // @ARID takes the receivable id filter.
            cmd.Add("@ARID", queryParams.ARID.AsEmptyIfNull());
            cmd.Add("@CheckEID", queryParams.Marker.AsEmptyIfNull());//审核人
            cmd.Add("@Comment", queryParams.Comment.AsEmptyIfNull());//备注
            cmd.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());//自定义筛选条件
            var dt = new DataTable();
            using (var db = DbContextFactory.Create())
            {
                // The context is disposed right after the call, while the returned table is kept
                // and returned.
                dt = db.QueryDataTable("Web_WLInvokBillQuery", cmd);
            }
            return dt;
        }

        public override void SetQueryParams(LoadBillPageParam queryParams)
        {
            // Direction and charge-off type are copied first, so the derived list uses the new values.
            this.queryParams.IsChangeOut = queryParams.IsChangeOut;
            this.queryParams.ChargeoffType = queryParams.ChargeoffType;
            // This uses the same fallback as the constructor, computed from the direction and
            // charge-off type just copied.
            if (string.IsNullOrEmpty(queryParams.Billtypelist) || queryParams.Billtypelist.Equals("-99"))
            {
                this.queryParams.Billtypelist = GetBillTypesByChargeOffType(this.queryParams.IsChangeOut,
                                                                            this.queryParams.ChargeoffType);
            }
            else
            {
                this.queryParams.Billtypelist = queryParams.Billtypelist;
            }

            // Fields not assigned here, such as Comment, did and DiyConditon, keep the values they
            // had before.
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.DealBid = queryParams.DealBid;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Marker = queryParams.Marker;
            this.queryParams.ChargeoffType = queryParams.ChargeoffType;
            this.queryParams.ARID = queryParams.ARID;
            this.queryParams.Bid = queryParams.Bid;
            this.queryParams.Cid = queryParams.Cid;
            // Recomputed from the incoming IsChangeOut, copied above.
            this.queryParams.Inorout = queryParams.IsChangeOut ? "out" : "in";

        }

        private string GetBillTypesByChargeOffType(bool IsChangeOut, int chargOffType)
        {
            // Maps a charge-off type and a direction to a comma-separated bill type list. Types 0
            // and 2 share the outgoing lists, and type 3 equals the incoming list of type 0. Types
            // 4 and 5 fix the choice that type 1 makes by direction.
            switch (chargOffType)
            {
                case 0:
                    if (IsChangeOut)
                    {
                        // An expensetoar of 1 appends 36 at the end of the list, and
                        // CombinAtionProduct adds 12 after 11 and 46 after 45, giving four
                        // variants.
                        if (UserConfigSetting.expensetoar == 1)
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                            }
                            else
                            {
                                return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                            }
                        }
                        else
                        {
                            if (!UserConfigSetting.CombinAtionProduct)
                            {
                                return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                            }
                            else
                            {
                                return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                            }
                        }
                    }
                    else
                    {
                        return "34,6,161,145,151,150,36,84,170,128,129,404,450";
                    }
                // Example: chargOffType 1 with IsChangeOut false returns "190".
                case 1:
                    if (IsChangeOut)
                    {
                        return "189";
                    }
                    else
                    {
                        return "190";
                    }
                case 2:
                    // Type 2 ignores IsChangeOut and always uses the outgoing lists, chosen by the
                    // same two settings as type 0.
                    if (UserConfigSetting.expensetoar == 1)
                    {
                        if (!UserConfigSetting.CombinAtionProduct)
                        {
                            return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                        }
                        else
                        {
                            return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450,36";
                        }
                    }
                    else
                    {
                        if (!UserConfigSetting.CombinAtionProduct)
                        {
                            return "11,45,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                        }
                        else
                        {
                            return "11,12,45,46,160,141,148,149,93,85,167,168,172,181,312,115,116,405,450";
                        }
                    }
                case 3:
                    return "34,6,161,145,151,150,36,84,170,128,129,404,450";
                case 4:
                    return "189";
                case 5:
                    return "190";
                // Unknown types return the "-99" marker; the constructor stores it, and later
                // checks treat it as a request to derive the list again.
                default:
                    return "-99";
            }
        }

        /// <summary>
        /// The report is identified by the fixed type text "bill" here and by the number 1 from
        /// GetType.
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }

        public override string reportName()
        {
            string strReportName = "";
            // Returns the explicit list when one is set, otherwise the derived one, using the same
            // empty-or-"-99" test as the constructor.
            if (string.IsNullOrEmpty(this.queryParams.Billtypelist) || this.queryParams.Billtypelist.Equals("-99"))
            {
                strReportName = GetBillTypesByChargeOffType(this.queryParams.IsChangeOut,
                                                                  this.queryParams.ChargeoffType);
            }
            else
            {
                strReportName = this.queryParams.Billtypelist;
            }
            return strReportName;
        }
    }
}
