using Models;
using System;

namespace Ac.IBusiness.Bill
{
    /// <summary>
    /// 翻页列表服务
    /// </summary>
    public interface IBillCountService
    {
        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        ObjResult<bool> Check(Model.Enum.Bill.BillType billType);
    }
}
