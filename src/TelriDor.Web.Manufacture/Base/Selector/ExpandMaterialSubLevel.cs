/*
 * Shows the sub-levels of one BOM as a tree plus a list, for either a standard BOM or an order
 * BOM; BomType 2 means order BOM and any other value means standard. On load,
 * ExpandMaterialSubLevel builds the tree from GetTreeViewData and hands
 * MaterialSubLevelDataProvider the same params for the list. It then calls Query to put the BOM's
 * header fields into the page context. Each of these uses the same test to pick Web_OrderBomTree
 * or Web_MaterialLevelQueryByPid for details, and Web_OrderBomList or Web_QueryStandardBom for the
 * header. ExpandMaterialSubLevelService.QueryExactly repeats the header lookup so the client can
 * check whether a BOM id yields a row.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script.UI;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Base.Selector
{
    public class ExpandMaterialSubLevel : SelectBillBaseController<ExpandMaterialSubLevelParams>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // GetTreeViewData with flag 0 returns the raw DataTable, which is why the cast holds
            // here. The tree is scaled by the page's Qty.
            Context["treeSource"] = new DbTreeDataSource((DataTable)GetTreeViewData(pageParams, pageParams.Qty, 0), "fullname", "detailid", "pardetailid", "0");
            Context["Source"] = new MaterialSubLevelDataProvider(pageParams);

            // This runs after the base initialization and the data sources are set up, and fills
            // the context's header fields for the BOM with this Pid.
            Query(this.pageParams.Pid);
        }

        /// <summary>
        /// Overridden with an empty body, so the base version is not run.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
        }

        protected void Query(int pid)
        {
            // One parameter set is built per branch because the two procedures take different
            // parameter names.
            SqlDbParameters cSqlDbParameters = new SqlDbParameters();

            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject dr = null;

                //订单Boom
                if (pageParams.BomType == 2)
                {
                    // Order BOM header: every filter except the bill code and the order pid is
                    // left blank, and only audited rows are requested. Paging is fixed at page 1
                    // of size 1, so at most the first match is read.
                    cSqlDbParameters.Add("@OperatorId", TelriDor.Web.SessionManager.EID);
                    cSqlDbParameters.Add("@StartDate", "");
                    cSqlDbParameters.Add("@EndDate", "");
                    cSqlDbParameters.Add("@BillCode", pageParams.OrderBillCode);
                    cSqlDbParameters.Add("@BomCode", "");
                    cSqlDbParameters.Add("@BomName", "");
                    cSqlDbParameters.Add("@OrderPid", pid);
                    cSqlDbParameters.Add("@BomMaker", ""); cSqlDbParameters.Add("@OrderMaker", "");
                    cSqlDbParameters.Add("@BomComment", ""); cSqlDbParameters.Add("@OrderComment", "");
                    cSqlDbParameters.Add("@IfAudit", 1);
                    cSqlDbParameters.Add("@OrderBy", "");
                    cSqlDbParameters.Add("@PageNo", 1); cSqlDbParameters.Add("@PageSize", 1);
                    // The procedure declares these counters and sums as outputs, so they must be
                    // supplied; their values are not read here.
                    cSqlDbParameters.Add("@SumCount", 0, DbType.Int32, ParameterDirection.Output);
                    cSqlDbParameters.Add("@sumbomqty", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumorderqty", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumtotal", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumdiscounttotal", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumtaxmoney", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);

                    dr = ctx.SelectFirstRow("Web_OrderBomList", cSqlDbParameters);
                }
                //标准BOM
                else
                {
                    // The standard BOM header is looked up by pid alone. Here @ifaudit is -1,
                    // while QueryExactly passes 1 for the same lookup.
                    cSqlDbParameters.Add("@typeid", "");
                    cSqlDbParameters.Add("@bomcode", "");
                    cSqlDbParameters.Add("@bomname", "");
                    cSqlDbParameters.Add("@pid", pid);
                    cSqlDbParameters.Add("@maker", "");
                    cSqlDbParameters.Add("@comment", "");
                    cSqlDbParameters.Add("@ifaudit", -1);
                    cSqlDbParameters.Add("@eid", TelriDor.Web.SessionManager.EID);

                    dr = ctx.SelectFirstRow("Web_QueryStandardBom", cSqlDbParameters);

                    if (dr != null)
                    {
                        // The standard BOM row is labeled by overwriting its bomtype field, so
                        // Context["BomType"] below shows this label instead of a value from the
                        // row.
                        dr["bomtype"] = "标准BOM";
                    }
                }

                if (dr != null)
                {
                    // Header values go straight from the first row's lower-case columns into the
                    // context.
                    Context["BomCode"] = dr.GetValue<string>("bomcode");
                    Context["BomName"] = dr.GetValue<string>("bomname");
                    Context["BomTypeName"] = dr.GetValue<string>("bomtypename");
                    Context["UserCode"] = dr.GetValue<string>("usercode");
                    Context["PFName"] = dr.GetValue<string>("pfname");
                    Context["FreeName"] = dr.GetValue<string>("bomtypeitemname");
                    Context["BomType"] = dr.GetValue<string>("bomtype");

                }
                else
                {
                    // Every key the row branch sets is set to an empty string here as well, so
                    // both outcomes leave the same keys in the context.
                    Context["BomCode"] = "";
                    Context["BomName"] = "";
                    Context["BomTypeName"] = "";
                    Context["UserCode"] = "";
                    Context["PFName"] = "";
                    Context["FreeName"] = "";
                    Context["BomType"] = "";
                }
            }
        }

        /// <summary>
        /// 获取明细树数据
        /// </summary>
        /// <param name="pageParams"></param>
        /// <param name="flag">0:查询整个 1，只取Tree</param>
        /// <returns></returns>
        [WebMethod]
        public object GetTreeViewData(ExpandMaterialSubLevelParams pageParams, decimal qty, int flag = 0)
        {
            // The pageParams parameter hides the controller field. When this is called as a web
            // method, the client-sent values are used; when called from Initialize, the field's
            // values are passed in.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters cSqlDbParameters = new SqlDbParameters();
                DataTable dt = null;

                //订单Boom
                if (pageParams.BomType == 2)
                {
                    // Order BOM tree: scoped by the order's bill number id and bill id, with qty
                    // passed as the input quantity.
                    cSqlDbParameters.Add("@pid", pageParams.Pid);
                    cSqlDbParameters.Add("@inputqty", qty);
                    cSqlDbParameters.Add("@billNumberId", pageParams.OrderBillnumberId);
                    cSqlDbParameters.Add("@id", pageParams.OrderBillId);
                    dt = ctx.QueryDataTable("Web_OrderBomTree", cSqlDbParameters);
                    // Flag 0 returns the table itself; any other value wraps it as tree-view
                    // script data for the client.
                    if (flag == 0)
                    {
                        return dt;
                    }
                    else
                    {
                        return TreeView.GetNodeScriptData(new DbTreeDataSource(dt, "fullname", "detailid", "pardetailid", 0));
                    }
                }
                else
                {
                    // Standard BOM tree: qty goes in as the order quantity, and TreeGridOrGrid is
                    // fixed at 1, whereas the list provider passes the page param.
                    cSqlDbParameters.Add("@orderqty", qty);
                    cSqlDbParameters.Add("@PID", pageParams.Pid);
                    cSqlDbParameters.Add("@TreeGridOrGrid", 1);
                    dt = ctx.QueryDataTable("Web_MaterialLevelQueryByPid", cSqlDbParameters);
                    if (flag == 0)
                    {
                        return dt;
                    }
                    else
                    {
                        return TreeView.GetNodeScriptData(new DbTreeDataSource(dt, "fullname", "detailid", "pardetailid", 0));
                    }
                }
            }
        }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class ExpandMaterialSubLevelParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// Id of the BOM whose sub-levels are shown; it drives the tree, the list and the header
        /// lookup.
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// Sent only by the list provider. The tree request in GetTreeViewData uses 1 for standard
        /// BOMs and omits this parameter for order BOMs.
        /// </summary>
        public int TreeGridOrGrid { get; set; }
        /// <summary>
        /// Depth passed to both detail procedures by the list provider; defaults to 1.
        /// </summary>
        public int Level { get; set; } = 1;
        public decimal Qty { get; set; }//父bom对应数量
        public int BomType { get; set; }//Bom类型 1：普通BOM，2：订单BOM   
        public int OrderBillnumberId { get; set; }//订单独有，用于查询所有订单BOM
        public int OrderBillId { get; set; }//订单独有，用于查询当前订单BOM
        public string OrderBillCode { get; set; }//订单独有，订单编码
        public int BillType { get; set; }
        public bool IsPassed { get; set; }
    }

    //物料阶层
    [Serializable]
    public class MaterialSubLevelDataProvider : MemoryDataProviderBase<ExpandMaterialSubLevelParams>
    {
        public MaterialSubLevelDataProvider(ExpandMaterialSubLevelParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
            
        }

        public override void SetQueryParams(ExpandMaterialSubLevelParams argParams)
        {
            // Query reads these params, so they must be set before the base calls it.
            this.queryParams = argParams;
        }

        protected override DataTable Query()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters cSqlDbParameters = new SqlDbParameters();
                //订单Boom
                if (queryParams.BomType == 2)
                {
                    cSqlDbParameters.Add("@pid", queryParams.Pid);
                    cSqlDbParameters.Add("@inputqty", queryParams.Qty);
                    cSqlDbParameters.Add("@billNumberId", queryParams.OrderBillnumberId);
                    cSqlDbParameters.Add("@id", queryParams.OrderBillId);
                    cSqlDbParameters.Add("@TreeGridOrGrid", queryParams.TreeGridOrGrid);
                    cSqlDbParameters.Add("@Level", queryParams.Level);
                    return ctx.QueryDataTable("Web_OrderBomTree", cSqlDbParameters);
                }
                else
                {
                    cSqlDbParameters.Add("@orderqty", queryParams.Qty);
                    cSqlDbParameters.Add("@PID", queryParams.Pid);
                    cSqlDbParameters.Add("@TreeGridOrGrid", queryParams.TreeGridOrGrid);
                    cSqlDbParameters.Add("@Level", queryParams.Level);
                    return ctx.QueryDataTable("Web_MaterialLevelQueryByPid", cSqlDbParameters);
                }
            }
        }
    }

    public class ExpandMaterialSubLevelService : WebService
    {
        /// <summary>
        /// Resolved from the container on each read, not cached.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        [WebMethod]
        public bool QueryExactly(int pid, int bomtype, string orderbillcode)
        {
            SqlDbParameters cSqlDbParameters = new SqlDbParameters();
            IHashObject dr = null;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //订单Boom
                if (bomtype == 2)
                {
                    cSqlDbParameters.Add("@OperatorId", TelriDor.Web.SessionManager.EID);
                    cSqlDbParameters.Add("@StartDate", "");
                    cSqlDbParameters.Add("@EndDate", "");
                    cSqlDbParameters.Add("@BillCode", orderbillcode);
                    cSqlDbParameters.Add("@BomCode", "");
                    cSqlDbParameters.Add("@BomName", "");
                    cSqlDbParameters.Add("@OrderPid", pid);
                    cSqlDbParameters.Add("@BomMaker", ""); cSqlDbParameters.Add("@OrderMaker", "");
                    cSqlDbParameters.Add("@BomComment", ""); cSqlDbParameters.Add("@OrderComment", "");
                    cSqlDbParameters.Add("@IfAudit", 1);
                    cSqlDbParameters.Add("@OrderBy", "");
                    cSqlDbParameters.Add("@PageNo", 1); cSqlDbParameters.Add("@PageSize", 1);
                    cSqlDbParameters.Add("@SumCount", 0, DbType.Int32, ParameterDirection.Output);
                    cSqlDbParameters.Add("@sumbomqty", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumorderqty", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumtotal", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumdiscounttotal", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumtaxmoney", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);
                    cSqlDbParameters.Add("@sumtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, 0, 28, 8);

                    dr = ctx.SelectFirstRow("Web_OrderBomList", cSqlDbParameters);
                }
                //标准BOM
                else
                {
                    cSqlDbParameters.Add("@typeid", "");
                    cSqlDbParameters.Add("@bomcode", "");
                    cSqlDbParameters.Add("@bomname", "");
                    cSqlDbParameters.Add("@pid", pid);
                    cSqlDbParameters.Add("@maker", "");
                    cSqlDbParameters.Add("@comment", "");
                    // Unlike Query in the controller, only audited standard BOMs are matched here.
                    cSqlDbParameters.Add("@ifaudit", 1);
                    cSqlDbParameters.Add("@eid", TelriDor.Web.SessionManager.EID);

                    dr = ctx.SelectFirstRow("Web_QueryStandardBom", cSqlDbParameters);
                }
                if (dr == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
