using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Btype
{
    /// <summary>
    /// 往来单位领域服务 接口
    /// </summary>
    public interface IBtypeDomainService
    {
        /// <summary>
        /// Checks that the given partner may be used for subcontracting.
        /// </summary>
        void CheckSubcontractUser(int dealbid);
        /// <summary>
        /// 更新往来单位
        /// </summary>
        /// <param name="entity">待更新的往来单位数据</param>
        /// <param name="Type">1：客户，2：供应商</param>
        /// <returns></returns>
        BtypeResult Update(BtypeEntity entity,int Type);
        /// <summary>
        /// 增加往来单位
        /// </summary>
        /// <param name="entity">待增加的往来单位数据</param>
        /// <param name="Type">1：客户，2：供应商</param>
        /// <returns></returns>
        BtypeResult Insert(BtypeEntity entity,int Type);
        /// <summary>
        /// 检查上一级是否停用
        /// </summary>
        /// <param name="parid">上一级ID</param>
        /// <returns>0:没停用，1：停用</returns>
        bool CheckIdIsStop(string parid);
        /// <summary>
        /// 启用往来单位
        /// </summary>
        /// <param name="typeID">待启用的往来单位数据</param>
        /// <returns>1：启用成功,0：启用失败</returns>
        bool Start(string typeID);
        /// <summary>
        /// 停用往来单位
        /// </summary>
        /// <param name="typeID">待停用的往来单位数据</param>
        /// <returns>1：停用成功,0：停用失败</returns>
        bool Stop(string typeID);
        /// <summary>
        /// 删除往来单位
        /// </summary>
        /// <param name="typeID">待删除的往来单位数据</param>
        /// <returns>1：删除成功,0：删除失败</returns>
        bool Delete(string typeID);
        /// <summary>
        /// 获取自定义列值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="entity"></param>
        void BatchModify(BatchModifyEntity entity);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">待删除的往来单位数据</param>
        /// <returns></returns>
        int BatchDelete(List<DeleteEntity> entites);

        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        IHashObject GetBtypeInfo(int BID);

        /// <summary>
        /// Returns the ids of partners under TypeId that have the given start or stop state.
        /// </summary>
        DataTable GetStopOrStartBaseIds(string TypeId, int IsStart);
    }
}
