/*
 * Checks a subcontract QC bill before it is handled: CheckBill runs the header checks, then the
 * detail checks. The header checks call three dog-service validations in a fixed order. A result
 * whose Code is not "SUCCESS" goes to BillHandleResultException.ThrowError along with its Msg.
 * After those, the tenant account check and a bill-code check run through CommonDomainValidator,
 * and UserConfigSetting.IfBillCode picks which bill-code check is used.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.BillPublicService.CommonDomain;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQC
{
    class SubcontractQCDomainValidator
    {
        private readonly IDogsAppService dog;
        private readonly ITelriDorSession session;


        /// <summary>
        /// Keeps the session, used only for its TenantId, and the dog service that runs the three
        /// validations in CheckBillIndex.
        /// </summary>
        internal SubcontractQCDomainValidator(ITelriDorSession session, IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;
        }

        internal void CheckBill(DomainEntityContext<Bill_SubcontractQCBillEntityDto> context)
        {
            this.CheckBillIndex(context);
            this.CheckBillDetails(context);
        }

        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractQCBillEntityDto> context)
        {
            IDbContext db = context.dbContext;
            var bill = context.Entity;
            var dogResult = dog.ValidateDogInfo(db);

            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            dogResult = dog.ValidateToken(db);

            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            // The account check is run against the master database name from
            // ConnectionUtils.GetFxMasterDBName, not the current bill database.
            dogResult = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);

            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            var commonValidator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(context.dbContext);

            commonValidator.CheckAccountActived(session.TenantId);

            // When IfBillCode is false, CheckBillCode is used; any other setting uses
            // CheckBillCodeWithConfirm. Both receive BillType cast to
            // TelriDor.Web.Models.BillType.
            if (UserConfigSetting.IfBillCode == false)
            {
                commonValidator.CheckBillCode((TelriDor.Web.Models.BillType)bill.BillType, bill.BillCode, bill.BillNumberId);
            }
            else
            {
                commonValidator.CheckBillCodeWithConfirm((TelriDor.Web.Models.BillType)bill.BillType, bill.BillCode, bill.BillNumberId);
            }
        }
        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractQCBillEntityDto> context)
        {

        }
    }
}
