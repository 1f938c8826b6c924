/*
 * Checks permissions for the purchase QC items report page. Unlike the other bill validators, it
 * decides page access with its own IsVisit, which queries Bill_BuyQCItemsBill to find out whether
 * a report already exists for the source bill. When a report exists, the view flag decides. When
 * none exists, the add flag decides, and only for one source bill type. Saving, modifying and the
 * bill-making key all use the single add flag, so whoever may add reports may also modify them.
 */
using System.Web;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCItemsBill
{
    public class BuyQCItemsBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyQCItemsBillLimitValidator()
        {
        }

        /// <summary>
        /// SaveDraft and Modify both reduce to the add flag, with no split between new and existing
        /// bills.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            BuyQCItemsBillPageParams pagerParams = data.PageParams as BuyQCItemsBillPageParams;
            BuyQCItemsBillPagePowerItem limItem = (BuyQCItemsBillPagePowerItem)data.LimitEnum;
            if (limItem == BuyQCItemsBillPagePowerItem.SeePage)
            {
                // Passes the source bill's number, type and ID from the page params, and the
                // lookup uses these to find the report.
                return IsVisit(pagerParams.FromBillNumberId, pagerParams.FromBillType, pagerParams.FromBillId,
                    LimitSetting.LIMIT_BUYQC_REPORT_ADD, false, LimitSetting.LIMIT_BUYQC_REPORT_VIEW);
            }
            if (limItem == BuyQCItemsBillPagePowerItem.SaveDraft)
            {
                return LimitSetting.LIMIT_BUYQC_REPORT_ADD;
            }
            if (limItem == BuyQCItemsBillPagePowerItem.Modify)//修改单据
            {
                return LimitSetting.LIMIT_BUYQC_REPORT_ADD;
            }
            if (limItem == BuyQCItemsBillPagePowerItem.Delete)//删除单据
            {
                return LimitSetting.LIMIT_BUYQC_REPORT_DELETE;
            }
            if (limItem == BuyQCItemsBillPagePowerItem.Print)//打印
            {
                return LimitSetting.LIMIT_BUY_QC_REPORT_PRINT;
            }
            if (limItem == BuyQCItemsBillPagePowerItem.Export)//导出
            {
                return LimitSetting.LIMIT_BUY_QC_REPORT_EXPORT;
            }
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUYQC_REPORT_ADD);//制单
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_QC_REPORT_PRINT);//打印
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_QC_REPORT_EXPORT);//导出
            // Modify is bound to the add flag, matching Invoke.
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUYQC_REPORT_ADD);//修改
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUYQC_REPORT_VIEW); //查看
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUYQC_REPORT_DELETE);//删除
            return result;
        }

        /// <summary>
        /// 查询明细报告已存在，没有则创建 跳转
        /// </summary>
        /// <returns></returns>
        public bool IsVisit(long? fromBillNumberID, int? fromBillType, long? fromBillID, bool input, bool browse, bool see)
        {
            // A database context is created and disposed on every page-access check.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbPara = new SqlDbParameters();
                dbPara.Add("@fromBillNumberID", fromBillNumberID);
                dbPara.Add("@fromBillType", fromBillType);
                dbPara.Add("@fromBillID", fromBillID);
                // A row matches in one of two ways. Either its own type is 108 and its
                // BillNumberID, BillType and BillID equal the parameters, or its type is 111 and
                // its From columns equal them. When no row matches, the query selects -1.
                var haveBillNumberIDSql = @"
                    IF EXISTS
                    (
                        SELECT a.BillNumberID
                        FROM Bill_BuyQCItemsBill a
                        WHERE 
                        (a.BillType=108 AND a.BillNumberID=@fromBillNumberID AND a.BillType=@fromBillType AND a.BillID=@fromBillID)
                        OR (a.BillType=111 AND a.FromBillNumberID=@fromBillNumberID AND a.FromBillType=@fromBillType AND a.FromBillID=@fromBillID)
                    )
                    BEGIN
                        SELECT a.BillNumberID
                        FROM Bill_BuyQCItemsBill a
                        WHERE 
                        (a.BillType=108 AND a.BillNumberID=@fromBillNumberID AND a.BillType=@fromBillType AND a.BillID=@fromBillID)
                        OR (a.BillType=111 AND a.FromBillNumberID=@fromBillNumberID AND a.FromBillType=@fromBillType AND a.FromBillID=@fromBillID)
                    END
                    ELSE
                    BEGIN
                        SELECT -1
                    END
                ";
                // Reads a single value, so when several rows match, only one bill number is used.
                var billNumberID = dbContext.ExecuteScalar<long>(haveBillNumberIDSql, dbPara);
                // Any bill number above zero means a report exists, and only the view flag is
                // returned.
                if (billNumberID > 0)
                {
                    return see;
                }
                else if (fromBillType == 34)
                {
                    // When no report exists, only source bill type 34 may open the page, and then
                    // the add flag decides. For example, type 34 with no match returns input,
                    // while any other type returns false.
                    return input;
                }
                return false;
            }
        }

    }

    /// <summary>
    /// 单位检验（采购质检报告）用到的Params
    /// </summary>
    public class BuyQCItemsBillPageParams : BillPageBaseParams
    {

    }
}
