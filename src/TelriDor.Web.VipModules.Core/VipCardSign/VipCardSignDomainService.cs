/*
 * Saves VIP cards through the Gp_nInsertVipCardSign stored procedure, either one card or a
 * comma-separated batch, inside a database transaction. Each public method creates a context from
 * the factory, stores it in the shared IDbContext property, begins a transaction and then calls
 * the private Save, which relies on that context and transaction being set. Save turns the
 * procedure's @ID output into an ok or error result. The batch method rolls back every card when
 * any one fails, while the single-card method commits whatever result Save returns and converts
 * exceptions into a fixed message.
 */
using System;
using System.Data;
using Galbenia.Dependency;
using TelriDor.DbConnection;

namespace TelriDor.Web.VipModules.Core.VipCardSign
{
    using TelriDor.Web.VipModules.Core.VipCardSign.Entity;

    public class VipCardSignDomainService : IVipCardSignDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by each public method's using block and disposed when that block ends; Save reads
        /// it, so Save must only run inside such a block.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;

        protected IDbContextFactory DbContextFacotry { get; }

        public VipCardSignDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 批量生成会员卡
        /// </summary>
        /// <param name="data">会员卡信息实体</param>
        public VipCardSaveOutEntity SaveVipCardSignBatch(VipCardSaveEntity data)
        {
            // A null entity is rejected with an exception, while an empty card list comes back as
            // an error result instead.
            if (data == null)
                throw new NullReferenceException("data");
            VipCardSaveOutEntity message = new VipCardSaveOutEntity();
            if (string.IsNullOrEmpty(data.VipCardArr) || data.VipCardArr.Length == 0)
            {
                message = VipCardSaveOutEntity.Result("批量会员卡卡号为空！", "error");
                return message;
            }
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // Codes are split on commas as they are, without trimming; "A01,A02" runs Save
                    // twice on the same entity.
                    var arr = data.VipCardArr.Split(',');
                    foreach (var item in arr)
                    {
                        // The shared entity is changed in place so Save sees the current code.
                        // After the loop it keeps the last code, and the catch below uses it to
                        // name the card that threw.
                        data.VipCardCode = item;
                        message = Save(data);
                        if (message.Code.ToLower() != "ok")
                        {
                            // One rejected card undoes every card saved earlier in this batch,
                            // since all of them ran in the same transaction.
                            this.IDbContext.Rollback();
                            message.Message = "会员卡【" + item + "】生成错误：" + message.Message;
                            return message;
                        }
                    }
                    this.IDbContext.Commit();                    
                }
                catch (Exception er)
                {
                    this.IDbContext.Rollback();
                    message.Code = "error";
                    message.Message = "会员卡【" + data.VipCardCode + "】生成错误：" + er.Message;
                    return message;
                }
                // On success this is the last card's ok result, not a summary of the batch.
                return message;
            }
        }
        /// <summary>
        /// 保存会员卡
        /// </summary>
        /// <param name="vipcard"></param>
        public VipCardSaveOutEntity SaveVipCard(VipCardSaveEntity vipcard)
        {
            if (vipcard == null)
                throw new NullReferenceException("vipcard");

            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // Commit runs even when Save reports a duplicate code or a negative balance as
                    // an error result, so the caller must check Code.
                    VipCardSaveOutEntity message = Save(vipcard);
                    this.IDbContext.Commit();
                    return message;
                }
                catch(Exception ex)
                {
                    // The real exception is only logged; the transaction is rolled back and the
                    // caller receives a fixed message.
                    this.Logger.Log(LogLevel.Error, ex.Message,ex);
                    this.IDbContext.Rollback();
                    throw new Exception("保存会员卡信息出错，请确认后重试！");
                }
            }
        }
        /// <summary>
        /// Uses IDbContext and its Transaction, so it must be called inside a public method's using
        /// block after BeginTransaction.
        /// </summary>
        private VipCardSaveOutEntity Save(VipCardSaveEntity vipcard)
        {
            var dbParameter = new SqlDbParameters();
            var action = string.Empty;
            // The action sent is derived from KeyWord: "-1" gives Add, and "125" gives Modify.
            action = vipcard.KeyWord == "-1" ? "Add" : "Modify";
            // The operator is taken from the current session's EID, not from the entity.
            dbParameter.Add("@OperatorID", SessionManager.EID);
            dbParameter.Add("@Action", action);
            dbParameter.Add("@VipCardId", vipcard.KeyWord);
            dbParameter.Add("@VipCardCode", vipcard.VipCardCode);
            dbParameter.Add("@Bname", vipcard.Bname);
            dbParameter.Add("@pycode", vipcard.Pycode);
            dbParameter.Add("@CreateDate", vipcard.CreateDate);
            dbParameter.Add("@EndDate", vipcard.EndDate);
            dbParameter.Add("@EId", vipcard.EId);
            dbParameter.Add("@Cardset", vipcard.VipCardTypeid);
            dbParameter.Add("@Bsex", vipcard.Bsex);
            // A missing birthday is sent as 1980-01-01.
            dbParameter.Add("@Bbirthday", vipcard.Bbirthday == null ? "1980-01-01" : vipcard.Bbirthday.ToString());
            dbParameter.Add("@Btel", vipcard.Btel);
            dbParameter.Add("@Baddr", vipcard.Baddr);
            dbParameter.Add("@Bpostcode", vipcard.Bpostcode);
            dbParameter.Add("@Btrade", vipcard.Btrade);
            dbParameter.Add("@BIDcard", vipcard.BIDcard);
            dbParameter.Add("@VipStatus", vipcard.VipStatus);
            dbParameter.Add("@Comment", vipcard.Comment);
            dbParameter.Add("@BeginMoney", vipcard.BeginMoney);
            dbParameter.Add("@BeginCent", vipcard.BeginCent);
            // The stored-value flag is sent as the string "1" or "0".
            dbParameter.Add("@IsCz", (vipcard.IsValueCard ? "1" : "0"));
            dbParameter.Add("@IniChargeMoney", vipcard.IniChargeMoney);
            dbParameter.Add("@BID", vipcard.BID);
            dbParameter.Add("@BalanceChargeMoney", vipcard.BalanceChargeMoney);
            dbParameter.Add("@SID", vipcard.SID);
            dbParameter.Add("@IsApplyAllStype", vipcard.IsApplyAllStype);
            dbParameter.Add("@IsApplyAllPOS", vipcard.IsApplyAllPos);
            dbParameter.Add("@cardpassword", vipcard.Cardpassword);
            // Output parameter that the procedure fills with a result id or a negative status.
            dbParameter.Add("@ID", 0, DbType.Int32, ParameterDirection.Output);
            this.IDbContext.Execute("Gp_nInsertVipCardSign", dbParameter, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            var id = dbParameter.Get<int>("@ID");
            // -1, -3 and -4 map to a duplicate code, a negative stored-value balance and a
            // negative points balance. Any other value, such as 57, counts as success.
            if (id == -1)
            {
                return new VipCardSaveOutEntity() { Code = "error", Message = "卡号重复！" };
            }
            else if (id == -3)
            {
                return new VipCardSaveOutEntity() { Code = "error", Message = "修改期初储值金额后，会造成储值余额为负数，不能保存，请确认后再试！" };
            }
            else if (id == -4)
            {
                return new VipCardSaveOutEntity() { Code = "error", Message = "修改初始积分后会造成积分余额为负数，不允许保存，请确认后再试！" };
            }
            return new VipCardSaveOutEntity() { Code = "ok", Message = "保存成功！" };
        }
    }
}
