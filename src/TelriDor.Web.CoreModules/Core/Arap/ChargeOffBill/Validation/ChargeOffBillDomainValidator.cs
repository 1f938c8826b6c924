/*
 * Checks a charge-off bill entity before it is saved and throws BillHandleResultException at the
 * first rule it breaks. ProcessValidation runs the header checks first: the account, then
 * bill-code duplication as the user config and the draft flag decide. Next it checks the outgoing
 * and the incoming detail rows, and last it runs a database recheck of the header. Each detail row
 * must keep its settled amount within its unsettled amount, sign for sign, and must not come from
 * a source bill that has been red-reversed. All queries share one IDbContext and its current
 * Transaction, and the shared CommonDomainValidator is built on that same context.
 */
using System;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Validation
{
    public class ChargeOffBillDomainValidator : IChargeOffBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected ChargeOffBillEntity ChargeOffBillEntity { get; set; }
        /// <summary>
        /// Built in the constructor from the same context as IDbContext, so its checks run inside
        /// the same transaction.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public ChargeOffBillDomainValidator(IDbContext dbContext, ChargeOffBillEntity chargeOffBillEntity)
        {
            this.IDbContext = dbContext;
            this.ChargeOffBillEntity = chargeOffBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Runs header, detail, end and database checks in that order, so a throw in an earlier
        /// step skips the later ones.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);

            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// The account check always runs. If duplicate bill codes are allowed, nothing else is
        /// checked. Otherwise, when BillCodeCreateTime is "2" and the bill is a draft, the code
        /// check is skipped here. For example, a draft with AlertBillCodeRepeat false and
        /// BillCodeCreateTime "1" goes to CheckBillCodeWithAuto.
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            this.ValidatorUtil.CheckValidateAccount();
			
		    if(!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {				
				if(TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && ChargeOffBillEntity.Draft)
				{
					
				}			
				else
				{	
					// This reduces to AlertBillCodeRepeat or not Draft, so a non-draft bill always
					// gets a code check and IfBillCode picks the plain or the confirming variant.
					if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && ChargeOffBillEntity.Draft) || !ChargeOffBillEntity.Draft)
					{
						if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
						{
							this.ValidatorUtil.CheckBillCode(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
						}
						else
						{
							this.ValidatorUtil.CheckBillCodeWithConfirm(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
						}

					}
					else if(!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && ChargeOffBillEntity.Draft)
					{
						this.ValidatorUtil.CheckBillCodeWithAuto(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
					}
				}
            }
        }

        /// <summary>
        /// Checks the outgoing rows in Detailsout before the incoming rows in Detailsin.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckOrderOut();
            this.CheckOrderIn();
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
          
        }

        /// <summary>
        /// Passes the bill date, type, SID and IsIni, plus the fixed value -999, to the shared
        /// validator.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            //保存之前通过数据库进行复核
            this.ValidatorUtil.BeforeSaveIndexValidate(ChargeOffBillEntity.BillDate, ChargeOffBillEntity.BillType, ChargeOffBillEntity.SID,
                ChargeOffBillEntity.IsIni, -999);
        }

        /// <summary>
        /// Runs the confirming code check when BillCodeCreateTime is "2" and repeats are not
        /// allowed, the same setting under which CheckBillIndex skips drafts.
        /// </summary>
        public void PassProcessValidation()
        {
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                this.ValidatorUtil.CheckBillCodeWithConfirm(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Applies the amount rules and the red-reversal check to each outgoing row, in row order.
        /// </summary>
        private void CheckOrderOut()
        {
            foreach (ChargeOffBillDetailEntity detail in ChargeOffBillEntity.Detailsout)
            {
                // The signs must match and the settled amount must not exceed the unsettled
                // amount. With unsettled 100, settled 120 or 0 throws. With unsettled -50, settled
                // 10 or -60 throws, and -30 passes. A row with unsettled 0 always throws, because
                // any settled value is either above 0 or at most 0.
                if (detail.UnnCompleteTotal >= 0 && detail.NChargeOffTotal > detail.UnnCompleteTotal)
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", detail.__RowIndex + 1, string.Empty));
                else if (detail.UnnCompleteTotal >= 0 && detail.NChargeOffTotal <= 0)
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", detail.__RowIndex + 1, string.Empty));
                else if (detail.UnnCompleteTotal < 0 && detail.NChargeOffTotal >= 0)
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", detail.__RowIndex + 1, string.Empty));
                else if (detail.UnnCompleteTotal < 0 && detail.NChargeOffTotal < decimal.Zero && Math.Abs(detail.NChargeOffTotal) > Math.Abs(detail.UnnCompleteTotal))
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", detail.__RowIndex + 1, string.Empty));

                //检查明细所在单据是否已经被红冲
                if (detail.BillNumberID != -1)
                {
                    try
                    {
                        // Finds which index table holds bills of the row's source bill type.
                        var tableName = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = detail.FromBillType }, this.IDbContext.Transaction);
                        // The table name comes from the lookup, so it is formatted into the SQL
                        // text rather than bound as a parameter.
                        string Sql = string.Format("SELECT TOP 1 1 FROM {0} WHERE RedWord!=0 and billnumberid=@BILLNUMBERID", tableName.Indextable);
                        var count = this.IDbContext.QueryFirstOrDefault(Sql, new { BILLNUMBERID = detail.FromBillNumberID }, this.IDbContext.Transaction);
                        // Any returned row means the source bill has a nonzero RedWord. The
                        // message uses a 1-based row number.
                        if (count != null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行单据已经被红冲，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same amount rules and red-reversal check to each incoming row, using
        /// ChargeOffBillDetailTwoEntity.
        /// </summary>
        private void CheckOrderIn()
        {
            foreach (ChargeOffBillDetailTwoEntity detail in ChargeOffBillEntity.Detailsin)
            {
                if (detail.UnnCompleteTotal >= 0 && detail.NChargeOffTotal > detail.UnnCompleteTotal)
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", detail.__RowIndex + 1, string.Empty));
                else if (detail.UnnCompleteTotal >= 0 && detail.NChargeOffTotal <= 0)
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!", detail.__RowIndex + 1, string.Empty));
                else if (detail.UnnCompleteTotal < 0 && detail.NChargeOffTotal >= 0)
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!", detail.__RowIndex + 1, string.Empty));
                else if (detail.UnnCompleteTotal < 0 && detail.NChargeOffTotal < decimal.Zero && Math.Abs(detail.NChargeOffTotal) > Math.Abs(detail.UnnCompleteTotal))
                    BillHandleResultException.ThrowError(true, string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!", detail.__RowIndex + 1, string.Empty));


                //检查明细所在单据是否已经被红冲
                if (detail.BillNumberID != -1)
                {
                    try
                    {
                        // Resolves the source bill's index table by FromBillType, as CheckOrderOut
                        // does.
                        var tableName = this.IDbContext.QueryFirstOrDefault("SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE", new { BILLTYPE = detail.FromBillType }, this.IDbContext.Transaction);
                        string Sql = string.Format("SELECT TOP 1 1 FROM {0} WHERE RedWord!=0 and billnumberid=@BILLNUMBERID", tableName.Indextable);
                        var count = this.IDbContext.QueryFirstOrDefault(Sql, new { BILLNUMBERID = detail.FromBillNumberID }, this.IDbContext.Transaction);
                        // A non-null result means the source bill identified by FromBillNumberID
                        // has been red-reversed.
                        if (count != null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行单据已经被红冲，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }

    }
}
