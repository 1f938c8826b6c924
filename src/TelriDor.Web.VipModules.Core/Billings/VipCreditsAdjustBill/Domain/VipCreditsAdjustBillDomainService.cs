/*
 * Saves a member credits adjustment bill through the same Gp_DealAdjust stored procedure as the
 * consumption bill. Save opens a new context from the factory, stores it in IDbContext and
 * validates the entity before beginning a transaction. A validation BillHandleResultException is
 * raised outside the try and so leaves Save uncaught. Inside the transaction the procedure
 * receives the entity's fields with @isSend fixed at 0 and the credits type codes. A negative @ID
 * rolls back and returns a mapped error. Otherwise the bill is committed and a seed may be
 * recorded under the credits bill type.
 */
using System;
using JalviTec.ORM;

using Galbenia.Dependency;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Core.Common.Domain;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Domain
{
    /// <summary>
    /// 会员调账单领域服务
    /// </summary>
    public class VipCreditsAdjustBillDomainService : IVipCreditsAdjustBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        ///  数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 会员调账单实体
        /// </summary>
        protected VipCreditsAdjustBillEntity VipCreditsAdjustBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 公共领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 会员调账单领域验证器
        /// </summary>
        protected IVipCreditsAdjustBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志接口
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion
        /// <summary>
        ///构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库上下文工厂</param>
        public VipCreditsAdjustBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected; each Save call creates and overwrites the context,
            // validator and BaseUtil properties.
            this.DbContextFacotry = dbContextFacotry;
        }

      
        /// <summary>
        /// 保存
        /// </summary>
        public BillHandleResult Save(VipCreditsAdjustBillEntity entity)
        {
            // A null entity is rejected before a context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The using block disposes the context on every path out, including the early return
            // and rethrow; IDbContext holds the same object for the validator and catch blocks.
            using (var dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                //创建验证器
                this.Validator = new VipCreditsAdjustBillDomainValidator(this.IDbContext, entity);
                //保存前验证
                this.Validator.ValidationBeforeSave();
                // The transaction begins only after ValidationBeforeSave has returned without
                // throwing.
                this.IDbContext.BeginTransaction();
                // BaseUtil shares this context, so SaveSeed below uses it.
                this.BaseUtil = new BaseDomainService(this.IDbContext);
                try
                {
                    // Parameter names must match Gp_DealAdjust; @ntype and @billtype separate this
                    // bill from the consumption bill sent to the same procedure.
                    var sqlParameters = new SqlDbParameters();

                    // @Checke is the logged-in session employee, not the entity's Maker or Eid.
                    sqlParameters.Add("@Checke",SessionManager.EID);
                    sqlParameters.Add("@BillCode", entity.BillCode);
                    sqlParameters.Add("@BillDate", entity.BillDate);
                    sqlParameters.Add("@EID", entity.Eid);
                    sqlParameters.Add("@CardNo", entity.CardNo);
                    sqlParameters.Add("@Increase", entity.Increase);
                    sqlParameters.Add("@Reduction", entity.Reduction);
                    sqlParameters.Add("@Total", entity.Total);
                    sqlParameters.Add("@Reason", entity.Reason);
                    // Always 0 here, so the entity's IsSend value is ignored for credits
                    // adjustments.
                    sqlParameters.Add("@isSend", 0);
                    sqlParameters.Add("@ntype",2);// 积分调整单 Ntype = 2
                    // 602 goes with @ntype 2; the consumption bill passes 1 and 601.
                    sqlParameters.Add("@billtype", 602);
                    // If the caller never set ImportType, the entity's default of -999 is what the
                    // procedure receives.
                    sqlParameters.Add("@ImportType", entity.ImportType);
                    // The procedure writes the new id here, or a negative code on failure.
                    sqlParameters.Add("@ID", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_DealAdjust", sqlParameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // Read after Execute returns; despite its name it is an int id.
                    var newGuid = sqlParameters.Get<int>("@ID");
                    // Any negative value rolls back and returns an error result; for example -5
                    // gives the cannot-post-before-opening message, while an unlisted value such
                    // as -1 keeps the generic failure text.
                    if (newGuid < 0)
                    {
                        this.IDbContext.Rollback();
                        string newmstr = "保存单据失败！";
                        if (newGuid == -5)
                        {
                            newmstr = "开账前不能过账！";
                        }
                        else if (newGuid == -4)
                        {
                            newmstr = "单据编号不能否为空！";
                        }
                        else if (newGuid == -3)
                        {
                            newmstr = "录单日期不能小于开帐日期！";
                        }
                        else if (newGuid == -2)
                        {
                            newmstr = "单据编号重复！";
                        }
                        return new BillHandleResult() { Type = MsgType.WithError, Message = newmstr };
                    }
                    // Committed before the seed step below runs.
                    this.IDbContext.Commit();

                    // The seed is recorded only when BillCodeCreateTime is exactly the string "0",
                    // using the new id, date and code under the credits adjustment bill type.
                    if (Config.UserConfigSetting.BillCodeCreateTime == "0")
                    {
                        BaseUtil.SaveSeed(newGuid, entity.BillDate, BillType.VIP_JFTZ_BILL, entity.BillCode);
                    }
                }
                catch (BillHandleResultException re)
                {
                    // A BillHandleResultException thrown inside the try is rolled back and
                    // returned as the result.
                    this.IDbContext.Rollback();
                    return re.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception rolls back and is rethrown to the caller.
                    this.IDbContext.Rollback();
                    throw ex;
                }
                // Reached only after a non-negative @ID and a commit; the message includes the
                // entity's bill code.
                return new BillHandleResult() { Type = MsgType.WithOk, Message = "编号为：" + entity.BillCode + "的单据保存成功！" };
            }
        }
    }

    /// <summary>
    /// 会员调账单实体
    /// </summary>
    public class VipCreditsAdjustBillEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public VipCreditsAdjustBillEntity()
        {


        }


        #region 属性

        /// <summary>
        /// 单据编号
        /// </summary>
        /// <returns></returns>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }


        /// <summary>
        /// 经手人
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 增加
        /// </summary>
        /// <returns></returns>
        public string Increase { get; set; }

        /// <summary>
        /// 减少
        /// </summary>
        /// <returns></returns>
        public string Reduction { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }
	
         /// <summary>
        /// 录单人
        /// </summary>
        public int Maker { get; set; } = TelriDor.Web.SessionManager.EID;

         /// <summary>
        /// 是否短信提示
        /// </summary>
        public int IsSend { get; set; }

         /// <summary>
        /// 类型
        /// </summary>
        public int Ntype { get; set; }
	
         /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; }

         /// <summary>
        /// 新会员卡号
        /// </summary>
        /// <returns></returns>
        public string CardNo { get; set; }

        /// <summary>
        /// 原会员卡号
        /// </summary>
        /// <returns></returns>
        public string TCardNo { get; set; }

        /// <summary>
        /// 批量导入标识
        /// </summary>
        /// <returns></returns>
        public int ImportType { get; set; } = -999;

        #endregion
    }
}
