using Ac.Model;
using Ac.Model.Bill;
using System;

namespace Ac.IBusiness.Bill
{
    /// <summary>
    /// 凭证录入/查询Service
    /// </summary>
    public interface IVoucherBillService
    {
        /// <summary>
        /// 作废、复核、解审、记账、反记账
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        ObjResult<bool> Batching(Model.Enum.Bill.VoucherOperation operation);
        /// <summary>
        /// 生成附加凭证
        /// </summary>
        /// <param name="voucher"></param>
        /// <returns></returns>
        ObjResult<bool> AddVoucher(VoucherAddDto voucher);
        /// <summary>
        /// 按凭证字和凭证号设置凭证字号（TypeNo），凭证号须已确定
        /// </summary>
        void VoucherTypeNoSet(Models.Ac_Bill_Voucher_Index_Db index);
    }
}
