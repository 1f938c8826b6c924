using Galbenia.Dependency;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.OutDto;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.Base.OrderBom
{
    /// <summary>
    /// 订单BOM
    /// </summary>
    public interface IOrderBomAppService : ITransientDependency
    {
        /// <summary>
        /// 加载订单BOM
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        OrderBomOutPutDto Load(long billNumberId, int id);

        /// <summary>
        /// 批量打印 
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        List<OrderBomOutDto> BacthBomPrint(OrderBomInputDto param);

        /// <summary>
        /// 根据物料ID+订单数量查询物料BOM
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        DataTable GetBomTreeByPid(int pid, decimal orderQty);

        /// <summary>
        /// 订单BOM获取BOMTree
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        DataTable GetOrderBomTreeByPid(int pid, long billNumberId, int id);

        /// <summary>
        /// 保存订单BOM
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        BillResultOutput Save(OrderBomInPutDto entity);

        /// <summary>
        /// 删除订单BOM
        /// </summary>
        /// <param name="bomIds"></param>
        /// <returns></returns>
        BillResultOutput Delete(string bomIds);

        /// <summary>
        /// 订单BOM获取物料，工艺，供应商
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        BomDetailsInfo GetProductInfo(int pid, int bomId);

        /// <summary>
        /// 检查物料BOM
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        bool CheckProduct(int pid, int bomId);

        /// <summary>
        /// 查询物料
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        PtypeInfoDto QueryPtypeInfo(int pid);

        /// <summary>
        /// 检查节点父子关系
        /// </summary>
        /// <param name="originalPid"></param>
        /// <param name="changePid"></param>
        /// <param name="bomId"></param>
        /// <param name="IsModify"></param>
        /// <returns></returns>
        bool CheckBomTreePtype(int originalPid, int bomId, int changePid, bool IsModify);

        /// <summary>
        /// 检查bom编码重复
        /// </summary>
        /// <param name="code"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        bool CheckOrderBomCode(string code, int bomId);

        /// <summary>
        /// 批量审核物料清单
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        BillResultOutput AuditOrReverseAudit(string bomIds, int status);

        /// <summary>
        /// 获取物料BOM类型
        /// </summary>
        /// <returns></returns>
        DataTable GetBomType();

        /// <summary>
        /// 检查是否存在相关销售订单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        bool SaleOrderBillExists(long billNumberId, int id);

        /// <summary>
        /// 检查是否存在相关销售订单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        bool SaleOrderIndexExists(long billNumberId);

        /// <summary>
        /// 检查是否存在相关任务单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        bool TaskBillExists(long billNumberId);

        /// <summary>
        /// 检查是否存在相关下料单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        bool ReceiveBillExists(long billNumberId, int id);

        /// <summary>
        /// 获取订单BOM最大编码
        /// </summary>
        /// <returns></returns>
        string GetMaxBomCode();

        /// <summary>
        /// 获取订单BOM上一单或者下一单
        /// </summary>
        /// <param name="bomId"></param>
        /// <param name="id"></param>
        /// <param name="flag"></param>
        /// <param name="pageparams"></param>
        /// <returns></returns>
        DataTable GetLastOrNextBillInfo(int bomId, long id, int flag, object pageparams);
    }
}
