/*
 * Reports whether any voucher with SourceType 3, listed as carry-forward in the voucher query
 * model, is dated on or after startDate.
 */
using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.IService;
using Ac.Sdk.S3.Model;

namespace Ac.Sdk.S3.Service;
/// <summary>
/// 单据类型判定接口
/// </summary>
public class DetermineTypeService : IDetermineTypeService
{
    /// <inheritdoc/>
    public ApiResult<bool> HasCostTypeVoucher(DateTime startDate)
    {
        // An unset date, DateTime.MinValue, is rejected.
        if (startDate == DateTime.MinValue)
        {
            return ApiResult<bool>.Error("startDate参数无效");
        }
        // result stays false unless the delegate reaches its assignment.
        bool result = false;
        CustomTry.Execute(() =>
        {
            var exsits = DbManger.Ado.GetInt("SELECT TOP 1 1 FROM Ac_Bill_Voucher_Index WHERE SourceType = 3 AND BillDate >= @vchStartDate ", new { vchStartDate = startDate.Format("yyyy-MM-dd") });
            result = exsits == 1;
        });

        return new ApiResult<bool>(result);
    }
}
