/*
 * Validates a subcontract material-issue bill inside the saving context before anything is
 * written, with each failed check surfacing as an exception. CheckBill runs the header checks
 * first and then the detail checks.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend
{
    /// <summary>
    /// 加工-委外领料：数据验证服务
    /// </summary>
    class SubcontractPQSendDomainValidator
    {
        private readonly ITelriDorSession session;
        private readonly IDogsAppService dog;
        internal SubcontractPQSendDomainValidator(ITelriDorSession session, IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;
        }

        internal void CheckBill(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> context)
        {
            this.CheckBillIndex(context);
            this.CheckBillDetails(context);
        }

        #region 验证单据
        /// <summary>
        /// 验证单据主表。
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> context)
        {
            var dbContext = context.dbContext;
            var dto = context.Entity;
            // The three dog checks run in sequence, and each result whose Code is not SUCCESS is
            // passed to ThrowError along with its Msg, so a later check runs only after the
            // earlier ones pass.
            var result = dog.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            //基础信息
            var domainValidator = new CommonDomainValidator(context.dbContext);
            // The account status is checked for the tenant of the current session, not for any
            // value on the bill.
            domainValidator.CheckAccountActived(session.TenantId);
            // The IfBillCode setting chooses between two bill-code checks, and both receive the
            // bill's type, code and BillNumberId.
            if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
            {
                domainValidator.CheckBillCode(dto.BillType.ToBillType(), dto.BillCode, dto.BillNumberId);
            }
            else
            {
                domainValidator.CheckBillCodeWithConfirm(dto.BillType.ToBillType(), dto.BillCode, dto.BillNumberId);
            }
        }
        /// <summary>
        /// 验证单据详细数据
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractPQSendBillEntityDto> context)
        {

        }
        #endregion
    }
}
