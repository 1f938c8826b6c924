/*
 * Passes bills. SavePass takes any BillInputDto subtype, while Pass runs on a caller-supplied
 * context with an ApiPassBillInput. Implementers also identify a license.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.Core.Billings
{
    public interface IPassBillAppProvider:IPassBillProvider,IBillProvider,ILicenseIdentifier
    {
        /// <summary>
        /// 该方法在SavaPass方法中已经进行了验证，故不可重复验证
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto;

        BillResultOutput Pass(IDbContext dbContext,ApiPassBillInput obj);
    }
}
