/*
 * Checks a credits adjustment bill before it is saved, using the context and transaction supplied
 * by the domain service. ValidationBeforeSave checks only two things, in order: that the card code
 * exists, and that the handler is an undeleted employee with SonNum 0. There is no card expiry or
 * deleted-card check as in the consumption bill validator. The first failure throws a
 * BillHandleResultException with an error result, so the handler check is skipped when the card
 * check fails.
 */
using System;

using JalviTec.ORM;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.VipModules.Core.Common.Validation;


namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Validation
{
    /// <summary>
    /// 会员调账单验证器
    /// </summary>
    public class VipCreditsAdjustBillDomainValidator : IVipCreditsAdjustBillDomainValidator
    {

        /// <summary>
        ///  数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 会员调账单实体
        /// </summary>
        protected VipCreditsAdjustBillEntity VipCreditsAdjustBillEntity { get; set; }

        /// <summary>
        /// 领域验证通用类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 会员调账单验证器
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="VipCreditsAdjustBillEntity">会员调账单实体</param>
        public VipCreditsAdjustBillDomainValidator(IDbContext dbContext,VipCreditsAdjustBillEntity VipCreditsAdjustBillEntity)
        {
            // The caller owns and disposes this context; its current Transaction is passed to each
            // query.
            this.IDbContext = dbContext;
            this.VipCreditsAdjustBillEntity = VipCreditsAdjustBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 保存前的验证
        /// </summary>
        public void ValidationBeforeSave()
        {
            //验证会员卡是否存在   
            var vipCardExistsperson = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bas_VipCard WHERE VipCardCode = @cardno", 
                new { cardno = this.VipCreditsAdjustBillEntity.CardNo },this.IDbContext.Transaction);
            // Null means no card row matched CardNo, whether or not the card is deleted or
            // expired.
            if (vipCardExistsperson == null)
            {
                 throw new BillHandleResultException(new BillHandleResult()
                 {
                    Type = MsgType.WithError,
                    Message = "请录入正确的卡号！"
                });
             }

            //验证经手人是否存在   
            var existsperson = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_Employee WHERE EID = @EID AND SonNum = 0 AND Deleted = 0", 
                new { EID = this.VipCreditsAdjustBillEntity.Eid },this.IDbContext.Transaction);
            // Null means the handler id does not exist, is deleted, or has SonNum other than 0.
            if (existsperson == null)
            {
                 throw new BillHandleResultException(new BillHandleResult()
                 {
                    Type = MsgType.WithError,
                    Message = "经手人不正确！"
                });
             }


        }

    }

}
