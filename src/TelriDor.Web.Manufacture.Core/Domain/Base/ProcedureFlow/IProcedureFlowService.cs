using Galbenia.Dependency;
using Galbenia.Web.Script;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
    /// <summary>
    /// 工序流服务接口
    /// </summary>
    public interface IProcedureFlowService : ITransientDependency
    {

        /// <summary>
        /// 工序流单据上一首尾单
        /// </summary>
        /// <returns></returns>
        IHashObjectList GetLastOrNextBillInfo(HashObject param, ProcedureFlowNextParams pageparams);

        /// <summary>
        /// 获取工序流资料
        /// </summary>
        /// <param name="procedureflowid">工序流ID</param>
        IHashObject GetProcedureFlowData(int procedureflowid, int type = 0);

        /// <summary>
        /// Saves a process routing from a loose hash object and returns a string result, so callers
        /// must read the outcome from that string rather than from an exception or a typed result.
        /// </summary>
        string Save(IHashObject data);

        /// <summary>
        /// 保存工序流单据信号
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        string BatchUpdate(IHashObject data);


        /// <summary>
        /// 批量停用/启用
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        int StopProceFlow(string ids, int status);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <returns></returns>
        int BathDelete(string ids);

        /// <summary>
        /// 批量审核单据
        /// </summary>
        /// <param name="ids">工序流id</param>
        /// <param name="status">状态(1,0)</param>
        /// <returns></returns>
        IHashObjectList BatchAudit(string ids, int status);

        /// <summary>
        /// 删除工序流资料
        /// </summary>
        /// <param name="id"></param>
        /// <returns>删除的记录条数</returns>
        HashObject Delete(string id);

        /// <summary>
        /// 获取所有停用单据
        /// </summary>
        /// <returns></returns>
        IHashObjectList GetAllStopData();

        /// <summary>
        /// Returns the current largest user code among process routings as a string, so any next
        /// code is derived from it by the caller.
        /// </summary>
        string GetMaxUsercode();
    }
}
