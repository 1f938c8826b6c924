/*
 * Loads the procedure list and helps step between its rows. SetQueryParams stores the filter
 * object, and Query reads every field of it as a named parameter for Web_Bas_QueryProcedure, so a
 * filter must be set before Query runs. The base constructor gets the session connection string
 * and the firstSkipQuery flag. The four ID helpers then walk a row collection from that result to
 * find the procedure ID to open for previous, next, first or last editing.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Procedure
{
    /// <summary>
    /// 工序数据源
    /// </summary>
    [Serializable]
    public class ProcedureDataProvider : MemoryDataProviderBase<ProcedurePageParam>
    {
        /// <summary>
        /// firstSkipQuery goes straight to the base class, which decides what it does; the default
        /// is false.
        /// </summary>
        public ProcedureDataProvider(ProcedurePageParam param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {

        }

        /// <summary>
        /// Replaces the whole filter object, so fields not set on the new argument keep their
        /// defaults instead of earlier values.
        /// </summary>
        public override void SetQueryParams(ProcedurePageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// Each filter value is sent unchanged, including Deleted at its default of -1 and empty
        /// strings, so the query text must handle those values itself.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@parid", queryParams.ParID);
            parameters.Add("@deleted", queryParams.Deleted);
            parameters.Add("@isline", queryParams.isline);
            parameters.Add("@usercode", queryParams.UserCode);
            parameters.Add("@fullname", queryParams.FullName);
            parameters.Add("@WID", queryParams.WID);
            parameters.Add("@WorkGroupID", queryParams.WorkGroupID);
            parameters.Add("@EquipmentID", queryParams.EquipmentID);
            parameters.Add("@Remarks", queryParams.Remarks);
            parameters.Add("@ShowPath", queryParams.ShowPath);
            parameters.Add("@name", queryParams.Name);
            parameters.Add("@pycode", queryParams.PyCode);

            DataTable dataTable;
            // The context is disposed when the using block ends, after the rows are already in the
            // DataTable, so the returned table does not need the connection.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dataTable = context.QueryDataTable(@"Web_Bas_QueryProcedure", parameters);
            }
            return dataTable;
        }
        
        
        /// <summary>
        /// 查找ProcedureId，获取当前行的上一行 下一行的不为空的ProcedureId，用于编辑下一条 编辑上一条排第一行和排最后一行
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public int GetNextID(DataRowCollection rows, int now)
        {
            // Scans forward from the row after now and skips rows whose procedureid text is empty,
            // as folder or DBNull rows are. For example, with IDs [5, empty, 9] and now=0, row 1
            // is skipped and 9 is returned. The result is -1 when no later row has an ID, and
            // int.Parse throws if the text is not a number.
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["procedureid"].ToString()))
                    return int.Parse(rows[now + 1]["procedureid"].ToString());
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            // This is the mirror of GetNextID and scans backward from the row before now. With [5,
            // empty, 9] and now=2, row 1 is skipped and 5 is returned. The result is -1 when now
            // is 0 or no earlier row has an ID.
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["procedureid"].ToString()))
                    return int.Parse(rows[now - 1]["procedureid"].ToString());
            }
            return -1;
        }
        public int GetFirstID(DataRowCollection rows)
        {
            // Returns the first non-empty procedureid from the top, or -1 for an empty collection.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["procedureid"].ToString()))
                    return int.Parse(rows[i]["procedureid"].ToString());
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            // Returns the first non-empty procedureid from the bottom, or -1 when no row has one.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["procedureid"].ToString()))
                    return int.Parse(rows[i]["procedureid"].ToString());
            }
            return -1;
        }


    }
}
