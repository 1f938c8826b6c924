/*
 * Loads the subcontract item list into memory from the Web_QuerySubcontractItem procedure and adds
 * a display column describing each row's unit relation. SetQueryParams copies the incoming
 * parameters onto the stored ones. Query then sends them together with the current operator and
 * the store taken from UserInfoSetting.SID. Totals are declared for the three quantity columns.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using AutoMapper;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.SubcontractItemList
{
    [Serializable]
    public class SubcontractItemListDataProvider : MemoryDataProviderBase<SubcontractItemListPageParam>
    {
        DataTable table = new DataTable();
        public SubcontractItemListDataProvider(SubcontractItemListPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        { }
        public override void SetQueryParams(SubcontractItemListPageParam argument)
        {
            // A self-map from the parameter type to itself, rebuilt on each call; Map(argument,
            // queryParams) writes the argument's property values onto the existing stored instance
            // instead of replacing it.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<SubcontractItemListPageParam, SubcontractItemListPageParam>();
            });
            IMapper mapper = config.CreateMapper();
            //执行映射
            mapper.Map(argument, queryParams);
        }
        protected override DataTable Query()
        {
            var queryParams = new SqlDbParameters();
            queryParams.Add("@OperatorId", SessionManager.EID);
            queryParams.Add("@SID", UserInfoSetting.SID);
            queryParams.Add("@DealBID", base.queryParams.DealBID);
            queryParams.Add("@PID", base.queryParams.PID);
            queryParams.Add("@PCID", base.queryParams.PCID);
            queryParams.Add("@BrandID", base.queryParams.BrandID);
            queryParams.Add("@ItemID", base.queryParams.ItemID);
            queryParams.Add("@QtyZero", base.queryParams.QtyZero);
            queryParams.Add("@IncludeNoItem", base.queryParams.IncludeNoItem);
            using (var db = DbContextFactory.Create())
            {
                table = db.QueryDataTable("Web_QuerySubcontractItem", queryParams);
                // Each call works on a freshly queried table, so the unitrelation column is added
                // only once per table; adding it twice to one table would throw, because column
                // names must be unique.
                DoAfterJoin(table);
                return table;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("stockqty");
            items.Add("floatqty");
        }

        public void DoAfterJoin(DataTable table)
        {
            GetResultTable(table);
        }

        /// <summary>
        /// 给表添加显示列
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("unitrelation", typeof(System.String));
            var isDoubleUnit = UserConfigSetting.DoubleUnit;
            foreach (DataRow dr in dt.Rows)
            {
                // Text is "1", the stock unit name, "=", the rate formatted by
                // FormatNumberZeroQty(4), then the base unit name, so stock unit 箱 and base unit 个
                // give text of the form 1箱=…个.
                dr["unitrelation"] = "1" + dr["stockfullname"] + "=" + dr["rate"].FormatNumberZeroQty(4) + dr["basefullname"];
            }
            return dt;
        }
    }
}
