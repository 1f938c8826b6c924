/*
 * Serves the promotion rule bill page and its AJAX calls. Initialize reads the page parameters and
 * puts the bill object, the member card types and the display flags into Context for the view.
 * Save and Pass trim the start and end times and hand the bill to the bargain-price promotion app
 * service, turning validation failures into a result object. Audit, ReturnAudit, Invaild and
 * Delete each open their own database context, change one Bas_PromoRule row by ID, and answer with
 * a fixed message string. The web methods share nothing but the services resolved in the
 * constructor.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.UI.Sale.PromoRuleBill
{
    [NeedLogin]
    public class PromoRuleBill : ParamsPagerController<FxHashBaseParams>
    {
        /// <summary>
        /// Resolved once in the constructor; Save and Pass delegate to it.
        /// </summary>
        public IBargainPricePromoRuleBillAppService PromoRuleBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public PromoRuleBill()
        {
            PromoRuleBillAppService = Resolve<IBargainPricePromoRuleBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // With no parameters, or with an id that is missing or not above zero, Context["Bill"]
            // stays null; a non-numeric id makes int.Parse throw FormatException before any branch
            // is taken.
            if (pageParams == null)
            {
                Context["Bill"] = null;
            }
            else if (pageParams.ContainsKey("id") && int.Parse(pageParams["id"].ToString()) > 0)
            {
                // The object is created empty here, not read from the database; only the copy case
                // below changes its fields.
                BargainPricePromoRuleBillOutput bill = new BargainPricePromoRuleBillOutput();
                // Convert.ToBoolean accepts "true" or "false" in any letter case, and any other
                // text throws FormatException. Copying clears ID, BillCode and BillStatus so the
                // bill does not keep the source bill's identity.
                if (pageParams.ContainsKey("iscopy") && Convert.ToBoolean(pageParams["iscopy"].ToString()))
                {
                    bill.ID = 0;
                    bill.BillCode = "";
                    bill.BillStatus = -1;
                }
                Context["Bill"] = bill;
            }
            else
            {
                Context["Bill"] = null;
            }

            Context["VipTypeDs"] = GetViptype();
            Context["canreturncheck"] = false;
            Context["DefaultVisible"] = false;
            Context["isShowSType"] = UserConfigSetting.IfSType;
            // Option list in value=label form; the third option, value 2, is offered only when
            // IfUseValidDate is on.
            Context["promostyleptypelist"] = UserConfigSetting.IfUseValidDate ? "0=买满金额,1=买够商品,2=近效期商品促销" : "0=买满金额,1=买够商品";
        }

        [WebMethod]
        [MethodAuthority(PromoRuleBillPagePowerItem.Save, null)]
        public BillResultOutput Save(BargainPricePromoRuleBillInput inputBill)
        {
            try
            {
                // Keeps only the characters from index 11 onward of each time string. A value
                // shorter than 11 characters throws ArgumentOutOfRangeException and a null throws
                // NullReferenceException, and neither is caught by the ValidationException
                // handler.
                inputBill.StartTime = inputBill.StartTime.Substring(11);
                inputBill.EndTime = inputBill.EndTime.Substring(11);
                return PromoRuleBillAppService.Save(inputBill);
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failed object into one list and wraps it as the
                // BillResultOutput, so the caller gets the messages instead of an exception.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public string Audit(int ID)
        {
            try
            {
                // Each web method opens its own context and disposes it at the end of the using
                // block, so no transaction spans two calls.
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@userid", SessionManager.EID);
                    parameters.Add("@ID", ID);
                    // Sets BillStatus to 2 and stamps AuditDate from the database clock and
                    // Auditor from the session EID. The affected row count is not checked, so an
                    // unknown ID still returns the success message.
                    dbContext.Execute("UPDATE Bas_PromoRule SET BillStatus=2,AuditDate=getdate(),Auditor=@userid  WHERE ID =@ID", parameters);
                }
                return "审核成功！";
            }
            catch (Exception ex)
            {
                // Any failure is logged with its exception and replaced by a fixed failure string,
                // so the client never receives the exception itself.
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "审核数据失败";
            }
        }

        [WebMethod]
        public string Delete(int ID)
        {
            try
            {
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@ID", ID);
                    // Runs the named stored procedure with the ID as its only parameter; what it
                    // deletes is decided in the database.
                    dbContext.ExecuteNonQueryProcedure("DeleteAllInvaildPromoRule", parameters);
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
        public string ReturnAudit(int ID)
        {
            try
            {
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@id", ID);
                    // Reverses Audit: BillStatus goes back to 1, AuditDate is set to null and
                    // Auditor to 0.
                    dbContext.Execute("UPDATE Bas_PromoRule SET BillStatus=1,AuditDate=null,Auditor=0  WHERE ID =@id", parameters);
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
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@eid", SessionManager.EID);
                    parameters.Add("@id", ID);
                    // Sets BillStatus to 3 and records the session EID and the database time in
                    // the Invalid columns, in the same way Audit fills its own columns.
                    dbContext.Execute("UPDATE Bas_PromoRule SET BillStatus=3,InvalidDate=getdate(),InvalidMan=@eid WHERE ID =@id", parameters);
                }
                return "作废成功！";
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                return "作废数据失败！";
            }
        }

        [WebMethod]
        public BillResultOutput Pass(BargainPricePromoRuleBillInput inputBill)
        {
            try
            {
                inputBill.StartTime = inputBill.StartTime.Substring(11);
                inputBill.EndTime = inputBill.EndTime.Substring(11);
                // Trims the times exactly as Save does, then calls the service's Pass operation
                // instead of Save.
                return PromoRuleBillAppService.Pass(inputBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public BargainPricePromoRuleBillOutput LoadBill(long billnumberId)
        {
            return null;
        }

        /// <summary>
        /// 获得会员卡类型信息
        /// </summary>
        /// <returns></returns>
        private DataTable GetViptype()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The aliases name and id are the column names that consumers of the table read.
                // The filter deleted != 1 also drops rows whose deleted is NULL, because a
                // comparison with NULL is not true in SQL. Returning inside the using block
                // disposes the context once the table has been filled.
                return dbContext.QueryDataTable("SELECT TypeName as name,VipCardTypeID  as id FROM Bas_VipCardType WHERE deleted != 1 ORDER BY TypeName ", null, null, null, CommandType.Text);
            }
        }
    }
}
