/*
 * Loads the work group list for a paged grid by handing the filters in a WorkGroupPageParam, plus
 * the session employee id, to a stored procedure and returning the resulting DataTable.
 * SetQueryParams must store the filters before Query runs, because Query reads every value from
 * queryParams. The four Get...ID helpers then walk the loaded rows from a position to find the
 * nearest row with a non-empty workgroupid, returning -1 when there is none.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup
{
	/// <summary>
	/// 工作组待分页数据
	/// </summary>
	[Serializable]
	public class WorkGroupDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<WorkGroupPageParam>
	{
		public WorkGroupDataProvider(WorkGroupPageParam param, bool firstSkipQuery = false)
			: base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
		{
		}

		/// <summary>
		/// 设置查询参数的时机。
		/// </summary>
		/// <param name="arguemnt"></param>
		public override void SetQueryParams(WorkGroupPageParam arguemnt)
		{
			// Query reads every filter from this field, so a null argument here makes the next
			// Query throw on its first read.
			this.queryParams = arguemnt;
		}

		/// <summary>
		/// 实现SQLQuery或者Query中的过程体，不需要声明DbContext和DbProvider和调用Query，只需要编写过程体。即，你只需要实现这个方法里的内容。
		/// </summary>
		protected override DataTable Query()
		{
            // Ten of the eleven parameters come from queryParams; @operateid comes from the
            // session employee id instead.
            SqlDbParameters db = new SqlDbParameters();
            db.Add("@parid", this.queryParams.ParID);
            db.Add("@deleted", this.queryParams.Deleted);
            db.Add("@isline", this.queryParams.isline);
            db.Add("@usercode", this.queryParams.UserCode);
            db.Add("@pycode", this.queryParams.PyCode);
            db.Add("@name", this.queryParams.Name);
            db.Add("@fullname", this.queryParams.FullName);
            db.Add("@remarks", this.queryParams.Remarks);
            db.Add("@operateid", SessionManager.EID);
            db.Add("@eid", this.queryParams.Eid);
            db.Add("@ShowPath", this.queryParams.ShowPath);
            // The DataTable is returned after the context is disposed, so callers work with it as
            // an in-memory result.
            DataTable dt;
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = context.QueryDataTable("Web_Bas_QueryWorkGroup", db, null, 120, CommandType.StoredProcedure, true);
            }
            return dt;
		}

        /// <summary>
        /// 获取下一个要定位的iD
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public int GetNextID(DataRowCollection rows, int now)
        {
            // Scans forward from the row after now, skipping rows whose workgroupid is empty or
            // DBNull. For ids [5, "", 8] and now=0, row 1 is skipped and 8 is returned.
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["workgroupid"].ToString()))
                {
                    // int.Parse throws if a non-empty workgroupid is not numeric text.
                    return int.Parse(rows[now + 1]["workgroupid"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取前一个要定位的iD
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public int GetPreID(DataRowCollection rows, int now)
        {
            // Scans backward from the row before now. For ids [5, "", 8] and now=2, row 1 is
            // skipped and 5 is returned.
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["workgroupid"].ToString()))
                {
                    return int.Parse(rows[now - 1]["workgroupid"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取第一个要定位的iD
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public int GetFirstID(DataRowCollection rows)
        {
            // Returns the first non-empty workgroupid. An empty collection skips the loop and
            // gives -1.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["workgroupid"].ToString()))
                {
                    return int.Parse(rows[i]["workgroupid"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取最后一个要定位的iD
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public int GetLastID(DataRowCollection rows)
        {
            // Same as GetFirstID, but scans from the last row towards the first.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["workgroupid"].ToString()))
                {
                    return int.Parse(rows[i]["workgroupid"].ToString());
                }
            }
            return -1;
        }
    }
}
