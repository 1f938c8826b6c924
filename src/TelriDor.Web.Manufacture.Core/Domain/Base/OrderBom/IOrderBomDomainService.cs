using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom
{

    /// <summary>
    /// 订单物料接口
    /// </summary>
    public interface IOrderBomDomainService : ITransientDependency
    {

        /// <summary>
        /// 装载订单物料信息
        /// </summary>
        /// <param name="id">订单物料ID</param>
        /// <returns></returns>
        OrderBomOutPutDto Load(long billNumberId, int id);


        /// <summary>
        /// 批量打印：获取订单bom信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        List<OrderBomOutDto> BacthBomPrint(OrderBomInputDto param);

        /// <summary>
        /// 获取实际BOM树，根据BOM树 别阿金id
        /// </summary>
        /// <param name="pid">产品物料id</param>
        /// <param name="orderQty">订单数量</param>
        /// <returns></returns>
        DataTable GetBomTreeByPid(int pid, decimal orderQty);


        /// <summary>
        /// 获取订单BOM树,根据BOM树 别阿金id
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        DataTable GetOrderBomTreeByPid(int pid, long billNumberId, int id);

        /// <summary>
        /// 保存订单物料清单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        BillHandleResult Save(OrderBomEntity entity);

        /// <summary>
        /// 删除订单物料清单
        /// </summary>
        /// <param name="bomIds">订单物料清单</param>
        BillHandleResult Delete(string bomIds);

        /// <summary>
        /// 获取产品的ptypename,ptypecode,productname,productallcode，productallname,eid,uppteid
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        PtypeInfoDto QueryPtypeInfo(int pid);

        /// <summary>
        /// 检查订单物料清单树结构中是否存在产品属性不一致的情况
        /// </summary>
        /// <param name="originalPid">订单物料清单原始产品id</param>
        /// <param name="bomId">订单物料清单ID</param>
        /// <param name="changePid">更改后产品id</param>
        /// <param name="IsModify">是否是更改</param>
        /// <returns></returns>
        bool CheckBomTreePtype(int originalPid, int bomId, int changePid, bool IsModify);

        /// <summary>
        /// 检查订单物料清单编码是否重复
        /// </summary>
        /// <param name="code"></param>
        /// <param name="bomId">清单ID值为new时，表示新增</param>
        /// <returns>检查重复返回true</returns>
        bool CheckOrderBomCode(string code, int bomId);

        /// <summary>
        /// 获取产品物料清单信息
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        BomDetailsInfo GetProductInfo(int pid, int bomId);


        /// <summary>
        /// 检查产品编码是否重复
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        bool CheckProduct(int pid, int bomId);


        /// <summary>
        /// 审批或反审批操作
        /// </summary>
        /// <param name="bomIds">订单物料ids</param>
        /// <param name="status">审批状态</param>
        BillHandleResult AuditOrReverseAudit(string bomIds, int status);

        /// <summary>
        /// 获取所有物料清单的bomtype数据
        /// </summary>
        /// <returns></returns>
        DataTable GetBomType();

        /// <summary>
        /// 检查该订单物料清单关联的销售订单是否存在
        /// </summary>
        /// <param name="billNumberId">订单物料清单bil-billnumberid值</param>
        /// <param name="id">订单物料清单id值</param>
        /// <returns></returns>
        bool SaleOrderBillExists(long billNumberId, int id);

        /// <summary>
        /// 检查该订单物料清单是否被层级配料单关联 
        /// </summary>
        /// <param name="billNumberId">订单物料清单id值</param>
        /// <returns></returns>
        bool SaleOrderIndexExists(long billNumberId);

        /// <summary>
        /// 检查该订单物料清单是否被生产指令关联
        /// </summary>
        /// <param name="billNumberId">订单物料清单bil-billnumberid值</param>
        /// <returns></returns>
        bool TaskBillExists(long billNumberId);

        /// <summary>
        /// 检查该订单物料清单是否被生产领料通知关联
        /// </summary>
        /// <param name="billNumberId">订单物料清单bil-billnumberid值</param>
        /// <param name="id">订单物料清单id值</param>
        /// <returns></returns>
        bool ReceiveBillExists(long billNumberId, int id);

        /// <summary>
        /// 获取订单物料表物料清单编码最大值
        /// </summary>
        /// <returns>返回编码规则开票最大流水号</returns>
        string GetMaxBomCode();


        /// <summary>
        /// 订单物料单据上一首尾单 
        /// </summary>
        /// <param name="bomId">订单物料清单ID</param>
        /// <param name="id"></param>
        /// <param name="flag"></param>
        /// <param name="pageparams"></param>
        /// <returns></returns>
        DataTable GetLastOrNextBillInfo(int bomId, long id, int flag, object pageparams);
    }
}
