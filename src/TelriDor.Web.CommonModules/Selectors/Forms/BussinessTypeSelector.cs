/*
 * Drives a paged business-type picker for one bill type, with web methods the page calls to test
 * whether a type is in use and to delete it. Initialize puts a BussinessTypeSelectorDataProvider
 * built from the page parameters into the context. It also adds label, masking and add-permission
 * flags derived from the finance setting and the account-view permission.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BussinessTypeSelector : ParamsPagerController<BussinessTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["billtype"] = (int)base.pageParams.BillType;
            base.Context["PagerDataSource"] = new BussinessTypeSelectorDataProvider(base.pageParams);
            // With Finance on and account viewing not allowed, text is masked and Isadd is false.
            // Isadd is exactly the negation of the masking condition, so when Finance is false it
            // is true whatever the permission.
            base.Context["title"] = UserConfigSetting.Finance ? "科目" : "项目";
            base.Context["text"] = UserConfigSetting.Finance && !LimitSetting.LIMIT_ALLOWACCOUNT_VIEW ? "****" :"";
            base.Context["Isadd"] = !UserConfigSetting.Finance || LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
        }

        /// <summary>
        /// Returns true when the ID appears as OtherInOutType for the same BillType in any of the
        /// subcontract, self-made or self-made stock index tables. The SQL yields 1 or 0, and any
        /// nonzero scalar maps to true.
        /// </summary>
        [WebMethod()]
        public bool CheckTypeIsUsed(int id, int billtype)
        {
           
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    string sql = @"IF EXISTS(
                                        SELECT TOP 1 1 FROM (
                                            SELECT OtherInOutType FROM Bill_SubcontractIndex WHERE OtherInOutType = @ID  AND BillType = @BillType
                                            UNION ALL
                                            SELECT OtherInOutType FROM Bill_SelfMadeIndex WHERE OtherInOutType = @ID  AND BillType = @BillType
                                            UNION ALL
                                            SELECT OtherInOutType FROM Bill_SelfMadeStockIndex WHERE OtherInOutType = @ID  AND BillType = @BillType) RE
                                         )
                                    BEGIN
                                        SELECT 1
                                    END
                                    ELSE
                                    BEGIN
                                        SELECT 0
                                    END ";
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@ID", id);
                    param.Add("@BillType", billtype);
                    return db.ExecuteScalar<int>(sql, param) == 0 ? false : true;
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// Deletes by ID and BillType without checking usage itself. Errors are not thrown: the
        /// caller gets the literal SUCCESS on success or the exception message otherwise, so it has
        /// to compare the returned string.
        /// </summary>
        [WebMethod()]
        public string Delete(int id, int billtype)
        {
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    string sql = @"DELETE FROM Sys_BusinessType WHERE ID=@ID AND BillType=@BillType";
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@ID", id);
                    param.Add("@BillType", billtype);
                    db.Execute(sql, param);
                }
                return "SUCCESS";
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.Message);
                
                return ex.Message;
            }
        }


        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>(string.Empty);
    }
}
