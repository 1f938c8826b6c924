using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials
{
    /// <summary>
    /// Contract for substitute material records. Load and delete work by long reference ids, while
    /// LoadEntityByPId and QueryPtypeInfo take an int material id. Delete receives several ids in
    /// one string, so callers must use the separator the implementation expects.
    /// </summary>
    public interface ISubstituteMaterialsAppService
    {
        /// <summary>
        /// 保存物料替代
        /// </summary>
        /// <param name="inPut"></param>
        /// <returns></returns>
        BillResultOutput Save(SubstituteMaterialsInPutDto inPut);

        /// <summary>
        /// 加载物料替代
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        SubstituteMaterialsOutPutDto LoadEntity(long refId);

        /// <summary>
        /// 根据pid 获取替代物料清单
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        SubstituteMaterialsOutPutDto LoadEntityByPId(int pid);

        /// <summary>
        /// 删除物料替代
        /// </summary>
        /// <param name="refIds"></param>
        /// <returns></returns>
        BillResultOutput Delete(string refIds);

        /// <summary>
        /// 查询物料
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        PtypeInfoDto QueryPtypeInfo(int pid);
    }
}
