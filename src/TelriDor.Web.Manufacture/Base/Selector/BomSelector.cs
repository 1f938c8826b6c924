/*
 * Backs a BOM picker page. On load, AllBomSelector fills the page context, including a paged,
 * filterable BOM list. The list's rows come from AllBomSelectorDataProvider, which runs the
 * Web_AllBomSelector procedure with the filters in AllBomSelectorPageParam. The BOM tree starts
 * empty and is fetched afterwards through the GetTreeData web method. That method chooses between
 * a standard BOM tree and an order BOM tree and returns it as tree-view script data.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom;
using System.Data;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Base.Selector
{
    [NeedLogin]
    public class AllBomSelector : ParamsPagerController<AllBomSelectorPageParam>
    {
        private readonly IOrderBomAppService _orderBomAppService;

        public AllBomSelector()
        {
            // The service is resolved once per controller instance, before Initialize or any web
            // method runs, since both of them depend on it.
            _orderBomAppService = Resolve<IOrderBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The header check box is only shown when the page was opened for multiple selection.
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerDataSource"] = new AllBomSelectorDataProvider(pageParams);
            Context["BomType"] = _orderBomAppService.GetBomType();
            // There is no tree at load time; the client fills it later by calling GetTreeData.
            Context["TreeData"] = null;
        }
        [WebMethod]
        public object GetTreeData(int bomId, int bomType, int pid, long billNumberId, int id, decimal orderQty)
        {
            object treeData;

            // Only bomType 1 takes the standard BOM path, scaled by orderQty. Every other value,
            // not just 2, is treated as an order BOM identified by billNumberId and id.
            if (bomType != 1)
            {
                treeData = TreeView.GetNodeScriptData(GetOrderBomData(pid, billNumberId, id));
            }
            else
            {
                treeData = TreeView.GetNodeScriptData(GetBomData(pid, orderQty));
            }

            return treeData;
        }

        private DbTreeDataSource GetBomData(int pid, decimal orderQty)
        {
            var dt = _orderBomAppService.GetBomTreeByPid(pid, orderQty);
            // Both tree builders wrap the returned table with the same column names and root
            // value, so standard and order trees reach the client in the same shape.
            return new DbTreeDataSource(dt, "fullname", "detailid", "pardetailid", 0);
        }

        private DbTreeDataSource GetOrderBomData(int pid, long billNumberId, int id)
        {
            var dt = _orderBomAppService.GetOrderBomTreeByPid(pid, billNumberId, id);
            return new DbTreeDataSource(dt, "fullname", "detailid", "pardetailid", 0);
        }
    }

    [Serializable]
    public class AllBomSelectorDataProvider : MemoryDataProviderBase<AllBomSelectorPageParam>
    {
        public AllBomSelectorDataProvider(AllBomSelectorPageParam pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        public override void SetQueryParams(AllBomSelectorPageParam argParams)
        {
            // The base reads its filters from queryParams, so this must be set before Query runs.
            queryParams = argParams;
        }

        protected override DataTable Query()
        {
            SqlDbParameters cSqlDbParameters = new SqlDbParameters();
            // Each filter goes to the procedure unchanged, empty strings included. With the
            // defaults, BomCategory is 1 and BomType is 9, so an untouched page param still
            // filters on those two values.
            cSqlDbParameters.Add("@OperatorID", TelriDor.Web.SessionManager.EID);
            cSqlDbParameters.Add("@Pid", queryParams.Pid);
            cSqlDbParameters.Add("@BomCode", queryParams.BomCode);
            cSqlDbParameters.Add("@BomName", queryParams.BomName);
            cSqlDbParameters.Add("@BomCategory", queryParams.BomCategory);
            cSqlDbParameters.Add("@BomType", queryParams.BomType);
            cSqlDbParameters.Add("@BomVersion", queryParams.BomVersion);
            cSqlDbParameters.Add("@Comment", queryParams.Comment);
            cSqlDbParameters.Add("@Explain", queryParams.Explain);
            DataTable dt;
            using (IDbContext ctx = DbContextFactory.Create())
            {
                dt = ctx.QueryDataTable("Web_AllBomSelector", cSqlDbParameters);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Totals are kept for the fixedtime and qty columns of the result.
            items.Add("fixedtime");
            items.Add("qty");
        }
    }

    /// <summary>
    /// 双击Bom代码Selector页面传参类
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AllBomSelectorPageParam : IPageParams
    {
        /// <summary>
        /// 分类ID
        /// </summary>
        public string Pid { get; set; } = string.Empty;
        /// <summary>
        /// Bom编码
        /// </summary>
        public string BomCode { get; set; } = string.Empty;
        /// <summary>
        /// Bom名称
        /// </summary>
        public string BomName { get; set; } = string.Empty;
        /// <summary>
        /// Bom类型（1普通Bom2:数码BOM）
        /// </summary>
        public int BomCategory { get; set; } = 1;
        /// <summary>
        /// BOm状态(9:已审核!2：处理中)
        /// </summary>
        public int BomType { get; set; } = 9;
        /// <summary>
        /// BOM版本
        /// </summary>
        public string BomVersion { get; set; } = string.Empty;
        /// <summary>
        /// Bom备注
        /// </summary>
        public string Comment { get; set; } = string.Empty;
        /// <summary>
        /// Bom说明
        /// </summary>
        public string Explain { get; set; } = string.Empty;

        /// <summary>
        /// 是否可以多选
        /// </summary>
        public bool IfMult { get; set; }

    }
}
