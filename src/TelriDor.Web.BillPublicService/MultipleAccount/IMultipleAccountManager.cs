/*
 * Contracts for multi-account bills: saving an entity, converting account details by currency and
 * rate, and converting single amounts.
 */
namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    using System.Collections.Generic;


    public interface IMultipleAccountManager
    {
        void SaveMultAtype(MultipleAccountEntity entity);

        /// <summary>
        /// totalInMoney is passed by ref, so an implementation can update the caller's running
        /// total directly.
        /// </summary>
        List<ATypeDetailEntity> ConvertAtype(List<ATypeDetailEntity> atypeInfo, int cid, decimal rate, ref decimal totalInMoney);

        decimal Currency(int cid, decimal money, decimal rate, params string[] type);
    }
}
