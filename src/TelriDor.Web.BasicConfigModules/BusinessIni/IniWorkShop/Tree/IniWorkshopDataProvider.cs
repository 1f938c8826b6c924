/*
 * Loads tree rows from the Gp_IniWorkShop stored procedure and registers qty, total and floatqty
 * for summaries. The constructor fixes sorting and first-query behaviour. SetQueryParams copies
 * node and filter values into the base class's queryParams. Query turns those into procedure
 * parameters, sending string filters through AsEmptyIfNull.
 */
using System;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System.Data;
using JalviTec.Standard;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Tree
{
    [Serializable]
    public class IniWorkShopDataProvider : MemoryDataProviderBase<IniWorkShopPageParam>
    {
        public IniWorkShopDataProvider(IniWorkShopPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            this.UseMemorySort = true;//树形结构 字段不固定 通过内存进行排序
            // IsFirstSkipQuery is cleared only when IfLine is 1; any other value, such as 2,
            // leaves the base class's setting in place.
            if (argument.IfLine == 1) //js树通过传入参数指定是否查询所有子级 不在SET方法中实行
            {
                IsFirstSkipQuery = false;
            }
        }

        /// <summary>
        /// Parid and IfLine describe the tree node being requested, so each new node request needs
        /// this call before Query reads queryParams.
        /// </summary>
        public override void SetQueryParams(IniWorkShopPageParam argument)
        {
            queryParams.WID = argument.WID;
            this.queryParams.PID = argument.PID;//单位id
            this.queryParams.UserCode = argument.UserCode;//单位code
            this.queryParams.PFullName = argument.PFullName;//单位名称
            this.queryParams.SID = argument.SID;
            this.queryParams.FromBillType = argument.FromBillType;
            this.queryParams.IfLine = argument.IfLine;
            this.queryParams.Parid = argument.Parid;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // OperatorId is not copied in SetQueryParams; IniWorkShopPageParam's constructor sets
            // it from SessionManager.EID.
            parameters.Add("@OperatorId", queryParams.OperatorId);
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@parid", queryParams.Parid.AsEmptyIfNull());
            parameters.Add("@WID", queryParams.WID.AsEmptyIfNull());
            parameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parameters.Add("@FullName", queryParams.PFullName.AsEmptyIfNull());
            parameters.Add("@pycode", queryParams.pycode.AsEmptyIfNull());
            parameters.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            parameters.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            parameters.Add("@Type", queryParams.Type.AsEmptyIfNull());
            // IfLine and SID are ints, so they are added directly without AsEmptyIfNull.
            parameters.Add("@ifLine", queryParams.IfLine);
            parameters.Add("@SID", queryParams.SID);//无实际查询作用，在存储过程中查询单位是否设置为WMS单位使用
            DataTable dataTable = null;
            using (var dbContext = DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("Gp_IniWorkShop", parameters, null, 3600, CommandType.StoredProcedure, true);
            }
            return dataTable;
        }

        /// <summary>
        /// Adds qty, total and floatqty to the summary items the base class collects.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
            items.Add("floatqty");
        }
    }
}
