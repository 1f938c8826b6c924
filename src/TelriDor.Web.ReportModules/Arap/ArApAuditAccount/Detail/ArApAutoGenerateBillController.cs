/*
 * Prepares the page that generates receipt and payment bills from business bills. The constructor
 * resolves IPublicAppService, and Initialize uses it to load the generation record for this bill
 * type, the page's PageID and the session EID. The record's ids and names go into the context, or
 * zeros and empty strings when no record is returned. The show flags combine the record's choices
 * with the user's permissions.
 */
using System; 
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Detail
{
    /// <summary>
    /// 生成收付管理 [MES][ARAP_AUTO_GENERATE_BILL]根据业务单据自动生成应收单和应付单
    /// </summary>
    public class ArApAutoGenerateBill : ParamsPagerController<ArapAutoGenerateBillParam>
    {
        /// <summary>
        /// 公共service
        /// </summary>
        private IPublicAppService publicAppService;

        /// <summary>
        /// 构造器
        /// </summary>
        public ArApAutoGenerateBill()
        {
            // Resolved in the constructor so the service is ready when Initialize runs.
            this.publicAppService = this.Resolve<IPublicAppService>();
        }
         
        public override void Initialize()
        {
            base.Initialize();
            IHashObject entity = null;
            Context["title"] = "生成收付款单";
            // The lookup uses the fixed bill type, the page's PageID and the current session EID;
            // a null result is handled below with default values.
            entity = this.publicAppService.GetGeBillRecord(BillType.AR_AP_AUTO_GENERATE_BILL, this.pageParams.PageID, SessionManager.EID);
            Context["Entity"] = entity;
            if (entity != null)
            {
                Context["eid"] = entity.GetValue<int>("eid", 0);
                Context["did"] = entity.GetValue<int>("did", 0);
                Context["araid"] = entity.GetValue<int>("araid", 0);
                Context["apaid"] = entity.GetValue<int>("apaid", 0);

                Context["arfullname"] = entity.GetValue<string>("arfullname", string.Empty);
                Context["apfullname"] = entity.GetValue<string>("apfullname", string.Empty);
                Context["efullname"] = entity.GetValue<string>("efullname", string.Empty);
                Context["dfullname"] = entity.GetValue<string>("dfullname", string.Empty);
            }
            else
            {
                Context["eid"] = 0;
                Context["did"] = 0;
                Context["araid"] = 0;
                Context["apaid"] = 0;
                Context["arfullname"] = string.Empty;
                Context["apfullname"] = string.Empty;
                Context["efullname"] = string.Empty;
                Context["dfullname"] = string.Empty;
           }
            Context["SourceBilltype"] = this.pageParams.PageID;
            Context["dealarbill"] = LimitSetting.LIMIT_GATHERING_BILL;
            Context["dealapbill"] = LimitSetting.LIMIT_PAY_BILL;
            // A flag is shown only if its permission is on and the record asks for that bill; with
            // no record or an empty one, the permission alone decides. Example: LIMIT_PAY_BILL
            // true and genpaymentbill false give showdealapbill false.
            if (entity != null && entity.Count > 0)
            {
                if (!LimitSetting.LIMIT_GATHERING_BILL)
                {
                    Context["showdealarbill"] = false;
                }
                else { Context["showdealarbill"] = entity.GetValue<bool>("gengatheringbill", false); }
                if (!LimitSetting.LIMIT_PAY_BILL)
                {
                    Context["showdealapbill"] = false;
                }
                else { Context["showdealapbill"] = entity.GetValue<bool>("genpaymentbill", false); }
            }
            else
            {
                Context["showdealarbill"] = LimitSetting.LIMIT_GATHERING_BILL;
                Context["showdealapbill"] =LimitSetting.LIMIT_PAY_BILL;
            }
        }

    }

    [Serializable]
    public class ArapAutoGenerateBillParam : PageBaseParams
    {
        /// <summary>
        /// Initialize does not read BillType; it uses PageID as the lookup key and as
        /// SourceBilltype.
        /// </summary>
        public int BillType { get; set; }

        public string PageID { get; set; }

    }
}
