/*
 * Checks a VIP credits adjustment bill against the database before it is saved. It stops at the
 * first failed check by throwing a BillHandleResultException that carries an error-type result and
 * a user message. The checks run in a fixed order inside the context's current transaction: the
 * card code exists, the handler employee exists, the bill date is not after the card's EndDate,
 * and then the card's Deleted status. The constructor stores the context and entity, so
 * ValidationBeforeSave reads them without taking arguments.
 */
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Domain;
using TelriDor.Web.VipModules.Core.Common.Validation;


namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Validation
{
    public class VipCreditsAdjustBillDomainValidator : IVipCreditsAdjustBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected VipCreditsAdjustBillEntity VipCreditsAdjustBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }
        public VipCreditsAdjustBillDomainValidator(IDbContext dbContext, VipCreditsAdjustBillEntity vipCreditsAdjustBillEntity)
        {
            IDbContext = dbContext;
            VipCreditsAdjustBillEntity = vipCreditsAdjustBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        public void ValidationBeforeSave()
        {
            // TOP 1 1 only tests whether a row exists, so a null result means no card has this
            // code.
            dynamic cardnoCheck = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bas_VipCard WHERE VipCardCode = @cardno",
           new { cardno = VipCreditsAdjustBillEntity.CardNo }, IDbContext.Transaction);
            if (cardnoCheck == null)
            {
                throw new BillHandleResultException(new BillHandleResult() { Type = MsgType.WithError, Message = "请录入正确的卡号！" });
            }
            // The employee must match with SonNum = 0 and Deleted = 0, so an employee row that
            // fails either filter counts as missing.
            dynamic empCheck = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_Employee WHERE EID = @EID AND SonNum = 0 AND Deleted = 0",
      new { EID = VipCreditsAdjustBillEntity.Eid }, IDbContext.Transaction);
            if (empCheck == null)
            {
                throw new BillHandleResultException(new BillHandleResult() { Type = MsgType.WithError, Message = "经手人不正确！" });
            }

            //单据日期不能大于会员卡的有效期
            dynamic validDatedr = IDbContext.QueryFirstOrDefault($"SELECT ID FROM dbo.Bas_VipCard WHERE VipCardCode=@cardno AND EndDate>=@billdate",
            new { cardno = VipCreditsAdjustBillEntity.CardNo, billdate = VipCreditsAdjustBillEntity.BillDate }, IDbContext.Transaction);
            // A row comes back only when the card's EndDate is on or after BillDate. For example,
            // EndDate 2024-06-30 with a BillDate of 2024-07-01 returns null and is rejected.
            if (validDatedr == null)
            {
                throw new BillHandleResultException(new BillHandleResult() { Type = MsgType.WithError, Message = "单据日期不能大于会员卡的有效期！" });
            }

            // This looks the card up by the ID that the date check returned, so it reads the same
            // card row that passed that check.
            dynamic deleted = IDbContext.QueryFirstOrDefault("select b.Deleted from Bas_VipCard b where b.ID=@id",
           new { id = validDatedr.ID }, IDbContext.Transaction);
            // Deleted values 3 and 2 each reject the bill with their own message. Any other value
            // passes, and the method returns without error.
            if (deleted.Deleted == 3)
            {
                throw new BillHandleResultException(new BillHandleResult() { Type = MsgType.WithError, Message = "该会员卡已被挂失！" });
            }
            if (deleted.Deleted == 2)
            {

                throw new BillHandleResultException(new BillHandleResult() { Type = MsgType.WithError, Message = "该会员卡已被停用！" });
            }
        }
    }
}
