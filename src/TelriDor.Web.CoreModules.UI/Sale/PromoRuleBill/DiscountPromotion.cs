/*
 * Backs the discount promotion rule page with the same flow as the other promotion pages, but
 * through DiscountPromoRuleBillAppService, with promotion type 2 and the
 * Bas_PromotionIndex_Discount table. Initialize puts a stored, copied or new rule in Context, and
 * Save fixes the rule to a whole day and type 2. Delete, Audit, ReturnAudit and Invaild run direct
 * database calls and return a message string. They log and swallow any exception rather than
 * throwing it.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;

using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Sale.PromoRuleBill
{
    public class DiscountPromotion : PromotionPage
    {
        public override void Initialize()
        {
            base.Initialize();
            // pageParams must be non-null here. A positive Id loads that rule, and zero or less
            // starts a new one.
            if (pageParams.Id > 0)
            {
                int billNumberID = pageParams.Id;
                // The promotion type used for loading is taken from pageParams, not fixed at 2.
                DiscountPromoRuleBillOutput output = DiscountPromoRuleBillAppService.LoadBill(billNumberID, pageParams.PromotionType);

                // A copy becomes a new unsaved bill: ID 0, status -1 and the current user as
                // maker. It gets either no code or a newly generated one, depending on the
                // IfBillCode setting.
                if (pageParams.IsCopy)
                {
                    output.ID = 0;
                    output.BillCode = "";
                    output.BillStatus = -1;
                    output.MakerName = UserInfoSetting.UserName;
                    if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                    {
                        output.BillCode = string.Empty;
                    }
                    else
                    {
                        output.BillCode = PublicAppService.GetBillCode(8888
                                                                    , Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), DateTime.Now.ToString()
                                                                    , "CXZC"
                                                                    , 0, output.ID, string.Empty, "", "", "", false);
                    }
                }
               
                // The output object, including any copy edits, is what the page receives as Bill.
                Context["Bill"] = output;
            }
            else
            {
                Context["Bill"] = DiscountPromoRuleBillAppService.NewBill();
            }
        }
        [WebMethod]
        [TelriDor.Web.Core.Operator.Power.MethodAuthority(PromoRuleBillPagePowerItem.Save)]
        public BillResultOutput Save(DiscountPromoRuleBillInput inputBill)
        {
            try
            {//设置成一天   
                inputBill.StartTime = "00:00:00";
                inputBill.EndTime = "23:59:00";
                // Forced to 2 regardless of input, and the preceding times make the rule cover the
                // whole day.
                inputBill.PromotionType = 2;
                return DiscountPromoRuleBillAppService.Save(inputBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                var vObjects = ex.Objects;
                var lvRs = vObjects.SelectMany(i => i.Errors).ToList();
                return lvRs.AsResult();
            }

        }

        /// <summary> 删除单据 </summary>
        [WebMethod]
        public string Delete(int ID, int PromotionType)
        {
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var Param = new SqlDbParameters();
                    // The procedure receives the single ID under the name @ids, plus whatever
                    // promotion type the caller passes.
                    Param.Add("@ids", ID);
                    Param.Add("@PromotionType", PromotionType);
                    dbContext.ExecuteNonQueryProcedure("DeleteAllInvaildPromoRulePerse", Param);
                }
                return "删除成功！";
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "删除数据失败！";

            }
        }

        [WebMethod]
        public DiscountPromoRuleBillOutput LoadBill(int billnumberId, int PromotionType)
        {
            // Passes the caller's PromotionType through to the app service unchanged.
            return DiscountPromoRuleBillAppService.LoadBill(billnumberId, PromotionType);
        }

        [WebMethod]
        public string Audit(int ID)
        {
          // A database exception here is logged and converted to the failure message rather than
          // thrown.
          try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters sqlParam = new SqlDbParameters();
                    sqlParam.Add("@userid", SessionManager.EID);
                    sqlParam.Add("@ID", ID);

                    // Sets status 1 with the audit date and current operator. There is no check on
                    // the current status, and success is reported even when no row has this ID.
                    dbContext.Execute(@"UPDATE dbo.Bas_PromotionIndex_Discount SET BillStatus = 1, AuditDate = getdate(), Auditor = @userid  WHERE ID = @ID", sqlParam);
                }
                return "审核成功！";
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "审核数据失败";
            }
        }

        /// <summary> 反审核单据 </summary>
        [WebMethod]
        public string ReturnAudit(int ID)
        {
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters sqlParam = new SqlDbParameters();
                    sqlParam.Add("@id", ID);
                    // Undoes Audit by returning the status to 0, clearing the audit date and
                    // resetting the auditor to 0.
                    dbContext.Execute(@"UPDATE dbo.Bas_PromotionIndex_Discount SET BillStatus = 0, AuditDate = null, Auditor = 0  WHERE ID =@id", sqlParam);
                }
                return "反审核成功！";

            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "反审核数据失败！";

            }
        }
        [WebMethod]
        public string Invaild(int ID)
        {
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters sqlParam = new SqlDbParameters();
                    sqlParam.Add("@eid", SessionManager.EID);
                    sqlParam.Add("@id", ID);
                    // Status 3 marks the rule void, stamped with the current operator and the
                    // current time.
                    dbContext.Execute(@"UPDATE Bas_PromotionIndex_Discount SET BillStatus=3,InvalidDate=getdate(),InvalidMan=@eid WHERE ID =@id", sqlParam);
                }
                return "作废成功！";

            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "作废数据失败！";

            }
        }

    }
}
