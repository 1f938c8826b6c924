/*
 * Builds a draft accounting voucher from the purchase bill's fee-account rows and saves it, gets
 * voucher codes from the Gp_GetBillCode stored procedure, and writes the bill header through
 * Gp_UpdateModBuyIndex. Every method reads the shared BuyBillEntity and runs its queries on the
 * given IDbContext's current transaction. AutoGenerateCredenceCore calls GetBillCode for the
 * voucher code, and GetBillCode calls IfAutoBillCode to choose how the date-part parameters are
 * filled. PreBillIndexSave stands alone and turns stored-procedure errors and negative return
 * codes into BillHandleResultException errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using System.Data.SqlClient;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 自动生成事前应收(应付）费用凭证
        /// </summary>
        private void AutoGenerateCredenceCore()
        {
            // With no fee rows there is nothing to post, so no voucher (not even an empty one) is
            // created.
            if (BuyBillEntity.FeeAccount.Count == 0) return;//如果没有费用科目，不生成凭证

            // The Aid of the item with user code 1241 is the account used for the balancing row
            // below; the query shares the caller's transaction.
            int withTaxPurAID = IDbContext.QueryFirstOrDefault<int>(@"SELECT top 1 Aid FROM Ac_Items WHERE UserCode = '1241'", null, IDbContext.Transaction);

            // The voucher is a draft tied back to this bill through FromBillNumberID and
            // FromBillType. When the fee rows sum to a nonzero amount, row 0 goes to the 1241
            // account in currency 1 at rate 1 and takes the opposite side: a positive sum goes to
            // J_Total/NJ_Total, a negative one is negated into D_Total/ND_Total. If the sum is
            // zero, that row is left out, since the fee rows already balance each other.
            AccountCredenceBillEntity r = new AccountCredenceBillEntity()
            {
                BillNumberId = -1,
                BillDate = this.BuyBillEntity.BillDate,
                BillCode = this.GetBillCode(this.IDbContext, BillType.ACCOUNT_CREDENCE_VCHTYPE, this.BuyBillEntity.BillDate, BuyBillEntity.SID, BuyBillEntity.EID, BuyBillEntity.EFullName, BuyBillEntity.MakerName, BuyBillEntity.DFullName, "", ""),//凭证编码
                SID = BuyBillEntity.SID,
                BillType = BillType.ACCOUNT_CREDENCE_VCHTYPE,//凭证类型
                Comment = "由采购入库单" + BuyBillEntity.BillCode + "，事前费用生成",
                CreateDate = BuyBillEntity.CreateDate,//制单时间
                DID = BuyBillEntity.DID,//部门
                Draft = true,//草稿单
                EID = BuyBillEntity.EID,//分管业务员
                ImportType = -786,//引进类型
                
                Maker = BuyBillEntity.Maker,//制单人
                Period = BuyBillEntity.Period,//期数
                CID = BuyBillEntity.CID,//iCurrencyID
                Rate = BuyBillEntity.Rate,
                Explain = "",
                FromBillNumberID = (int)BuyBillEntity.BillNumberId,
                FromBillType = (int)BuyBillEntity.BillType,
                Details = 
                (BuyBillEntity.FeeAccount.Sum(a => a.TotalFee) != 0) ?
                new List<AccountCredenceBillEntityDetail>() { 
                            //  插入一行，使借贷方平衡
				new AccountCredenceBillEntityDetail(){ AID=withTaxPurAID,
				J_Total = (BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee)<0)?0:BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee),
				NJ_Total=(BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee)<0)? 0:BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee),
				D_Total =(BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee)<0)? -BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee):0,
				ND_Total=(BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee)<0)? -BuyBillEntity.FeeAccount.Sum(a=>a.TotalFee):0,
				SID = BuyBillEntity.SID,
				CID = 1,//本位币
				Rate = 1,
				Draft = true,
				__RowIndex = 0,Remarks = ""}
			    }
                    :new List<AccountCredenceBillEntityDetail>()

            };


            // Each fee row is appended after the balancing row, so __RowIndex starts at 1 here.
            r.Details.AddRange(
                BuyBillEntity.FeeAccount.Select((a, index) =>
                {
                    // A positive fee goes to D_Total and a negative one is negated into J_Total.
                    // Example: fees 100 and -30 sum to 70, so row 0 gets J_Total 70, row 1 gets
                    // D_Total 100 and row 2 gets J_Total 30, leaving 100 on each side.
                    return new AccountCredenceBillEntityDetail()
                    {
                        AID = a.FeeAID,
                        D_Total = (a.TotalFee < 0 ? 0 : a.TotalFee),
                        ND_Total = (a.NTotalFee<0?0:a.NTotalFee),
                        J_Total = (a.TotalFee < 0 ? -a.TotalFee : 0),
                        NJ_Total=(a.TotalFee<0?-a.NTotalFee:0),
                        SID = BuyBillEntity.SID,
                        CID = BuyBillEntity.CID,
                        Rate = BuyBillEntity.Rate,
                        Draft = true,
                        __RowIndex = index + 1,
                        Remarks=""
                    };
                }
                ));
            // The voucher is saved and passed with the same IDbContext, so it commits or rolls
            // back with the bill.
            _iaccountCredenceBillDomainService.SaveAndPass(this.IDbContext,r);
        }


        private string GetBillCode(IDbContext db,BillType billType,string billDate,int sid,int eid,string efullname,string markerName,string dfullname, string dealbfullname, string wfullname)
        {
            string strCode = string.Empty;
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BCode", string.Empty, DbType.String, ParameterDirection.Output);
            p.Add("@BType", billType );
            // When automatic coding is configured for this bill type, @Month carries efullname and
            // @Day is empty. Otherwise both come from the server's current date, not from
            // billDate.
            if (IfAutoBillCode(db,(int)billType))
            {
                p.Add("@Month", efullname);
                p.Add("@Day", "");
            }
            else
            {
                p.Add("@Month", Convert.ToString(DateTime.Now.Month));
                p.Add("@Day", Convert.ToString(DateTime.Now.Day));
            }
            p.Add("@BillDate", billDate);
            // @BillFlag is taken from the bill type's settings through BillSettings(2, 1).
            p.Add("@BillFlag", billType.BillSettings(2, 1));
            p.Add("@sid", sid);
            p.Add("@DFullName", dfullname);
            p.Add("@DealBFullName", dealbfullname);
            p.Add("@WFullName",wfullname);
            p.Add("@CEFullName", markerName);
            // @BillNumberId 0 and @needUpdateCodeSeed false are passed to the procedure unchanged
            // for every call.
            p.Add("@BillNumberId",0);
            p.Add("@needUpdateCodeSeed", false);
            // The code is read from the output parameter after the call, not from the query
            // result.
            IEnumerable<object> result = db.Query("Gp_GetBillCode", p, db.Transaction, true, null, CommandType.StoredProcedure);
            strCode = p.Get<string>("@BCode");
            return strCode;

        }

        /// <summary>
        /// 是否自动生成单据号
        /// </summary>
        /// <returns></returns>
        private bool IfAutoBillCode(IDbContext db,int billType)
        {
            // A missing BillCodeConfig row means automatic coding is off.
            dynamic billCodeConfig = db.Query("SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'", null, db.Transaction).FirstOrDefault();
            if (billCodeConfig == null)
                return false;
            // The result is true only when Sys_CodeConfig has at least one row for this bill type
            // and the config value equals "1". Both conditions are needed.
            if (db.Query("SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType }, db.Transaction).ToList().Count != 0 && billCodeConfig.value == "1")
            {
                return true;
            }
            return false;
        }


        private void PreBillIndexSave()
        {
          int intReturn = 0;
          string strMsg = string.Empty;
          try
          {
              SqlDbParameters p = new SqlDbParameters();
              p.Add("@BillNumberId", BuyBillEntity.BillNumberId);
              p.Add("@BillDate", BuyBillEntity.BillDate);
              p.Add("@BillCode", BuyBillEntity.BillCode);
              p.Add("@BillType", BuyBillEntity.BillType);
              p.Add("@Comment", BuyBillEntity.Comment);
              p.Add("@AID", BuyBillEntity.AID);
              p.Add("@BID", BuyBillEntity.BID);
              p.Add("@EID", BuyBillEntity.EID);
              p.Add("@KInID", BuyBillEntity.KInID);
              p.Add("@DID", BuyBillEntity.DID);
              p.Add("@SID", BuyBillEntity.SID);
              p.Add("@DealBID", BuyBillEntity.DealBID);
              p.Add("@CID", BuyBillEntity.CID);
              p.Add("@Rate", BuyBillEntity.Rate);
              // The reviser is the logged-in user from SessionManager, not a value stored on the
              // bill.
              p.Add("@Reviser", SessionManager.EID);//编辑人为当前登录人
              p.Add("@TotalMoney", BuyBillEntity.TotalMoney);
              p.Add("@ntotalmoney", BuyBillEntity.NTotalMoney);
              p.Add("@TotalInMoney", BuyBillEntity.TotalInMoney);
              p.Add("@ntotalinmoney", BuyBillEntity.NTotalInMoney);
              p.Add("@IniCompleteTotal", BuyBillEntity.IniCompleteTotal);
              p.Add("@IniNCompleteTotal", BuyBillEntity.IniNCompleteTotal);
              p.Add("@CompleteTotal", BuyBillEntity.CompleteTotal);
              p.Add("@NCompleteTotal", BuyBillEntity.NCompleteTotal);
              p.Add("@preferencemoney", BuyBillEntity.PreferenceMoney);
              p.Add("@npreferencemoney", BuyBillEntity.NPreferenceMoney);
              p.Add("@TotalQty", BuyBillEntity.TotalQty);
              p.Add("@Discount", BuyBillEntity.Discount);
              p.Add("@Tax", BuyBillEntity.Tax);
              p.Add("@Period", BuyBillEntity.Period);
              p.Add("@Explain", BuyBillEntity.Explain);
              p.Add("@WayBillCode", BuyBillEntity.WayBillcode);
              p.Add("@ArticlesNumber", BuyBillEntity.ArticlesNumber);
              p.Add("@PackWay", BuyBillEntity.PackWay);
              p.Add("@CarrierUnitID", BuyBillEntity.CarrierUnitID);
              p.Add("@AlertDay", BuyBillEntity.AlertDay);
              p.Add("@IfAudit", BuyBillEntity.IfAudit);
              p.Add("@FromBillNumberID", BuyBillEntity.FromBillNumberID);
              p.Add("@FromBillType", BuyBillEntity.FromBillType);
              // The bill counts as multi-account only when MultAType has more than one entry.
              p.Add("@IfMulAccount", BuyBillEntity.MultAType.Count>1);
              p.Add("@isini", BuyBillEntity.IsIni);
              p.Add("@SettleStyle", BuyBillEntity.SettleStyle);
              p.Add("@SettleState", BuyBillEntity.SettleState);
              p.Add("@ATID", BuyBillEntity.ATID);
              p.Add("@ARAPACID", BuyBillEntity.ARAPACID);
              p.Add("@DeliveryAddress", BuyBillEntity.DeliveryAddress);
              p.Add("@IsLend", BuyBillEntity.IsLend);
              p.Add("@importtype", BuyBillEntity.ImportType);
              p.Add("@DiscountMoney", BuyBillEntity.DiscountMoney);
              p.Add("@NDiscountMoney", BuyBillEntity.NDiscountMoney);
              p.Add("@ServiceDiscountMoney",BuyBillEntity.ServiceDiscountMoney);
              p.Add("@NServiceDiscountMoney",BuyBillEntity.NServiceDiscountMoney);
              p.Add("@TaxMoney", BuyBillEntity.TaxMoney);
              p.Add("@NTaxMoney", BuyBillEntity.NTaxMoney);
              p.Add("@PrePriceNum", BuyBillEntity.PrePriceNum);
              p.Add("@totalfee", BuyBillEntity.TotalFee);
              p.Add("@ntotalfee", BuyBillEntity.NTotalFee);
              p.Add("@feetotalinmoney", BuyBillEntity.FeeTotalInMoney);
              p.Add("@nfeetotalinmoney", BuyBillEntity.NFeeTotalInMoney);
              p.Add("@isAllModify", BuyBillEntity.IsAllModify);
              // These output parameters carry the procedure's status code and message, and they
              // are read right after the call.
              p.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
              p.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

              IDbContext.Execute("Gp_UpdateModBuyIndex", p, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
           
              intReturn = p.Get<int>("@intReturn");
              strMsg = p.Get<string>("@strMsg");
          }
          catch (SqlException sqlEx)
          {
              this.Logger.Error(sqlEx);
              // Severity 16 is the level SQL Server uses by default for RAISERROR, so that message
              // is passed on to the user. Any other SQL error, or one with an empty message, gets
              // the generic index-update message.
              if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
              {
                  BillHandleResultException.ThrowError(true, sqlEx.Message);
              }
              else
              {
                  BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
              }
          }
          catch (Exception ex)
          {
              this.Logger.Error(ex);
              BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
          }
          // A negative @intReturn means the procedure refused the update, while zero or a positive
          // value lets the save go on.
          if (intReturn < 0)
          {
              // The fixed invalid-or-deleted-draft message applies only when the code is -1. The
              // next call carries the procedure's own @strMsg for any other negative code.
              BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
              BillHandleResultException.ThrowError(true, String.Format(" {0}", strMsg));
          }
        }

       
    }
}
