/*
 * Grants permissions for the self-made QC items page. Invoke maps each power item to a report
 * LimitSetting flag, DataBind publishes those flags under the standard keys, and IsVisit decides
 * page access from the database. For SeePage, it checks whether an items record already exists for
 * the source bill: if one does, the view right decides. If none does, only a self-made receive
 * bill source may open the page, and then the add right decides.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCItems
{
    public class SelfMadeQCItemsBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public SelfMadeQCItemsBillLimitValidator()
        {

        }
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SelfMadeQCItemsBillPageParams;
            var limit = (SelfMadeQCItemsBillPagePowerItem)data.LimitEnum;
            if (limit == SelfMadeQCItemsBillPagePowerItem.SeePage)
            {
                // The add right is passed as input and the view right as see, and the browse
                // argument is false.
                return IsVisit(pageParams.FromBillNumberId, pageParams.FromBillType, pageParams.FromBillId,
                    LimitSetting.LIMIT_SELFMADEQC_REPORT_ADD, false, LimitSetting.LIMIT_SELFMADEQC_REPORT_VIEW);
            }
            else if (limit == SelfMadeQCItemsBillPagePowerItem.SaveDraft)
            {
                // Saving a draft and modifying both require the add right.
                return LimitSetting.LIMIT_SELFMADEQC_REPORT_ADD;
            }
            else if (limit == SelfMadeQCItemsBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADEQC_REPORT_ADD;
            }
            else if (limit == SelfMadeQCItemsBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADEQC_REPORT_DELETE;
            }
            else if (limit == SelfMadeQCItemsBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADE_QC_REPORT_PRINT;
            }
            else if (limit == SelfMadeQCItemsBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADE_QC_REPORT_EXPORT;
            }
            // Power items not listed above are always allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            var bll = new BinderLimitList();
            bll.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEQC_REPORT_ADD);
            bll.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADE_QC_REPORT_PRINT);
            bll.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADE_QC_REPORT_EXPORT);
            // Modify is bound to the add right, matching Invoke.
            bll.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEQC_REPORT_ADD);
            bll.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEQC_REPORT_VIEW);
            bll.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEQC_REPORT_DELETE);
            return bll;
        }

        /// <summary>
        /// Returns see when a matching record exists, input when none exists and fromBillType is
        /// SELFMADE_RECEIVEBILL_VCHTYPE, and false otherwise.
        /// </summary>
        public bool IsVisit(long? fromBillNumberID, int? fromBillType, long? fromBillID, bool input, bool browse, bool see)
        {
            // A context is created for each call and disposed when the check ends.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The ids go in as parameters rather than as SQL text, and a null id matches no
                // row under SQL equality.
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@fromBillNumberID", fromBillNumberID);
                dbParameters.Add("@fromBillType", fromBillType);
                dbParameters.Add("@fromBillID", fromBillID);

                // A row matches in one of two ways: as a 728 record whose own BillNumberID,
                // BillType and BillID equal the parameters, or as a 730 record whose From columns
                // equal them. The filter appears twice so that when nothing matches, the query
                // returns one row holding -1 instead of an empty result.
                string sql = @"
                    IF EXISTS
                    (
                        SELECT a.BillNumberID
                        FROM Bill_SelfMadeQCItemsBill a
                        WHERE 
                        (a.BillType=728 AND a.BillNumberID=@fromBillNumberID AND a.BillType=@fromBillType AND a.BillID=@fromBillID)
                        OR (a.BillType=730 AND a.FromBillNumberID=@fromBillNumberID AND a.FromBillType=@fromBillType AND a.FromBillID=@fromBillID)
                    )
                    BEGIN
                        SELECT a.BillNumberID
                        FROM Bill_SelfMadeQCItemsBill a
                        WHERE 
                        (a.BillType=728 AND a.BillNumberID=@fromBillNumberID AND a.BillType=@fromBillType AND a.BillID=@fromBillID)
                        OR (a.BillType=730 AND a.FromBillNumberID=@fromBillNumberID AND a.FromBillType=@fromBillType AND a.FromBillID=@fromBillID)
                    END
                    ELSE
                    BEGIN
                        SELECT -1
                    END
                ";
                // ExecuteScalar reads the first column of the first row, and only a value above
                // zero counts as an existing record. For example, no match yields -1, which falls
                // to the else branch.
                if (db.ExecuteScalar<long>(sql, dbParameters) > 0)
                {
                    return see;
                }
                else
                {
                    // With no record yet, only a receive-bill source may open the page to create
                    // one, and the add right decides.
                    if (fromBillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                    {
                        return input;
                    }
                    return false;
                }
            }
        }

    }
}
