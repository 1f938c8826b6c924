/*
 * Loads the contacts list that the contact-line pager shows for one btype parent, and lets a
 * caller step from row to row through the result. The constructor copies the filter strings it
 * receives into protected fields. SetQueryParams later merges a new search into queryParams and
 * falls back to those copies for blank fields. Query sends queryParams, the session EID and the
 * account ID to the Web_SearchBTypeline stored procedure and returns the whole result as a
 * DataTable. The four ID helpers read the BID column of those rows, skip rows where BID is blank,
 * and return -1 when nothing is found.
 */
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Base;
using Newtonsoft.Json;
using AutoMapper;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Btype.Dtos;
using Galbenia.Web.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.DataSources
{
    [Serializable]
    public class BtypeLinePagerDataSource : MemoryDataProviderBase<BtypeLinePageParams>
    {
        protected int Deleted { get; set; }
        protected String UserCode { get; set; }
        protected String FullName { get; set; }
        protected String StartDate { get; set; }
        protected String EndDate { get; set; }
        protected String ParidName { get; set; }//上级分类集合
        protected BtypeLinePageParams Params { get; set; }
        protected String Tel1 { get; set; }
        protected String Tel2 { get; set; }
        protected String Tel3 { get; set; }

        /// <summary>
        /// The filter strings captured here are the values SetQueryParams falls back to whenever a
        /// later search leaves the matching field null or empty.
        /// </summary>
        public BtypeLinePagerDataSource(BtypeLinePageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            this.Params = queryParams;
            this.UserCode = queryParams.UserCode;
            this.FullName = queryParams.FullName;
            this.StartDate = queryParams.StartDate;
            this.EndDate = queryParams.EndDate;
            this.ParidName = queryParams.parentname;
            this.Tel1 = queryParams.Tel1;
            this.Tel2 = queryParams.Tel2;
            this.Tel3 = queryParams.Tel3;
        }

        /// <summary>
        /// A new database context is opened and disposed on every call, and the result is not kept
        /// here. Each call therefore runs the stored procedure again with whatever SetQueryParams
        /// last put into queryParams.
        /// </summary>
        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            var p = new SqlDbParameters();
            p.Add("@EID", SessionManager.EID);
            p.Add("@ParID",Params.Parid);
            p.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            p.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            p.Add("@parentname", queryParams.parentname.AsEmptyIfNull());
            p.Add("@Tel1", queryParams.Tel1.AsEmptyIfNull());
            p.Add("@Tel2", queryParams.Tel2.AsEmptyIfNull());
            p.Add("@Tel3", queryParams.Tel3.AsEmptyIfNull());
            p.Add("@Ifdeleted", queryParams.Deleted);
            // Substring(0, 5) needs Params.Parid to be non-null and at least five characters long,
            // or it throws. For example, "0000100023" gives mode 2 and "0000200001" gives mode 3.
            p.Add("@Mode", Params.Parid.Substring(0, 5) == "00001" ? 2 : 3); //ParID出货客户编号以00001开头，模式赋值为2,否则为3：联系人界面的业务员弹出查询界面
            // Page 1 is requested with PageCount and PageSize both set to 999999999, so a single
            // call asks for one page large enough to hold the entire result.
            p.Add("@PageNo", 1);
            p.Add("@PageCount", 999999999);
            p.Add("@PageSize", 999999999);
            p.Add("@IsBsearchFlag", queryParams.EnterMode);
            p.Add("@StartDate", queryParams.StartDate);
            p.Add("@EndDate", queryParams.EndDate);
            p.Add("@PageNumber", 0);
            p.Add("@PageRows", 0);
            p.Add("@PageNumberCount", 0);
            p.Add("@AccountID",SessionManager.AccountId());
            p.Add("@showpath", queryParams.ShowPath);
            p.Add("@companyids", queryParams.CompanyIds);
            p.Add("@addr", queryParams.Addr);
            p.Add("@rootURL", WebUtils.AppRootPath);
            p.Add("@linkname", queryParams.LinkName);
            p.Add("@linkcall", queryParams.LinkCall);
            p.Add("@linkaddr", queryParams.LinkAddr);
            p.Add("@linktel", queryParams.LinkTel);
            p.Add("@linkmobil", queryParams.LinkMobil);
            p.Add("@etypeids", queryParams.Etypeids);
            p.Add("@arids", queryParams.Arids);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = ctx.QueryDataTable("Web_SearchBTypeline", p, null, null, System.Data.CommandType.StoredProcedure);
            }

            return dt;
        }


        /// <summary>
        /// Every new search first empties the whole Galbenia script cache provider, not only the
        /// entries for this source. It then rewrites queryParams field by field, and Eid always
        /// comes from the current session, never from the argument.
        /// </summary>
        public override void SetQueryParams(BtypeLinePageParams argument)
        {
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            queryParams.Eid = SessionManager.EID;
            // A null or "" value in the argument keeps the value captured by the constructor. A
            // blank field therefore cannot clear a filter that was supplied at construction time.
            queryParams.UserCode = (argument.UserCode == null || argument.UserCode == "") ? UserCode : argument.UserCode;
            queryParams.FullName = (argument.FullName == null || argument.FullName == "") ? FullName : argument.FullName;
            queryParams.Deleted = argument.Deleted;
            queryParams.StartDate = (argument.StartDate == null || argument.StartDate == "") ? StartDate : argument.StartDate;
            queryParams.EndDate = (argument.EndDate == null || argument.EndDate == "") ? EndDate : argument.EndDate;
            queryParams.parentname = (argument.parentname == null || argument.parentname == "") ? ParidName : argument.parentname;
            queryParams.Tel1 = (argument.Tel1 == null || argument.Tel1 == "") ? Tel1 : argument.Tel1;
            queryParams.Tel2 = (argument.Tel2 == null || argument.Tel2 == "") ? Tel2 : argument.Tel2;
            queryParams.Tel3 = (argument.Tel3 == null || argument.Tel3 == "") ? Tel3 : argument.Tel3;
            // From here on, fields are copied exactly as given, with no fallback, so a null in the
            // argument replaces whatever queryParams held before. Deleted above is copied the same
            // way.
            queryParams.CompanyIds = argument.CompanyIds;
            queryParams.Addr = argument.Addr;
            queryParams.LinkAddr = argument.LinkAddr;
            queryParams.LinkCall = argument.LinkCall;
            queryParams.LinkMobil = argument.LinkMobil;
            queryParams.LinkName = argument.LinkName;
            queryParams.LinkTel = argument.LinkTel;
            queryParams.Arids = argument.Arids;
            queryParams.Etypeids = argument.Etypeids;
        }

        /// <summary>
        /// Returns the BID of the first row after index now whose BID is non-empty; DBNull prints
        /// as an empty string, so null BIDs are skipped too. For example, with BIDs "5", "" and "9"
        /// and now = 0, row 1 is skipped and 9 is returned. If now is the last index, or only blank
        /// rows follow, it returns -1.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            while (now < rows.Count - 1)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["BID"].ToString()))
                {

                    return int.Parse(rows[now + 1]["BID"].ToString());
                }
                now = now + 1;
            }
            return -1;
        }

        /// <summary>
        /// Mirrors GetNextID but walks backward from now - 1 down to row 0. If now is 0 or less, it
        /// returns -1 at once.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            while (now > 0)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["BID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["BID"].ToString());
                }
                now = now - 1;
            }
            return -1;
        }

        /// <summary>
        /// Scans from the top and returns the first non-blank BID, or -1 for an empty table or when
        /// every BID is blank.
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["BID"].ToString()))
                {
                    return Int32.Parse(rows[i]["BID"].ToString());
                }

            }
            return -1;
        }

        /// <summary>
        /// Scans from the bottom and returns the last non-blank BID, or -1 when there is none.
        /// </summary>
        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["BID"].ToString()))
                {
                    return Int32.Parse(rows[i]["BID"].ToString());
                }

            }
            return -1;
        }

    }


}
