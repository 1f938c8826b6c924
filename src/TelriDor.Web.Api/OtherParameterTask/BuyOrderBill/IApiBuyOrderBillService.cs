using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Api.OtherParameterTask.BuyOrderBill
{
    /// <summary>
    /// Same three steps as IApiBuyOrderBillService's purchase counterpart, but for purchase orders
    /// and internal to this assembly.
    /// </summary>
    internal interface IApiBuyOrderBillService
    {
        /// <summary>
        /// 主要结算处理方法
        /// </summary>
        /// <param name="data"></param>
        void Numerical(HashObject data);

        /// <summary>
        /// 参数封装
        /// </summary>
        /// <param name="input"></param>
        void PackageParameter(BuyOrderBillInput input);


        /// <summary>
        /// 结果信息封装
        /// </summary>
        /// <param name="result"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        ApiBillResultOutput PackResultInfo(BillResultOutput result, int type);
    }
}
