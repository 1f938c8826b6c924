/*
 * Checks a bill before `SelfMadePQSendDomainService` writes it. `CheckBill` runs the header checks
 * and then the detail checks. Any failed check throws `BillHandleResultException` with that
 * check's message, so the first failure stops the save. The header checks run in a fixed order:
 * dog info, token, account, the tenant's account state, and finally the bill code.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Config;
using Galbenia;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend
{
    /// <summary>
    /// 自制品发料单验证器
    /// </summary>
    internal class SelfMadePQSendDomainValidator
    {
        private readonly IDogsAppService dog;

        private readonly ITelriDorSession session;

        internal SelfMadePQSendDomainValidator(ITelriDorSession session, IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;
        }

        internal void CheckBill(DomainEntityContext<Bill_SelfMadePQSendBillEntity> context)
        {
            CheckBillIndex(context);
            CheckBillDetails(context);
        }

        /// <summary>
        /// 检查基表信息
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadePQSendBillEntity> context)
        {
            var doMainContextdb = context.dbContext;
            var billEntity = context.Entity;

            // A dog result passes only when its `Code` is exactly "SUCCESS"; otherwise its `Msg`
            // is thrown.
            var r_ = dog.ValidateDogInfo(doMainContextdb);
            BillHandleResultException.ThrowError(r_.Code != "SUCCESS", r_.Msg);

            r_ = dog.ValidateToken(doMainContextdb);
            BillHandleResultException.ThrowError(r_.Code != "SUCCESS", r_.Msg);

            // The account check runs against the master database name from `ConnectionUtils`.
            r_ = dog.ValidateAccount(doMainContextdb, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(r_.Code != "SUCCESS", r_.Msg);

            var commonDomainValidator = new CommonDomainValidator(context.dbContext);
            commonDomainValidator.CheckAccountActived(session.TenantId);
            // The configuration flag decides which bill code check runs; both receive the bill
            // type, the code and `BillNumberId`.
            if (!UserConfigSetting.IfBillCode)
            {

                commonDomainValidator.CheckBillCode((TelriDor.Web.Models.BillType)billEntity.BillType, billEntity.BillCode, billEntity.BillNumberId);
            }
            else
            {
                commonDomainValidator.CheckBillCodeWithConfirm((TelriDor.Web.Models.BillType)billEntity.BillType,
                    billEntity.BillCode, billEntity.BillNumberId);
            }
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadePQSendBillEntity> context)
        {
        }
    }
}
