using Galbenia.Dependency;
using Galbenia.Web.Script;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.Procedure
{

    /// <summary>
    /// 工序服务接口
    /// </summary>
    public interface IProcedureService : ITransientDependency
    {

        /// <summary>
        /// 保存工序资料
        /// </summary>
        /// <param name="dto">UI输入信号</param>
        string EditProcedure(ProcedureDto dto);

        /// <summary>
        /// 单条工序资料
        /// </summary>
        /// <param name="ProcedureID">工序ID</param>
        IHashObject GetProcedureItem(int ProcedureID);

        /// <summary>
        /// 批量删除工序资料
        /// </summary>
        /// <param name="data">工序数据</param>
        List<HashObject> DeleteAllProcedure(HashObjectList data);

        /// <summary>
        /// 删除工序资料
        /// </summary>
        /// <param name="typeid">工序ID</param>
        void DeleteProcedure(string typeid);

        /// <summary>
        /// Returns the user-defined fields of one process step as a loose hash object, keyed by the
        /// step ID, rather than as a typed entity.
        /// </summary>
        IHashObject GetProcedureUserDefine(int ProcedureID);
    }
}
