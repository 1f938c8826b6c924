using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.StypePriceInfo;
using System.Collections.Generic;
using System.Data;
namespace TelriDor.Web.BasicConfigModules.Domain.Services.Ptype
{
    /// <summary>
    /// 商品业务
    /// </summary>
    public interface IPTypeDomainService
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int AddPtype(TB_Bas_Ptype entity);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int UpdatePtype(TB_Bas_Ptype entity);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int Delete(List<DeleteEntity> entites);

        /// <summary>
        /// 删除一条
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Galbenia.Web.Script.HashObject DeleteSingle(DeleteEntity item);

        /// <summary>
        /// 停用启用
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int StopOrStopBuy(int entites, int isStop, int OperatorEID);

        /// <summary>
        ///  停用启用
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int StopOrStop(List<StartOrStopEntity> entites);

        /// <summary>
        /// 批量维护商品的启用编码
        /// </summary>
        /// <param name="entites">实体集合</param>
        /// <returns></returns>
        BatchHandleResultEntity BatchStartGoodsNumber(List<TB_Bas_Ptype> entites);

        /// <summary>
        /// 批量维护商品的录入码
        /// </summary>
        /// <param name="entites">实体集合</param>
        /// <returns></returns>
        BatchHandleResultEntity BatchStartEntryCode(List<TB_Bas_Ptype> entites);

        /// <summary>
        /// 批量维护商品的强制管理生产批号
        /// </summary>
        /// <param name="entites">实体集合</param>
        /// <returns></returns>
        BatchHandleResultEntity BatchStartForceSerial(List<TB_Bas_Ptype> entites);

        /// <summary>
        /// 商品批量维护
        /// </summary>
        /// <param name="id">实体</param>
        void BatchModify(BatchModifyEntity id);

        /// <summary>
        /// 商品的级次
        /// </summary>
        /// <param name="id">自定义级次</param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);

        /// <summary>
        /// 商品的顺序排序
        /// </summary>
        /// <param name="orders">顺序</param>
        /// <returns></returns>
        int SaveOrder(IEnumerable<PTypeOrderEntity> orders);

        /// <summary>
        /// 检查当前需要新增修改的商品名称是否符合服务费描述规则
        /// </summary>
        /// <param name="pid">当前新增修改商品id</param>
        /// <param name="typeId">typeId为当前新增修改商品名称</param>
        /// <param name="mes">返回错误信息</param>
        /// <returns></returns>
        bool CheckUpdateService(int pid, string typeId, ref string mes);

        /// <summary>
        /// 检查商品切换是否合法
        /// </summary>
        /// <param name="pid">商品id</param>
        /// <param name="oldStockType">原先的存货属性</param>
        /// <returns>是否验证通过</returns>
        bool CheckStockTypeToggle(int pid, int oldStockType);


        /// <summary>
        /// 批量维护查询出商品的BaseId
        /// </summary>
        /// <param name="TypeId">商品编号</param>
        /// <param name="IsStart">批量操作的 启用停用状态</param>
        /// <returns></returns>
        System.Data.DataTable GetStopOrStartBaseIds(string TypeId, int IsStart);

    }
}
