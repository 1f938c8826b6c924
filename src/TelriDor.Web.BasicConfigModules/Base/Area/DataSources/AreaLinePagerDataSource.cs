/*
 * Pager data source for the area line page: the constructor normalizes the incoming parameters,
 * DoQuery turns them into a HashObject for BaseUtils.SearchBase, and the ID helpers walk the
 * returned rows to find neighbouring ARID values for record navigation.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using TelriDor.Web.DataValidate.Bases;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Area.DataSources
{
    [Serializable]
    public class AreaLinePagerDataSource : DbPagerDataSource<AreaLinePageQueryParams>
    {
        public AreaLinePagerDataSource(AreaLinePageQueryParams pageparams, string connectionString)
        {
            queryParams = pageparams;
            queryParams.Mode = 18;
            // A null ParID becomes "00000" and a null UserCode becomes empty; other values are
            // kept.
            queryParams.ParID = (pageparams.ParID == null) ? "00000" : queryParams.ParID.AsEmptyIfNull();
            queryParams.UserCode = (pageparams.UserCode == null) ? "" : queryParams.UserCode.AsEmptyIfNull();
        }

        /// <summary>
        /// 新增、查询进行传入参数
        /// </summary>
        /// <returns></returns>
        protected override DataTable DoQuery()
        {
            HashObject para = new HashObject();

            para["EID"] = SessionManager.EID;
            // The Mode sent to the search is the area type value, not the 18 stored on the
            // parameters by the constructor.
            para["Mode"] = BaseTypeOfSearch.Bas_AreaType;
            para["UserCode"] = queryParams.UserCode;
            para["FullName"] = queryParams.FullName;
            para["ShowPath"] = queryParams.ShowPath;
            para["KTypeID"] = "00000";
            // Empty or null ParID falls back to "00000" here as well, because parameters set
            // through SetQueryParams are converted without passing the constructor.
            para["ParID"] = (queryParams.ParID == "" || queryParams.ParID == null) ? "00000" : queryParams.ParID.AsEmptyIfNull();
            para["ifdeleted"] = queryParams.IfDeleted;
            para["FiltVal"] = "";
            para["BarCode"] = "";
            para["StartDate"] = "";
            para["EndDate"] = "";

            return BaseUtils.SearchBase(para);
        }

        /// <summary>
        /// Scans forward from the row after now and returns the first non-empty ARID; for ARID
        /// values "5", "", "7" and now 0 it skips the empty row and returns 7. Returns -1 past the
        /// end; a non-numeric ARID throws in int.Parse.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; ++now)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["ARID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["ARID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Mirror of GetNextID, scanning back from the row before now.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; --now)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["ARID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["ARID"].ToString());
                }
            }
            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; ++i)
            {
                if (!string.IsNullOrEmpty(rows[i]["ARID"].ToString()))
                {
                    return int.Parse(rows[i]["ARID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; --i)
            {
                if (!string.IsNullOrEmpty(rows[i]["ARID"].ToString()))
                {
                    return int.Parse(rows[i]["ARID"].ToString());
                }
            }
            return -1;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            Settings.CacheProvider.ClearAll();
            // The cache is cleared even when a non-null empty hash leaves the current parameters
            // unchanged.
            if (queryParams != null && queryParams.Count == 0)
                return;

            base.SetQueryParams(queryParams);

            this.queryParams = ConvertToType<AreaLinePageQueryParams>(queryParams);
        }
    }
}
