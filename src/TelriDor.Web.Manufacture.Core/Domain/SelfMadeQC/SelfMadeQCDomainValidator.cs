/*
 * Validates a self-made QC bill before it is handled. CheckBill runs the header checks first and
 * the detail checks after them. The header checks go through the dog service (dog info, token,
 * account), then account activation, then the bill code. Each failing step throws, so the later
 * checks never run.
 */
using System.Transactions;

using TelriDor;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Repository;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC
{
    internal class SelfMadeQCDomainValidator
    {
        private readonly IDogsAppService dog;
        private readonly ITelriDorSession session;
        internal SelfMadeQCDomainValidator(ITelriDorSession session, IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;
        }

        internal void CheckBill(DomainEntityContext<Bill_SelfMadeQCBillEntity> context)
        {
            //单据索引检查。加密狗和账户检查  单据号检查
            this.CheckBillIndex(context);
            //单据明细表检查
            this.CheckBillDetails(context);
        }

        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeQCBillEntity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SelfMadeQCBillEntity model = context.Entity;
            ResultInfo result;

            // A result passes only when Code is exactly "SUCCESS". Any other code throws with that
            // result's Msg.
            result = dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateToken(db);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            // The account is validated against the master database name from ConnectionUtils, not
            // against the bill's own database.
            result = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            CommonDomainValidator validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(session.TenantId);
            // The IfBillCode setting picks between CheckBillCode and CheckBillCodeWithConfirm.
            // Both receive the int BillType cast to BillType, plus the bill code and BillNumberId.
            if (!UserConfigSetting.IfBillCode)
            {
                validator.CheckBillCode((BillType)model.BillType, model.BillCode, model.BillNumberId);
            }
            else
            {
                validator.CheckBillCodeWithConfirm((BillType)model.BillType, model.BillCode, model.BillNumberId);
            }
        }
        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeQCBillEntity> context)
        {
        }
    }
}
