/*
 * Serves the order BOM list page and the calls its client makes later. Initialize publishes
 * configuration and permission flags into Context, along with two data sources: a paged grid
 * source (OrderBomListDataSource) and a tree built from OrderBomTreeDataSource. The web methods
 * then reload the tree, look up products and source bills, run delete, audit and reverse audit,
 * and build batch print data. Delete, audit and reverse audit check their permission on the server
 * before calling the service. Most calls go to the IOrderBomAppService resolved once in the
 * constructor.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using TelriDor.Web.Logger.BomOperateLog;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom;
using TelriDor.Web.Core.Billings;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    /// 订单BOM列表页
    /// </summary>
    [NeedLogin]
    public class OrderBomList : ParamsPagerController<OrderBomListPageParams>
    {
        /// <summary>
        /// Resolved once per controller instance and used by every web method except
        /// GetBomTemplate, which resolves its own instance.
        /// </summary>
        private readonly IOrderBomAppService _orderBomApp;

        public OrderBomList()
        {
            _orderBomApp = Resolve<IOrderBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;		//是否启用自由项

            // Only the delete and audit flags are published here; the page uses them to show or
            // hide the buttons, and the web methods below check them again.
            Context["isDelete"] = LimitSetting.LIMIT_ORDERBOM_BASE_DELETE;//删除
            Context["saleOrderBill"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;//查看源单权限
            Context["isExport"] = LimitSetting.LIMIT_ORDERBOM_BASE_EXPORT;//导出
            Context["isPrint"] = LimitSetting.LIMIT_ORDERBOM_BASE_PRINT;//打印
            Context["isAudit"] = LimitSetting.LIMIT_AUDIT_ORDERBOM;//审核
            // Gridtype 4 turns on both HasDiscount and HasTax; 2 gives only the discount flag, 1
            // only the tax flag, and any other value neither.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;//含折扣
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;//含含税
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;

            //ExecView data binding
            Context["Data"] = new OrderBomListDataSource(pageParams);
            // TreeData and GetTreeData both build through GetData, so the tree sent with the page
            // and the one fetched later come from the same procedure and columns.
            Context["TreeData"] = this.GetData(pageParams);

            //调用外加工函数
            Context["isallowprocessfunction"] = UserConfigSetting.allowprocessfunction;
        }

        /// <summary>
        /// 获取树状数据列表
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetTreeData(OrderBomListPageParams pageParam)
        {
            // Turns the same tree source into script node data for the client, using the params
            // the client posts rather than the page's own.
            return TreeView.GetNodeScriptData(GetData(pageParam));
        }

        /// <summary>
        /// 绑定树控件
        /// </summary>
        private DbTreeDataSource GetData(OrderBomListPageParams pageParam)
        {
            // The tree is built from the rows returned by Web_OrderBomTree, so that procedure's
            // result must contain the columns fullname, detailid and pardetailid.
            return new DbTreeDataSource(
                new OrderBomTreeDataSource(pageParam).QueryData,
                "fullname",
                "detailid",
                "pardetailid",
                0);
        }

        /// <summary>
        /// 查询商品或辅料信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        [WebMethod]
        public BomDetailsInfo GetProductOrSupplies(int pid, int bomId)
        {
            return _orderBomApp.GetProductInfo(pid, bomId);
        }

        /// <summary>
        /// 组合商品里是否有商品
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckProduct(int pid, int bomId)
        {
            return _orderBomApp.CheckProduct(pid, bomId);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Delete(List<int> bomIds)
        {
            // The permission is checked again on the server, so a client call made without the
            // button still cannot delete; the throw comes before any ids are joined.
            if (!LimitSetting.LIMIT_ORDERBOM_BASE_DELETE) throw new System.UnauthorizedAccessException();
            // Ids go to the service as one comma-separated string, e.g. [3, 7, 9] becomes "3,7,9";
            // a null list makes string.Join throw ArgumentNullException.
            var ids = string.Join(",", bomIds);
            return _orderBomApp.Delete(ids);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <returns></returns>
        [WebMethod, BomOperationLog(BomOperationType.Auditing)]
        public BillResultOutput Audit(List<int> bomIds)
        {
            if (!LimitSetting.LIMIT_AUDIT_ORDERBOM) throw new System.UnauthorizedAccessException();
            var ids = string.Join(",", bomIds);
            // Audit and ReverseAudit share one service call, and the second argument picks the
            // direction: 1 here, 0 in ReverseAudit. Both are gated by the same audit permission.
            return _orderBomApp.AuditOrReverseAudit(ids, 1);
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <returns></returns>
        [WebMethod, BomOperationLog(BomOperationType.ReverseAudit)]
        public BillResultOutput ReverseAudit(List<int> bomIds)
        {
            if (!LimitSetting.LIMIT_AUDIT_ORDERBOM) throw new System.UnauthorizedAccessException();
            var ids = string.Join(",", bomIds);
            return _orderBomApp.AuditOrReverseAudit(ids, 0);
        }

        /// <summary>
        /// 获取单据在满足条件下的跳转地址
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// 查询该源单是否被其他订单引用
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public bool SaleOrderBillExists(long billNumberId, int id)
        {
            return _orderBomApp.SaleOrderBillExists(billNumberId, id);
        }

        /// <summary>
        /// 批量打印自制生产单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BomTemplate.ResultMsg GetBomTemplate(OrderBomInputDto param)
        {
            var appService = Resolve<IOrderBomAppService>();
            // The database context stays open across both the print query and GetBomData, which
            // receives it as a parameter, and is disposed once the result is built.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The print DTOs become a hash-object list before they are handed to the template
                // builder.
                var data = appService.BacthBomPrint(param).ToHashObjectList();
                return new BomTemplate().GetBomData(data, db, 2);
            }
        }       
    
        
    }
}
