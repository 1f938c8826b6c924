using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Api.OtherParameterTask.BuyBill
{
    /// <summary>
    /// Purchase document steps: settlement on raw data, parameter packing and result packing.
    /// </summary>
    public interface IApiBuyBillService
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
        void PackageParameter(BuyBillInput input);


        /// <summary>
        /// 结果信息封装
        /// </summary>
        /// <param name="result"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        ApiBillResultOutput PackResultInfo(BillResultOutput result, int type);
    }
}
