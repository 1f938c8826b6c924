/*
 * Permission checks and page parameters for the subcontract QC items report page. Invoke maps each
 * page action to a report setting, and SaveDraft and Modify both use the add setting. Viewing the
 * page goes through this class's own IsVisit. That method queries Bill_SubcontractQCItemsBill for
 * a report tied to the source bill named in the page params, then chooses between the view
 * setting, the add setting and denial. DataBind publishes the same settings under LimitSetting_*
 * keys.
 */
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Data.SqlClient;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems;
using JalviTec.ORM;
using TelriDor.Web.Config;
using System.Runtime.CompilerServices;
using TelriDor.Web.Manufacture.Core;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCItems
{
    public class SubcontractQCItemsBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public bool Invoke(ILimitData data)
        {
            // Only the inherited From* values are read here; params of another type give null, and
            // member access in the SeePage branch would then throw.
            SubcontractQCItemsBillPageParams param = data.PageParams as SubcontractQCItemsBillPageParams;
            SubcontractQCItemsBillPagePowerItem limitEnum = (SubcontractQCItemsBillPagePowerItem)data.LimitEnum;

            if (limitEnum == SubcontractQCItemsBillPagePowerItem.SeePage)
            {
                // Arguments map to input = add setting, browse = false, see = view setting.
                return IsVisit(param.FromBillNumberId, param.FromBillType, param.FromBillId, LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_ADD, false, LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_VIEW);
            }

            // Saving a draft and modifying both require the add setting; DataBind binds MODIFY to
            // the same value.
            if (limitEnum == SubcontractQCItemsBillPagePowerItem.SaveDraft)
            {
                return LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_ADD;
            }

            if (limitEnum == SubcontractQCItemsBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_ADD;
            }

            if (limitEnum == SubcontractQCItemsBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_DELETE;
            }

            if (limitEnum == SubcontractQCItemsBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SUBCONTRACT_QC_REPORT_PRINT;
            }

            if (limitEnum == SubcontractQCItemsBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SUBCONTRACT_QC_REPORT_EXPORT;
            }

            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Keys pair with the settings Invoke checks, with MODIFY bound to the add setting as
            // in Invoke.
            BinderLimitList blist = new BinderLimitList();
            blist.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_ADD);
            blist.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACT_QC_REPORT_PRINT);
            blist.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACT_QC_REPORT_EXPORT);
            blist.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_ADD);
            blist.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_VIEW);
            blist.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_DELETE);
            return blist;
        }

        public SubcontractQCItemsBillLimitValidator() { }

        /// <summary>
        /// Returns see when a report already exists for the source bill, input when none exists and
        /// the source is a subcontract receive bill, and false otherwise.
        /// </summary>
        public bool IsVisit(long? fromBillNumberID, int? fromBillType, long? fromBillID, bool input, bool browse, bool see)
        {
            // The context is disposed when the using block ends, after the scalar has been read.
            using (var con = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@fromBillNumberID", fromBillNumberID);
                parameters.Add("@fromBillType", fromBillType);
                parameters.Add("@fromBillID", fromBillID);

                // Yields a BillNumberID when a row of type 828 is itself the given bill, or when a
                // row of type 830 names the given bill as its source, and -1 when nothing matches.
                // The 828 branch also needs fromBillType to equal 828.
                var sql = @"
                    IF EXISTS
                    (
                        SELECT a.BillNumberID
                        FROM Bill_SubcontractQCItemsBill a
                        WHERE 
                        (a.BillType=828 AND a.BillNumberID=@fromBillNumberID AND a.BillType=@fromBillType AND a.BillID=@fromBillID)
                        OR (a.BillType=830 AND a.FromBillNumberID=@fromBillNumberID AND a.FromBillType=@fromBillType AND a.FromBillID=@fromBillID)
                    )
                    BEGIN
                        SELECT a.BillNumberID
                        FROM Bill_SubcontractQCItemsBill a
                        WHERE 
                        (a.BillType=828 AND a.BillNumberID=@fromBillNumberID AND a.BillType=@fromBillType AND a.BillID=@fromBillID)
                        OR (a.BillType=830 AND a.FromBillNumberID=@fromBillNumberID AND a.FromBillType=@fromBillType AND a.FromBillID=@fromBillID)
                    END
                    ELSE
                    BEGIN
                        SELECT -1
                    END
                ";

                // Only a positive value counts as found, so the -1 fallback falls through; for
                // example, a match with BillNumberID 1203 returns see.
                if (con.ExecuteScalar<long>(sql, parameters) > 0)
                {
                    return see;
                }

                // A null fromBillType never equals the receive-bill type, so missing source data
                // ends in false.
                if (fromBillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
                {
                    return input;
                }

                return false;
            }
        }
    }

    /// <summary>
    /// Carries the ids and codes of the receive, QC, send and task bills related to the report.
    /// </summary>
    public class SubcontractQCItemsBillPageParams : BillPageBaseParams
    {
        public long SubcontractReceiveBillNumberID { get; set; }
        public long SubcontractQCBillNumberID { get; set; }
        public long SubcontractSendBillNumberID { get; set; }
        public long SubcontractTaskBillNumberID { get; set; }
        /// <summary>
        /// The codes start as empty strings, so they read as non-null unless null is assigned.
        /// </summary>
        public string SubcontractQCBillCode { get; set; } = string.Empty;
        public string SubcontractSendBillCode { get; set; } = string.Empty;
        public string SubcontractTaskBillCode { get; set; } = string.Empty;
        public string SubcontractReceiveBillCode { get; set; } = string.Empty;
    }
}
