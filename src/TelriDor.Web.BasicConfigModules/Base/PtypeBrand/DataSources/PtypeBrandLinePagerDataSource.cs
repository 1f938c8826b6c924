/*
 * Supplies rows for the brand line pager by running the Web_SearchPtypeBrandLine stored procedure
 * with the held query parameters, the application root path and the session account id.
 * SetQueryParams copies filter values from an incoming argument into queryParams, and the next
 * Query call reads them, so filters must be set before a query for them to take effect. The
 * GetFirstID, GetPreID, GetNextID and GetLastID helpers walk a result row collection by index.
 * Each returns the BRANDID of the nearest row whose BRANDID is not empty, or -1 when there is no
 * such row.
 */
using Galbenia.Dependency;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand.DataSources
{
    [Serializable]
    public class PtypeBrandLinePagerDataSource : MemoryDataProviderBase<PtypeBrandLinePageParams>
    {
        public PtypeBrandLinePagerDataSource(PtypeBrandLinePageParams pageparams) : base(ConnectionUtils.GetSessionConnectionString, pageparams, false)
        {
        }

        /// <summary>
        /// Opens a context for this call only and disposes it once the table is returned;
        /// SaleDiscount is nullable, so a null is passed straight through as the parameter value.
        /// </summary>
        protected override DataTable Query()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
                param.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
                param.Add("@ParID", queryParams.ParId);
                param.Add("@ifDeleted", queryParams.IsDeleted);
                param.Add("@DiscountType", queryParams.DiscountType);
                param.Add("@SaleDiscount", queryParams.SaleDiscount);
                param.Add("@rootURL", WebUtils.AppRootPath);
                param.Add("@AccountID", SessionManager.AccountId());
                return context.QueryDataTable("Web_SearchPtypeBrandLine", param, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Only these six fields are copied, so From, ParentName, ShowPath and PyCode on the
        /// argument are ignored; the copied values replace the old ones even when they are null.
        /// </summary>
        public override void SetQueryParams(PtypeBrandLinePageParams argument)
        {
            queryParams.ParId = argument.ParId;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.IsDeleted = argument.IsDeleted;
            queryParams.DiscountType = argument.DiscountType;
            queryParams.SaleDiscount = argument.SaleDiscount;
        }


        /// <summary>
        /// 得到下一个id的值
        /// </summary>
        /// <param name="rows">行对象</param>
        /// <param name="now">当前id值</param>
        /// <returns>下一个id值</returns>
        public int GetNextID(DataRowCollection rows, int now)
        {
            // now is a row index, not a brand id. Scanning starts at now + 1 and skips rows whose
            // BRANDID prints as empty, so with BRANDID values [5, empty, 9] and now = 0, row 1 is
            // skipped and 9 is returned; with now on the last row the result is -1.
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["BRANDID"].ToString()))
                {
                    // int.Parse throws FormatException if a non-empty BRANDID is not an integer.
                    return int.Parse(rows[now + 1]["BRANDID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// 获取上一个id
        /// </summary>
        /// <param name="rows">id列表行集合对象</param>
        /// <param name="now">当前id</param>
        /// <returns>上一个id</returns>
        public int GetPreID(DataRowCollection rows, int now)
        {
            // Scans backward from now - 1: with [5, empty, 9] and now = 2, row 1 is skipped and 5
            // is returned; now = 0 returns -1 at once.
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["BRANDID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["BRANDID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// 获取第一个id
        /// </summary>
        /// <param name="rows">id列表行集合对象</param>
        /// <returns>第一个id</returns>
        public int GetFirstID(DataRowCollection rows)
        {
            // Returns the first non-empty BRANDID from the top; an empty collection gives -1.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["BRANDID"].ToString()))
                {
                    return int.Parse(rows[i]["BRANDID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// 得到最后一个id值
        /// </summary>
        /// <param name="rows">行集合</param>
        /// <returns>最后一个id</returns>
        public int GetLastID(DataRowCollection rows)
        {
            // Scans from the end, so a trailing row with an empty BRANDID is passed over; an empty
            // collection gives -1.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["BRANDID"].ToString()))
                {
                    return int.Parse(rows[i]["BRANDID"].ToString());
                }
            }

            return -1;
        }
    }
}
