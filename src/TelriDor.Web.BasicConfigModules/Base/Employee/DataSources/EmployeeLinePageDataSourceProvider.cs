/*文本型员工档案分页查询实现*/
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.DataValidate.Bases;
using System;
using System.Data;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Base.Employee.DataSources
{
    /// <summary>
    /// Marked [Serializable], so every field it holds, including queryParams, must stay
    /// serializable.
    /// </summary>
    [Serializable]
    public class EmployeeLinePageDataSourceProvider : MemoryDataProviderBase<EmployeeLinePageQueryParams>
    {
        /// <summary>
        /// Binds to the current session's connection string and the initial parameters, which
        /// SetQueryParams later changes for each new search.
        /// </summary>
        public EmployeeLinePageDataSourceProvider(EmployeeLinePageQueryParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {

            // The keys are the argument names passed to SearchBase, and EID comes from the
            // session, not from queryParams.
            var hashArgument = new HashObject();
            hashArgument["EID"] = SessionManager.EID;
            hashArgument["BarCode"] = queryParams.BarCode;
            hashArgument["EndDate"] = queryParams.EndDate;
            hashArgument["FiltVal"] = queryParams.FiltVal;
            hashArgument["FullName"] = queryParams.FullName;
            hashArgument["KTypeID"] = queryParams.KtypeID;
            hashArgument["MagEType"] = queryParams.MagEType;
            // Mode is always the employees' search mode here; queryParams.Mode is copied in
            // SetQueryParams but never sent to the search.
            hashArgument["Mode"] = BaseTypeOfSearch.Etype;
            hashArgument["PageCount"] = queryParams.PageCount;
            hashArgument["PageNo"] = queryParams.PageNo;
            hashArgument["ParID"] = queryParams.ParID;
            hashArgument["StartDate"] = queryParams.StartDate;
            hashArgument["UserCode"] = queryParams.UserCode;
            // The key ifdeleted is spelled differently from the property ifDelete, and the key is
            // what SearchBase receives.
            hashArgument["ifdeleted"] = queryParams.ifDelete;
            // SetQueryParams does not copy ShowPath, so this keeps the value the constructor
            // received.
            hashArgument["ShowPath"] = queryParams.ShowPath;

            var data = BaseUtils.SearchBase(hashArgument);

            // EmployeePageHelper reshapes the raw search rows before the base class uses them.
            return EmployeePageHelper.FormatListData(data);
        }

        /// <summary>
        /// 获取下一条数据的员工编码
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            // Scans forward from the row after now, skips rows whose EID is empty, and returns the
            // first EID parsed as int, or -1 if none remains. With 5 rows and now = 2, rows 3 and
            // 4 are checked; now = 4 returns -1 at once. A non-numeric EID makes int.Parse throw.
            while (now < rows.Count - 1)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["EID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["EID"].ToString());
                }
                now++;
            }
            return -1;
        }

        /// <summary>
        /// 获取上一条数据的员工编码
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            // Works like GetNextID but backwards: from now = 3 it checks rows 2, 1 and 0, and now
            // = 0 gives -1 without reading any row.
            while (now > 0)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["EID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["EID"].ToString());
                }
                now--;
            }
            return -1;

        }

        /// <summary>
        /// 获取首条数据的员工编码
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            // Returns the first non-empty EID from the top, and an empty table skips the loop and
            // gives -1.
            int i = 0;
            while (i <= rows.Count - 1)
            {
                if (!string.IsNullOrEmpty(rows[i]["EID"].ToString()))
                {
                    return int.Parse(rows[i]["EID"].ToString());
                }
                i++;
            }
            return -1;

        }

        /// <summary>
        /// 获取尾条条数据的员工编码
        /// </summary>
        public int GetLastID(DataRowCollection rows)
        {
            // Starts at the last index, so a table with no rows starts at -1 and returns -1 at
            // once.
            int i = rows.Count - 1;
            while (i >= 0)
            {
                if (!string.IsNullOrEmpty(rows[i]["EID"].ToString()))
                {
                    return int.Parse(rows[i]["EID"].ToString());
                }
                i--;
            }
            return -1;
        }

        public override void SetQueryParams(EmployeeLinePageQueryParams argument)
        {
            // The whole cache provider is cleared, not just this query's entries, before the new
            // parameters are stored.
            Settings.CacheProvider.ClearAll();
            // The values are copied onto the existing queryParams instance instead of replacing
            // it.
            this.queryParams.BarCode = argument.BarCode;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.FiltVal = argument.FiltVal;
            this.queryParams.FullName = argument.FullName;
            this.queryParams.KtypeID = argument.KtypeID;
            this.queryParams.MagEType = argument.MagEType;
            this.queryParams.Mode = argument.Mode;
            this.queryParams.PageCount = argument.PageCount;
            this.queryParams.PageNo = argument.PageNo;
            this.queryParams.ParID = argument.ParID;
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.ifDelete = argument.ifDelete;
        }
    }


}
