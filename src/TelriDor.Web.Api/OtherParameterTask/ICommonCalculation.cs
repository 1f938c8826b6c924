using System;

namespace TelriDor.Web.Api.OtherParameterTask
{
    /// <summary>
    ///解析数据时需要调用其他接口来增加结果参数

    /// </summary>
    public interface ICommonCalculation
    {
        /// <summary>
        /// 解析数据时需要调用其他接口来增加结果参数
        /// </summary>
        /// <param name="Data">需优化的参数</param>
        void Numerical(Galbenia.Web.Script.HashObject Data);
        /// <summary>
        /// 将内部调用结果转换为开放结果
        /// </summary>
        /// <param name="result">内部调用结果</param>
        /// <param name="Type">类型（101：实， 102：业， 103：差， 104：物， 800：单据编号，900：接口结果）</param>
        /// <returns></returns>
        ApiBillResultOutput PackResultInfo(Core.Billings.BillResultOutput result, int Type);
        /// <summary>
        /// 获取单据编号信息
        /// </summary>
        /// <returns></returns>
        TelriDor.Web.Models.Bill.BillBatchPassInfoDto GetBillInfo(int BillnumberID, TelriDor.Web.Models.BillType BillType);
    }

}
