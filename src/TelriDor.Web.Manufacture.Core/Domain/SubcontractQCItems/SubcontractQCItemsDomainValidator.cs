/*
 * Checks a subcontract quality-check report before it is saved and throws a
 * BillHandleResultException on the first failed check, so the caller writes nothing. CheckBill
 * runs the header checks and then the detail checks. The header checks first run three dog-service
 * validations, each requiring the code "SUCCESS", and then the common account, bill-code and
 * bill-date checks.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;


namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems
{
    /// <summary>
    /// 单据保存验证类
    /// </summary>
    internal class SubcontractQCItemsDomainValidator
    {
        private readonly TelriDor.Web.Core.Dogs.IDogsAppService dog;
        private readonly ITelriDorSession session;


        internal SubcontractQCItemsDomainValidator(ITelriDorSession session, TelriDor.Web.Core.Dogs.IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;
        }

        internal void CheckBill(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> context)
        {
            CheckBillIndex(context);
            CheckBillDetails(context);

        }
        #region 表头信息
        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> context)
        {

            var dbContext = context.dbContext;

            var index = context.Entity;

            #region 狗验证
            // The three checks run in order, and the first one whose Code is not "SUCCESS" throws
            // with its Msg, so the later checks are skipped.
            var resultInfo = dog.ValidateDogInfo(dbContext);

            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            resultInfo = dog.ValidateToken(dbContext);

            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            var currentAccSetName = DbConnection.ConnectionUtils.GetFxMasterDBName;

            resultInfo = dog.ValidateAccount(dbContext, currentAccSetName);

            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);
            #endregion

            //基本校验
            CommonDomainValidator validator = new CommonDomainValidator(context.dbContext);
            validator.CheckValidateAccount();
            // The IfBillCode setting chooses the confirming variant of the bill-code check instead
            // of the plain one.
            if (!UserConfigSetting.IfBillCode)
            {
                validator.CheckBillCode((BillType)index.BillType, index.BillCode, index.BillNumberId);
            }
            else
            {
                validator.CheckBillCodeWithConfirm((BillType)index.BillType, index.BillCode, index.BillNumberId);
            }
            // This runs before the save sets Draft to true, so it sees the Draft value the caller
            // sent. The date is passed in as a short date string.
            validator.CheckBillDateWhenStypeIndependentOpen(index.SID, false, index.BillDate.ToShortDateString(), index.Draft, (BillType)index.BillType);
        }
        #endregion

        #region 表身信息
        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractQCItemsBillEntity> context)
        {
        }
        #endregion
    }
}
