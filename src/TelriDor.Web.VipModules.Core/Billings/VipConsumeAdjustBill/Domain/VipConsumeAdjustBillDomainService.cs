/*
 * Saves a member consumption adjustment bill through the Gp_DealAdjust stored procedure. Save
 * opens a new database context from the factory and keeps it in the IDbContext property. It hands
 * that context to a new validator, whose checks run before the transaction starts and outside the
 * try. A BillHandleResultException from validation therefore leaves Save uncaught. The procedure
 * then runs in a transaction with the entity's fields plus fixed type codes. Its output @ID
 * decides between a rollback with a mapped error message and a commit, followed by optional seed
 * recording.
 */
using System;
using JalviTec.ORM;

using Galbenia.Dependency;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Core.Common.Domain;
using TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Validation;

namespace TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain
{
    /// <summary>
    /// 会员调账单领域服务
    /// </summary>
    public class VipConsumeAdjustBillDomainService : IVipConsumeAdjustBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        ///  数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 会员折扣调整单实体
        /// </summary>
        protected VipConsumeAdjustBillEntity VipConsumeAdjustBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 公共领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

       
        /// <summary>
        /// 会员折扣调整单领域验证器
        /// </summary>
        protected IVipConsumeAdjustBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志接口
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion
        /// <summary>
        ///构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库上下文工厂</param>
        public VipConsumeAdjustBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // The factory is the only constructor dependency; the context, validator and BaseUtil
            // are created anew inside each Save call and overwrite the previous ones.
            this.DbContextFacotry = dbContextFacotry;
        }


        /// <summary>
        /// 保存
        /// </summary>
        public BillHandleResult Save(VipConsumeAdjustBillEntity entity)
        {
            // A null entity is rejected before any database context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The using block disposes the context on every exit, including the early error return
            // and rethrown exceptions; the same object is kept in IDbContext so the validator,
            // BaseUtil and the catch blocks all reach it.
            using (var dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                //创建验证器
                this.Validator = new VipConsumeAdjustBillDomainValidator(this.IDbContext, entity);
                //保存前验证
                this.Validator.ValidationBeforeSave();
                // The transaction begins only after validation has passed.
                this.IDbContext.BeginTransaction();
                // BaseUtil is built on the same context, so the later SaveSeed call runs against
                // it.
                this.BaseUtil = new BaseDomainService(this.IDbContext);
                try
                {
                    // Parameter names must match what Gp_DealAdjust expects; the procedure is
                    // shared with the credits adjustment bill, and @ntype with @billtype tell the
                    // two apart.
                    var sqlParameters = new SqlDbParameters();

                    // @Checke receives the logged-in session employee, not the entity's Maker or
                    // Eid.
                    sqlParameters.Add("@Checke",SessionManager.EID);
                    sqlParameters.Add("@BillCode", entity.BillCode);
                    sqlParameters.Add("@BillDate", entity.BillDate);
                    sqlParameters.Add("@EID", entity.Eid);
                    sqlParameters.Add("@CardNo", entity.CardNo);
                    sqlParameters.Add("@Increase", entity.Increase);
                    sqlParameters.Add("@Reduction", entity.Reduction);
                    sqlParameters.Add("@Total", entity.Total);
                    sqlParameters.Add("@Reason", entity.Reason);
                    // The entity's IsSend flag is passed through here, whereas the credits bill
                    // always sends 0.
                    sqlParameters.Add("@isSend", entity.IsSend);
                    sqlParameters.Add("@ntype", 1);//消费调整单 Ntype = 1
                    // 601 goes with @ntype 1 for this bill; the credits bill passes 2 and 602.
                    sqlParameters.Add("@billtype", 601);
                    sqlParameters.Add("@ImportType", entity.ImportType);
                    // Output parameter: the procedure writes a non-negative id on success or a
                    // negative code on failure.
                    sqlParameters.Add("@ID", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_DealAdjust", sqlParameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // Read only after Execute returns; despite its name it holds an int.
                    var newGuid = sqlParameters.Get<int>("@ID");
                    // A negative value rolls back and returns an error result instead of throwing;
                    // for example -2 yields the duplicate bill code message, while -1 or any code
                    // not listed keeps the generic save failure text.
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
                    // The bill is committed before the seed step below runs.
                    this.IDbContext.Commit();

                    // The seed is recorded only when the BillCodeCreateTime setting is exactly the
                    // string "0"; it receives the new id, bill date and code under the consumption
                    // adjustment bill type.
                    if (Config.UserConfigSetting.BillCodeCreateTime == "0")
                    {
                        BaseUtil.SaveSeed(newGuid, entity.BillDate, BillType.VIP_XFTZ_VCHTYPE, entity.BillCode);
                    }
                }
                catch (BillHandleResultException re)
                {
                    // A BillHandleResultException thrown inside the try is rolled back and turned
                    // into a returned result, so callers see it the same way as the procedure's
                    // error codes.
                    this.IDbContext.Rollback();
                    return re.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception rolls back and is rethrown to the caller.
                    this.IDbContext.Rollback();
                    throw ex;
                }
                // Reached only after a non-negative @ID and a commit; the message embeds the
                // entity's bill code.
                return new BillHandleResult() { Type = MsgType.WithOk, Message = "编号为：" + entity.BillCode + "的单据保存成功！" };
            }
        }
    }

    /// <summary>
    /// 会员调账单实体
    /// </summary>
    public class VipConsumeAdjustBillEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public VipConsumeAdjustBillEntity()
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
        /// 会员卡号
        /// </summary>
        /// <returns></returns>
        public string CardNo { get; set; }
	
        /// <summary>
        /// 批量导入标识
        /// </summary>
        /// <returns></returns>
        public int ImportType { get; set; }
        #endregion
    }
}
