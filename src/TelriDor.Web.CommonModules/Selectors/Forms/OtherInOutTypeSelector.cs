/*
 * Drives a paged picker for other in/out categories. Initialize copies the bill type and the
 * user's permission and finance flags into the page context, and attaches a data provider built
 * from the same page parameters, so the view can decide which add, modify and delete controls and
 * captions to show. Two web methods serve the client. One checks whether any stock bill of a given
 * bill type still refers to a category id. The other deletes a category through a stored
 * procedure. Each opens its own database context and disposes it before returning.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class OtherInOutTypeSelector : ParamsPagerController<OtherInOutTypeSelectorPageParam>
    {
        /// <summary>
        /// Resolved from the container when the controller is created; it can be swapped through
        /// the setter, and CheckTypeIsUsed logs through it before rethrowing.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Resolve<TelriDor.ILogger>();
        public override void Initialize()
        {
            // Runs first so that pageParams is filled before BillType and the data provider read
            // it.
            base.Initialize(); 
            base.Context["billtype"] = (int)base.pageParams.BillType;
            base.Context["PagerNumericButtonCount"] = 10;
            base.Context["IfShowDelete"] =(LimitSetting.LIMIT_OTHER_BUSINESS_CATEGORY_DELETE);
            // Holds the mask "****" only when finance mode is on and the account-view permission
            // is missing; otherwise it is an empty string.
            base.Context["text"] = UserConfigSetting.Finance && !LimitSetting.LIMIT_ALLOWACCOUNT_VIEW ? "****" : "";

            // Adding needs the add permission, and in finance mode it also needs account-view; for
            // example, finance on with add but no view gives false.
            base.Context["IfShowAdd"] = LimitSetting.LIMIT_OTHER_BUSINESS_CATEGORY_ADD && (!UserConfigSetting.Finance || (UserConfigSetting.Finance && LimitSetting.LIMIT_ALLOWACCOUNT_VIEW));
            base.Context["IfShowModify"] =LimitSetting.LIMIT_OTHER_BUSINESS_CATEGORY_MODIFY;
            base.Context["PagerDataSource"] = new OtherInOutTypeSelectorDataProvider(base.pageParams);
            // The caption reads "subject" (科目) in finance mode and "item" (项目) otherwise.
            base.Context["title"] = UserConfigSetting.Finance ? "科目" : "项目";
            base.Context["accountlimit"] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
        }

        [WebMethod]
        public bool CheckTypeIsUsed(int id, int billtype)
        {
            try
            {
                using (IDbContext idx = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The IF EXISTS batch always yields one row holding 1 or 0, so the scalar read
                    // below is never empty for this query.
                    string sql = @"IF EXISTS(
                                        SELECT TOP 1 1 FROM Bill_StockIndex WHERE OtherInOutType = @ID  AND BillType = @BillType
                                         )
                                    BEGIN
                                        SELECT 1
                                    END
                                    ELSE
                                    BEGIN
                                        SELECT 0
                                    END ";
                    SqlDbParameters parmss = new SqlDbParameters();
                    parmss.Add("@ID", id);
                    parmss.Add("@BillType", billtype);
                    // Any nonzero value maps to true, meaning the id is still referenced by a
                    // stock bill of that bill type.
                    return idx.ExecuteScalar<int>(sql, parmss) == 0 ? false : true;
                }
            }
            catch (Exception ex) { Logger.Error(ex.Message); throw ex; }

        }
        [WebMethod]
        public string Delete(int id, int billtype)
        {
            try
            {
                using (IDbContext idx = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parmss = new SqlDbParameters();
                    parmss.Add("@ID", id);
                    parmss.Add("@BillType", billtype);
                    // Whatever rules govern the delete live in the stored procedure; anything it
                    // raises arrives here as an exception.
                    idx.ExecuteNonQueryProcedure("Web_OtherInOutTypeDelete", parmss);
                }
                // The success text means "deleted successfully".
                return "删除成功！";
            }
            catch (Exception ex)
            {
                // Nothing is rethrown: the error message comes back as the return value, so the
                // client can tell success from failure only by comparing the text with the success
                // message above.
                return ex.Message;
            }
        }
    }
}
