/*
 * Supplies the rows for the order BOM tree. Query runs the stored procedure Web_OrderBomTree with
 * pid, billnumberid and id taken from the page params, and returns its whole table without paging.
 * OrderBomList.GetData wraps this source's QueryData in a DbTreeDataSource.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    /// 订单BOM树状列表
    /// </summary>
    [Serializable]
    public class OrderBomTreeDataSource : MemoryDataProviderBase<OrderBomListPageParams>
    {
        public OrderBomTreeDataSource(OrderBomListPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {
        }

        /// <summary>
        /// 设置查询条件
        /// </summary>
        /// <param name="argParams"></param>
        public override void SetQueryParams(OrderBomListPageParams argParams)
        {
            this.queryParams = argParams;
        }

        /// <summary>
        /// 查询订单BOM树。
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            // Only Pid, BillNumberId and Id reach the tree query; the date and text filters in the
            // same params are used only by the list source.
            param.Add("@pid", queryParams.Pid);
            param.Add("@billnumberid", queryParams.BillNumberId);
            param.Add("@id", queryParams.Id);

            DataTable dt;
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_OrderBomTree", param, null, null, CommandType.StoredProcedure);
            }

            return dt;
        }
    }
}
