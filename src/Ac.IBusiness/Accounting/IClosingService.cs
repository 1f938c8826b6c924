using Ac.Model;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// Closing and reopening an account set; both return an ObjResult with the outcome.
    /// </summary>
    public interface IClosingService
    {
        /// <summary>
        /// 账套结账
        /// </summary>
        /// <returns></returns>
        ObjResult<bool> Closing(Model.ClosingDto par);
        /// <summary>
        /// 取消结账
        /// </summary>
        /// <returns></returns>
        ObjResult<bool> CancelClosing(Model.ClosingDto par);

        /// <summary>
        /// 记录结账操作日志
        /// </summary>
        /// <param name="OperationType"></param>
        void WriteLog(byte OperationType);



    }
}
