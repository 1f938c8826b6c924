/*
 * Loads equipment rows for a paged list and offers helpers for stepping between equipment records
 * in rows already loaded. SetQueryParams stores the filter object that Query later reads, so new
 * filters take effect only on a query run after it is called. Query copies fourteen filter values
 * into SQL parameters, runs the Web_Bas_QueryEquipment stored procedure and returns its DataTable.
 * The four Get…ID helpers scan a DataRowCollection for the nearest row whose equipmentid is not
 * empty and return that value, or -1 when none is found.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Equipment
{
    /// <summary>
    /// 读取数据
    /// </summary>
    [Serializable]
    public class EquipmentDataProvider : MemoryDataProviderBase<EquipmentPageParam>
    {
        /// <summary>
        /// 初始化提供程序
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="firstSkipQuery">首次跳过查询，注意：设置该标记后，total与datatable为其默认值，需要手工调用Query方法</param>
        public EquipmentDataProvider(EquipmentPageParam param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {
        }

        /// <summary>
        /// 设置查询参数（如果采用DataSource组件，用该方法设置参数）
        /// </summary>
        /// <param name="argument">查询参数</param>
        public override void SetQueryParams(EquipmentPageParam argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns>DataTable数据集</returns>
        protected override DataTable Query()
        {
            // Every filter is sent on each call, including ones the page never set; for example
            // Deleted keeps its default of -1 unless the page changes it.
            SqlDbParameters dbparam = new SqlDbParameters();
            dbparam.Add("@parid", this.queryParams.ParID);
            dbparam.Add("@deleted", this.queryParams.Deleted);
            dbparam.Add("@isline", this.queryParams.isline);
            dbparam.Add("@usercode", this.queryParams.UserCode);
            dbparam.Add("@EquipmentStatusID", this.queryParams.EquipmentStatusID);
            dbparam.Add("@EquipmentStandard", this.queryParams.EquipmentStandard);
            dbparam.Add("@fullname", this.queryParams.FullName);
            dbparam.Add("@EquipmentType", this.queryParams.EquipmentType); 
            dbparam.Add("@eid", this.queryParams.eid); 
            dbparam.Add("@did", this.queryParams.did);
            dbparam.Add("@Remarks", this.queryParams.Remarks);
            dbparam.Add("@name", this.queryParams.Name);
            dbparam.Add("@pycode", this.queryParams.PyCode);
            dbparam.Add("@ShowPath", this.queryParams.ShowPath) ;

            DataTable dt;
            // A new context is created for each query and disposed by the using block before the
            // table is returned.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = db.QueryDataTable("Web_Bas_QueryEquipment", dbparam, null, 120, CommandType.StoredProcedure, true);
            }
            return dt;
            
        }
        public int GetNextID(DataRowCollection rows, int now)
        {
            // Starts from row now+1, so the current row itself is never returned. Rows with an
            // empty equipmentid, including DBNull values whose ToString is empty, are passed over.
            // Example: ids [5, empty, 9] with now=0 checks row 1, skips it, then returns 9. If now
            // is already the last index, the loop does not run and -1 is returned.
            for (;  now < rows.Count-1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["equipmentid"].ToString()))
                {
                    // int.Parse throws if a non-empty value is not an integer.
                    return int.Parse(rows[now + 1]["equipmentid"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            // Mirrors GetNextID by checking row now-1 and moving backward, so with now=0 the loop
            // does not run and -1 is returned.
            for (; now >0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["equipmentid"].ToString()))
                {
                    return int.Parse(rows[now - 1]["equipmentid"].ToString());
                }
            }
            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            // Returns the first non-empty equipmentid counting from the top row. On an empty
            // collection the loop does not run and -1 is returned.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["equipmentid"].ToString()))
                {
                    return int.Parse(rows[i]["equipmentid"].ToString());
                }
            }
            return -1;
        }


        public int GetLastID(DataRowCollection rows)
        {
            // Same scan, but from the bottom row upward, giving the last non-empty equipmentid.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["equipmentid"].ToString()))
                {
                    return int.Parse(rows[i]["equipmentid"].ToString());
                }
            }
            return -1;
        }
    }
}
