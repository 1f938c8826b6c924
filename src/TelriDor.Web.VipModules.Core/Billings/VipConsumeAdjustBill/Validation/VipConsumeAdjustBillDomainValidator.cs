/*
 * Checks a consumption adjustment bill against the database before it is saved.
 * ValidationBeforeSave runs three queries in order on the context and transaction it was given.
 * They check that the card code exists, that the handler is an undeleted employee with SonNum 0,
 * and that the card is undeleted with an end date on or after the bill date. The first failing
 * check throws a BillHandleResultException carrying an error result, so the later checks do not
 * run.
 */
using System;

using JalviTec.ORM;
using TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.VipModules.Core.Common.Validation;


namespace TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Validation
{
    /// <summary>
    /// 会员系数维护单验证器
    /// </summary>
    public class VipConsumeAdjustBillDomainValidator : IVipConsumeAdjustBillDomainValidator
    {

        /// <summary>
        ///  数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 会员系数维护单实体
        /// </summary>
        protected VipConsumeAdjustBillEntity VipConsumeAdjustBillEntity { get; set; }

        /// <summary>
        /// 领域验证通用类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 会员系数维护单验证器
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="vipConsumeAdjustBillEntity">会员系数维护单实体</param>
        public VipConsumeAdjustBillDomainValidator(IDbContext dbContext,VipConsumeAdjustBillEntity vipConsumeAdjustBillEntity)
        {
            // The context comes from the caller, which also disposes it; every query here passes
            // its current Transaction.
            this.IDbContext = dbContext;
            this.VipConsumeAdjustBillEntity = vipConsumeAdjustBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 保存前的验证
        /// </summary>
        public void ValidationBeforeSave()
        {
            //验证会员卡是否存在   
            var vipCardExistsperson = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bas_VipCard WHERE VipCardCode = @cardno", 
                new { cardno = this.VipConsumeAdjustBillEntity.CardNo },this.IDbContext.Transaction);
            // Null means no row matched the card code, whatever its deleted state.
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
                new { EID = this.VipConsumeAdjustBillEntity.Eid },this.IDbContext.Transaction);
            // Rejects handler ids that do not exist, are deleted, or have SonNum other than 0.
            if (existsperson == null)
            {
                 throw new BillHandleResultException(new BillHandleResult()
                 {
                    Type = MsgType.WithError,
                    Message = "经手人不正确！"
                });
             }


            //验证日期
            object cardexistsperson = this.IDbContext.QueryFirstOrDefault(@"SELECT ID FROM dbo.Bas_VipCard 
            WHERE VipCardCode=@cardno AND Deleted='0' AND EndDate>=@billdate",
             new {
                 cardno=this.VipConsumeAdjustBillEntity.CardNo,
                 billdate=this.VipConsumeAdjustBillEntity.BillDate
             }, this.IDbContext.Transaction);

            // The first check has already confirmed the card code exists, so a null here means the
            // card is deleted or its EndDate is earlier than the bill date.
            if (cardexistsperson == null)
            {
                throw new BillHandleResultException(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "单据日期不能大于会员卡的有效期！"
                });
            }


        }

    }

}
