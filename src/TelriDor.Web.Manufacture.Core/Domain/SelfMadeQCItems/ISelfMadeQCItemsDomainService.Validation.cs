/*
 * Validates a report header before anything is written. It runs three service checks through the
 * dog service, then the account, bill code and bill date checks of CommonDomainValidator. Each
 * service check raises BillHandleResultException when its result code is not "SUCCESS". The domain
 * service calls CheckBill before saving, so a failure here stops the save with the returned
 * message.
 */
using System.ComponentModel.DataAnnotations;
using Galbenia;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using AutoMapper;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems
{
    internal class SelfMadeQCItemsDomainValidator
    {
        private readonly IDogsAppService dog;
        private readonly ITelriDorSession session;
        internal SelfMadeQCItemsDomainValidator(ITelriDorSession session, IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;
        }

        /// <summary>
        /// Runs the header checks first and the detail checks second. Any exception passes straight
        /// up to Save.
        /// </summary>
        internal void CheckBill(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> context)
        {
            CheckBillIndex(context);
            CheckBillDetails(context);
        }

        #region 私有

        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> context)
        {
            var dbContext = context.dbContext;
            var billIndex = context.Entity;

            //默认的校验，加密狗、token、账套错误后续不会执行，如有自定义需求可以自定义
            ResultInfo dog_result = dog.ValidateDogInfo(dbContext);
            // Each result is tested right after its call, so a failing check stops the ones that
            // follow it.
            BillHandleResultException.ThrowError(dog_result.Code != "SUCCESS", dog_result.Msg);

            dog_result = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(dog_result.Code != "SUCCESS", dog_result.Msg);

            // The account check also gets the master database name from
            // ConnectionUtils.GetFxMasterDBName.
            dog_result = dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(dog_result.Code != "SUCCESS", dog_result.Msg);


            //默认的单据校验，按设置参数校验

            CommonDomainValidator commonValidator = new CommonDomainValidator(context.dbContext);

            commonValidator.CheckValidateAccount();
            // UserConfigSetting.IfBillCode chooses which code check runs. Both receive the bill's
            // type, code and BillNumberId.
            if (UserConfigSetting.IfBillCode == false)
                commonValidator.CheckBillCode((BillType)billIndex.BillType, billIndex.BillCode, billIndex.BillNumberId);
            else
                commonValidator.CheckBillCodeWithConfirm((BillType)billIndex.BillType, billIndex.BillCode, billIndex.BillNumberId);
            // The date is passed as ToShortDateString text, so its format follows the current
            // culture. Draft and SID are passed along with it.
            commonValidator.CheckBillDateWhenStypeIndependentOpen(billIndex.SID, false, billIndex.BillDate.ToShortDateString(), billIndex.Draft, (BillType)billIndex.BillType);
        }
        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeQCItemsBillEntity> context)
        {
        }
        #endregion

    }
}
