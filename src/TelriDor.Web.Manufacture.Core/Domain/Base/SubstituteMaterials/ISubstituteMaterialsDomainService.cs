using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials
{

    /// <summary>
    /// 可替代物料服务接口
    /// </summary>
    public  interface ISubstituteMaterialsDomainService
    {
        /// <summary>
        /// 保存可替代物料
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        BillHandleResult Save(SubstituteMaterialsEntity entity);

        /// <summary>
        /// 删除可替代物料
        /// </summary>
        /// <param name="refIds"></param>
        /// <returns></returns>
        BillHandleResult Delete(string refIds);

        /// <summary>
        /// 获取关系档案
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        SubstituteMaterialsOutPutDto LoadEntity(long refId);

        /// <summary>
        /// 按物料查询关系档案
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        long QuerySubstituteMaterialsByPid(int pid);


        /// <summary>
        /// 获取产品的ptypename,ptypecode,productname,productallcode，productallname,eid,uppteid
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        PtypeInfoDto QueryPtypeInfo(int pid);

    }
}
