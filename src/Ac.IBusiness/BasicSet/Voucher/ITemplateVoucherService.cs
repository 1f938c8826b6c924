/*
 * Contract that looks up template voucher items by bill type, taking and returning the same DTO
 * type.
 */
using Ac.Model.QueryParams.BaseInfo;
using Ac.Model.System;
using Models;

namespace Ac.IBusiness.BasicSet.Voucher
{
    /// <summary>
    /// 凭证模板Service
    /// </summary>
    public interface ITemplateVoucherService
    {
        Ac_Bas_Template_Voucher_Item_Dto GetTemplateVoucherListByBillType(Ac_Bas_Template_Voucher_Item_Dto par);
    }
}
