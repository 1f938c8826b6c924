/*
 * Serves the linear reconciliation report page and supplies its rows. Initialize loads the
 * currency entry for the page's CID, sets permission and setting flags in Context, and creates
 * ArApAuditAccountLineDataProvider with the same pageParams. The provider's Query maps those
 * parameters onto the stored procedure Web_QueryArApAuditAccountLine. GetDatatable then adjusts
 * the credit and passtotal columns of each row before the table is returned, and AddSummaryItems
 * lists the columns to total. ArApAuditAccountLinePageParam carries the filters and defaults
 * OperatorId to the session's EID.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

using JalviTec.ORM;

using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor;
using TelriDor.DbConnection;

using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Line
{
    public class ArApAuditAccountLine : ReportBaseController<ArApAuditAccountLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["accurrency"] = GetAC_CURRENCY();
            Context["isExport"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_PRINT;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;

            // The third-party payment setting chooses between two label texts for brains.
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                Context["brains"] = "结算";
            }
            else
            {
                Context["brains"] = "往来";
            }
            Context["ArApAuditAccountLineDataSource"] = new ArApAuditAccountLineDataProvider(pageParams);
            Context["isshowsummary"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_SUMMARY_SEARCH;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = "往来对账线性表" };
        }

        /// <summary>
        /// The entity argument is ignored, and the result is always
        /// LIMIT_BTYPE_RECONCILIATION_SEARCH_LINE_0.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string pageId = "LIMIT_BTYPE_RECONCILIATION_SEARCH_LINE";
            return string.Format("{0}_0", pageId);
        }

        /// <summary>
        /// Returns the Ac_Currency row whose cid equals pageParams.CID, with fullname renamed to
        /// cfullname. When CID is 0, an entry with cid 0 and a fixed name but no rate is inserted
        /// at index 0. The CID 0 case therefore yields at least that one item.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@cid", this.pageParams.CID);
                var ds = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency where cid=@cid", p);
                if (this.pageParams.CID == 0)
                {
                    ds.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "综合本位币" } });

                }
                return ds;
            }
        }
    }

    [Serializable]
    public class ArApAuditAccountLineDataProvider : MemoryDataProviderBase<ArApAuditAccountLinePageParam>
    {
        /// <summary>
        /// Passes the session connection-string source from ConnectionUtils and the page parameters
        /// to MemoryDataProviderBase; the database is queried later, in Query.
        /// </summary>
        public ArApAuditAccountLineDataProvider(ArApAuditAccountLinePageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override System.Data.DataTable Query()
        {
            var p = new SqlDbParameters();
            p.Add("@OperatorId", this.queryParams.OperatorId);
            p.Add("@StartDate", this.queryParams.StartDate);
            p.Add("@EndDate", this.queryParams.EndDate);
            // A null SID becomes empty, and null or empty AreaIDs and EIDs are sent as "". The
            // procedure therefore never receives null for these three filters.
            p.Add("@SID", this.queryParams.SID.AsEmptyIfNull());
            p.Add("@BID", this.queryParams.BID);
            p.Add("@AreaIDs", this.queryParams.AreaIDs.IsNullOrEmpty() ? "" : this.queryParams.AreaIDs);
            p.Add("@EIDs", this.queryParams.EIDs.IsNullOrEmpty() ? "" : this.queryParams.EIDs);
            p.Add("@QueryInvoice", this.queryParams.QueryInvoice);
            p.Add("@CID", this.queryParams.CID);
            p.Add("@IfShowZero", this.queryParams.IfShowZero);
            p.Add("@ShowType", this.queryParams.ShowType);
            p.Add("@ShowZero", this.queryParams.ShowZero);

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Runs the stored procedure with these parameters, then post-processes the table
                // in place before returning it.
                var dt = db.QueryDataTable("Web_QueryArApAuditAccountLine", p, null, null, System.Data.CommandType.StoredProcedure, true);
                return GetDatatable(dt);
            }
        }

        /// <summary>
        /// Registers the column names to be totalled. The names from nqcartotal onward repeat the
        /// earlier ones with an n prefix, while passtotal appears only without the prefix. qmtotal
        /// and passtotal are also read by GetDatatable from each row.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qcartotal");
            items.Add("artotal");
            items.Add("arintotal");
            items.Add("qmartotal");
            items.Add("artotaladd");
            items.Add("artotalreduce");

            items.Add("qcaptotal");
            items.Add("aptotal");
            items.Add("apouttotal");
            items.Add("qmaptotal");
            items.Add("aptotaladd");
            items.Add("aptotalreduce");

            items.Add("qcpreartotal");
            items.Add("preartotal");
            items.Add("qmpreartotal");
            items.Add("preartotaladd");
            items.Add("preartotalreduce");
            items.Add("qcpreaptotal");
            items.Add("preaptotal");
            items.Add("qmpreaptotal");

            items.Add("preaptotaladd");
            items.Add("preaptotalreduce");

            items.Add("wlqctotal");
            items.Add("wltotal");
            items.Add("wlintotal");
            items.Add("wlouttotal");
            items.Add("wlqmtotal");
            items.Add("wltotaladd");
            items.Add("wltotalreduce");
            items.Add("sartotal");
            items.Add("saptotal");
            items.Add("spreartotal");
            items.Add("spreaptotal");

            items.Add("qmtotal");
            items.Add("passtotal");

            items.Add("nqcartotal");
            items.Add("nartotal");
            items.Add("narintotal");
            items.Add("nqmartotal");
            items.Add("nartotaladd");
            items.Add("nartotalreduce");

            items.Add("nqcaptotal");
            items.Add("naptotal");
            items.Add("napouttotal");
            items.Add("nqmaptotal");
            items.Add("naptotaladd");
            items.Add("naptotalreduce");

            items.Add("nqcpreartotal");
            items.Add("npreartotal");
            items.Add("nqmpreartotal");
            items.Add("npreartotaladd");
            items.Add("npreartotalreduce");
            items.Add("nqcpreaptotal");
            items.Add("npreaptotal");
            items.Add("nqmpreaptotal");

            items.Add("npreaptotaladd");
            items.Add("npreaptotalreduce");

            items.Add("nwlqctotal");
            items.Add("nwltotal");
            items.Add("nwlintotal");
            items.Add("nwlouttotal");
            items.Add("nwlqmtotal");
            items.Add("nwltotaladd");
            items.Add("nwltotalreduce");
            items.Add("nsartotal");
            items.Add("nsaptotal");
            items.Add("nspreartotal");
            items.Add("nspreaptotal");

            items.Add("nqmtotal");

        }

        /// <summary>
        /// Only IfShowZero is copied from the incoming argument; every other filter in queryParams
        /// keeps its current value.
        /// </summary>
        public override void SetQueryParams(ArApAuditAccountLinePageParam argument)
        {
            this.queryParams.IfShowZero = argument.IfShowZero;
        }

        /// <summary>
        /// Rewrites credit and passtotal in each row of dt and returns the same table. If either
        /// value is null, both are set to DBNull. Otherwise, a credit of -1 also clears both, and a
        /// negative passtotal is replaced by 0. Example: credit 5000 with passtotal -120 becomes
        /// 5000 and 0, and credit -1 with passtotal 300 leaves both empty.
        /// </summary>
        public System.Data.DataTable GetDatatable(System.Data.DataTable dt)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["passtotal"] == DBNull.Value || dt.Rows[i]["credit"] == DBNull.Value)
                {
                    dt.Rows[i]["credit"] = DBNull.Value;
                    dt.Rows[i]["passtotal"] = DBNull.Value;


                }
                else
                {
                    // The values are converted to long only for these comparisons; stored values
                    // change only in the cases handled below.
                    long passtotal = Convert.ToInt64(dt.Rows[i]["passtotal"]);
                    long qmtotal = Convert.ToInt64(dt.Rows[i]["qmtotal"]);
                    long credit = Convert.ToInt64(dt.Rows[i]["credit"]);
                    if (credit == -1)
                    {
                        dt.Rows[i]["credit"] = DBNull.Value;
                        dt.Rows[i]["passtotal"] = DBNull.Value;
                    }
                    else if (passtotal < 0)
                    {
                        dt.Rows[i]["passtotal"] = 0;
                    }
                }
            }
            return dt;
        }
    }

    [Serializable]
    public class ArApAuditAccountLinePageParam : PageBaseParams
    {
        /// <summary>
        /// OperatorId defaults to the session's EID when the object is created; every other
        /// property starts at its type's default.
        /// </summary>
        public ArApAuditAccountLinePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public string SID { get; set; }
        public string SFullName { get; set; }
        public string EIDs { get; set; }
        public string AreaIDs { get; set; }

        /// <summary>
        /// CID 0 makes GetAC_CURRENCY prepend its fixed cid 0 entry.
        /// </summary>
        public int CID { get; set; }
        public string CFullName { get; set; }
        public bool QueryInvoice { get; set; }
        public bool IfShowZero { get; set; }
        public int ShowType { get; set; }
        public bool ShowZero { get; set; }
    }
}
