/*
 * Groups a bill number id and bill type with its user-defined index entity and detail list as
 * plain settable properties, with no validation, so UserDefineDetail stays null until assigned.
 */
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public class BillDefineInfo
    {
        public long BillNumberId
        {
            get;
            set;
        }
        public BillType BillType
        {
            get;
            set;
        }
        public UserDefineBillIndexEntity UserDefineIndex
        {
            get;
            set;
        }
        public List<UserDefineBillDetailEntity> UserDefineDetail
        {
            get;
            set;
        }
    }
}
