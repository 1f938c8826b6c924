/*
 * Removes the accounting links of business bills. AssetBillDelete validates its input and picks
 * the asset entry or asset decrease relation table by bill type. VoucherBillDelete turns bill type
 * and ID pairs into an inline SQL row set and joins it to Ac_Bill_Voucher_Relation to find voucher
 * IDs. It then deletes those vouchers in one batch through IDeleteVoucherService. Errors come back
 * as ApiResult with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.IBusiness.Accounting;
using Tallenex.Sdk.S3.Model;

namespace Tallenex.Sdk.S3.Service
{
    public class BillDeleteService : IBillDeleteService
    {
        public ApiResult<bool> AssetBillDelete(AssetDeleteParams billDeleteParams)
        {
            if(billDeleteParams == null) { return ApiResult<bool>.Error("billDeleteParams参数为null"); }
            if(billDeleteParams.BusinessId == null || billDeleteParams.BusinessId.Length == 0) { return ApiResult<bool>.Error("BusinessId参数错误"); }
            // Enum.IsDefined accepts only the two declared values, 6610 and 6640; any other number
            // cast to AcBillType is rejected here.
            if(!Enum.IsDefined(typeof(AcBillType), billDeleteParams.BillType)) { return ApiResult<bool>.Error("BillType参数单据类型不存在"); }

            CustomTry.Execute(() =>
            {
                // The whole BusinessId array is used as the match list, so one call covers every
                // given ID of a single bill type.
                if (billDeleteParams.BillType == AcBillType.AssetEntryBill)
                {
                    DbManger.Deleteable<Ac_Bill_Asset_Entry_Relation_Db>(p => billDeleteParams.BusinessId.Contains(p.BillNumberId));
                }
                else if (billDeleteParams.BillType == AcBillType.AssetDecreaseBill)
                {
                    DbManger.Deleteable<Ac_Bill_Asset_Decrease_Relation_Db>(p => billDeleteParams.BusinessId.Contains(p.BillNumberId));
                }
            });

            // Success is returned once validation passes; nothing here reads an outcome from the
            // work passed to CustomTry.Execute.
            return new ApiResult<bool>(true);
        }

        public ApiResult<bool> VoucherBillDelete(List<VoucherDeleteParams> billDeleteParams)
        {
            if (billDeleteParams == null || billDeleteParams.Count == 0) { return ApiResult<bool>.Error("billDeleteParams参数为错误"); }

            string result = string.Empty;
            CustomTry.Execute(() =>
            {

                System.Text.StringBuilder sbParam = new System.Text.StringBuilder();
                //拼凑参数表值的构造参数表，
                if (billDeleteParams.Count > 1)
                {
                    // Starts at index 1 because the first pair forms the aliased head SELECT; for
                    // pairs (6610, 5) and (6640, 9) the derived table reads SELECT 6610 AS
                    // BillType, 5 AS BillNumberId UNION ALL SELECT 6640, 9.
                    for (int i = 1; i < billDeleteParams.Count; i++)
                    {
                        VoucherDeleteParams item = billDeleteParams[i];
                        sbParam.Append($" UNION ALL  SELECT {item.BillType} , {item.BusinessId} ");
                    }
                }

                string sampleParKey = $@"SELECT rel.VoucherId FROM Ac_Bill_Voucher_Relation rel JOIN 
                    (
	                    SELECT {billDeleteParams[0].BillType} AS BillType , {billDeleteParams[0].BusinessId} AS BillNumberId  {sbParam.ToString()}
                    ) par ON rel.BillType = par.BillType AND rel.BillNumberId = par.BillNumberId ";

                List<long> vids = DbManger.Ado.SqlQuery<long>(sampleParKey, null);
                // With no matching voucher, result stays empty and the method reports success.
                if(vids.Count == 0) { return; }
                result = IocManager.Resolve<IDeleteVoucherService>().DeleteVoucherMore(vids.ToArray());
            });
            // A non-empty string from DeleteVoucherMore is taken as the failure reason.
            if (!result.IsNullOrEmpty()) { return ApiResult<bool>.Error(result); }

            return new ApiResult<bool>(true);
        }
    }
}
