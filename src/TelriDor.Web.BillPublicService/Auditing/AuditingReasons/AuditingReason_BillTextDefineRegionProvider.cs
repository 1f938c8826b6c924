/*
 * Decides whether a bill must be audited because a user-defined text field equals, differs from or
 * contains a configured text. HandleExecute first looks up the field's display name. It then tests
 * either the header value or each filtered detail row through GetIsMatchAudit. The field name
 * comes from ReasonValue1, the expected text from AuditContent and the rule from MatchingType.
 * Detail rows go through GetDetailsVerify, which reuses the open database context and builds the
 * remark text from matched rows. A match fills an AuditingReasonVerifyDto; otherwise dto stays
 * null and false is returned.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto.AuditDefine;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 单据文本定义范围提供者
    /// </summary>
    public class AuditingReason_BillTextDefineRegionProvider : AuditingReasonBase
    {
        public AuditingReason_BillTextDefineRegionProvider(IDbContextFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// Returns false with dto null when the field is not displayed, AuditContent is empty, the
        /// header value is empty, or no detail row matches.
        /// </summary>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            //文本定义字段值
            string textDefineColumnValue = "";
            var textDefineColumnName = GetTextDefineColumnName();
            //原因字段值
            var auditContent = ReasonEntity.AuditContent;
            //匹配类型
            var matchType = ReasonEntity.MatchingType;
            // The raw define name only builds the display lookup query; fullName is then replaced
            // by the returned display name.
            var fullName = BillDefineSetUtils.GetDefineName(textDefineColumnName);
            //单据头表/单据表身
            using (var db = DBFactory.Create())
            {
                string defineSql = BillDefineSetUtils.GetDefineIsDisplay((int)Data.BillType, fullName, ReasonEntity.ReasonKey);
                fullName = db.QueryFirstOrDefault<string>(defineSql);
                if (string.IsNullOrWhiteSpace(fullName))
                {
                    return false;
                }
                // Rejecting empty content here means GetIsMatchAudit is only ever given non-empty
                // text to compare against.
                if (string.IsNullOrEmpty(auditContent))
                {
                    return false;
                }
                //是否需要审核
                string stringResult = "";
                bool needAuditing = false;

                string title = "";
                // A MatchingType other than 1, 2 or 3 leaves stringResult empty, and
                // GetIsMatchAudit then keeps the incoming false, so the bill is not flagged.
                if (ReasonEntity.MatchingType == 1)
                {
                    stringResult = string.Format("{0},等于自定义审核内容【{1}】审核", ReasonEntity.ReasonTitle + "【" + fullName + "】", auditContent);
                }
                else if (ReasonEntity.MatchingType == 2)
                {
                    stringResult = string.Format("{0},不等于自定义审核内容【{1}】审核", ReasonEntity.ReasonTitle + "【" + fullName + "】", auditContent);
                }
                else if (ReasonEntity.MatchingType == 3)
                {
                    stringResult = string.Format("{0},包含自定义审核内容【{1}】审核", ReasonEntity.ReasonTitle + "【" + fullName + "】", auditContent);
                }
                // The lower-cased key decides the branch, so any key other than headtextdefine
                // takes the detail branch.
                if (ReasonEntity.ReasonKey.ToLower() == "headtextdefine")
                {
                    var _head = Data.UserDefineIndex ?? new TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity();
                    textDefineColumnValue = _head.GetStringValue(textDefineColumnName);
                    // An empty header value never triggers auditing, not even under rule 2 (not
                    // equal).
                    if (string.IsNullOrEmpty(textDefineColumnValue))
                    {
                        return false;
                    }
                    needAuditing = GetIsMatchAudit(needAuditing, matchType, textDefineColumnValue, auditContent);
                    title = "\n" + ReasonEntity.ReasonTitle + "【" + fullName + "】" + ":" + textDefineColumnValue.ToString();
                }
                else
                {
                    var details = Data.UserDefineDetail ?? new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                    // Receiving-side rows (InOrOut 1) are used for the body key on single-body
                    // bill types and for the down-body key on bill types that are not double
                    // down-body; everything else uses sending-side rows (InOrOut 0).
                    if ((BillDefineSetUtils.GetSingleBodyBillType((int)Data.BillType)
                        && ReasonEntity.ReasonKey.ToLower() == "bodytextdefine")
                        || (ReasonEntity.ReasonKey.ToLower() == "downbodytextdefine" && !BillDefineSetUtils.GetDoubleDownBodyBillType((int)Data.BillType)))

                    {
                        details = details.Where(s => s.InOrOut == 1).ToList(); /*表身表明细--收方明细*/
                    }
                    else
                    {
                        details = details.Where(s => s.InOrOut == 0).ToList(); /*表身表明细--发方明细*/
                    }
                    // The same open db is passed on so that GetDetailsVerify can resolve row names
                    // before the context is disposed.
                    needAuditing = GetDetailsVerify(db, details, needAuditing, matchType, auditContent, ReasonEntity.ReasonTitle + "【" + fullName + "】", out string ouTitle);
                    title = ouTitle;
                }
                if (needAuditing)//需要审核  
                { //用自定义审核字段值占位符的原因标题 
                    var replaceBillAuditingReason = new ReplaceBillAuditingReason();
                    dto = new AuditingReasonVerifyDto();
                    // Auditing ID, level and step are copied from the configured reason so the
                    // result belongs to that audit step.
                    dto.AuditingID = this.ReasonEntity.AuditingID;
                    dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                    dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                    dto.Reason = replaceBillAuditingReason.ModifyReasonTitle(this.ReasonEntity.ReasonID, stringResult, (int)Data.BillType);
                    dto.Remarks = replaceBillAuditingReason.ModifyReasonTitle(ReasonEntity.ReasonID, title, (int)Data.BillType);
                }
                return needAuditing;
            }
        }
        /// <summary>
        /// 单据明细需要审核
        /// </summary>
        public bool GetDetailsVerify(IDbContext db, List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> details, bool isMatchAudit, int matchType, string auditContent, string title, out string OutTitle)
        {
            string billDetailValue;
            var strDetail = "";
            // moreprefix is computed once and written before each matched row's name.
            var moreprefix = BillDefineSetUtils.AlertFullname((int)Data.BillType, ReasonEntity.ReasonKey.ToLower());
            //需要审核
            bool needAuditing = false;

            // Null rows and rows with an empty text value are skipped, so a blank value never
            // matches, even under rule 2; needAuditing stays true once any row matches.
            foreach (var item in details)
            {
                if (item == null)
                {
                    continue;
                }
                billDetailValue = item.GetStringValue(GetTextDefineColumnName());
                if (string.IsNullOrEmpty(billDetailValue))
                {
                    continue;
                }
                // The flag carried in from the previous row is overwritten for rules 1 to 3, so
                // each row is judged on its own value.
                isMatchAudit = GetIsMatchAudit(isMatchAudit, matchType, billDetailValue, auditContent);
                if (isMatchAudit)
                {
                    needAuditing = isMatchAudit;
                    // Display rows come from Details, or from SourceDetails for the down-body key
                    // on alert-message bill types and for the body key on sale-goods exchange
                    // bills.
                    var detail = this.Data.Details;
                    if (ReasonEntity.ReasonKey.ToLower() == "downbodytextdefine" && BillDefineSetUtils.GetAlertMessageBillType((int)Data.BillType))
                    {
                        detail = this.Data.SourceDetails;
                    }
                    if (ReasonEntity.ReasonKey.ToLower() == "bodytextdefine" && Data.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                    {
                        detail = this.Data.SourceDetails;
                    }
                    // Pairing is by __RowIndex first, then by ID; an unpaired match still sets
                    // needAuditing but adds no text.
                    var _detail = detail?.Where(s => s.__RowIndex == (item.__RowIndex)).FirstOrDefault();
                    if (_detail == null)
                    {
                        _detail = detail?.Where(s => s.ID == item.ID).FirstOrDefault();
                    }
                      
                    if (_detail != null)
                    {
                        _detail.Fullname = BillDefineSetUtils.GetFullname(db, (int)Data.BillType, ReasonEntity.ReasonKey.ToLower(), _detail);
                        // Entries are joined with no separator, e.g. prefix + name + "," + title +
                        // ":" + value.
                        strDetail += moreprefix + _detail.Fullname + "," + title + ":" + billDetailValue.ToString();
                    }
                }
            }
            OutTitle = strDetail;
            return needAuditing;
        }


        /// <summary>
        /// 文本匹配审核
        /// </summary>
        /// <param name="isMatchAudit">是否审核</param>
        /// <param name="matchType">匹配类型</param> 
        /// <param name="auditContent">审核内容</param>
        /// <returns></returns>
        public bool GetIsMatchAudit(bool isMatchAudit, int matchType, string billValue, string auditContent)
        {

            // Comparisons are ordinal and case-sensitive; e.g. value "ABC" with content "B"
            // matches under rule 3, while "abc" against "ABC" matches only under rule 2; other
            // rule numbers return the incoming flag.
            if (matchType == 1)//等于
            {
                isMatchAudit = billValue == auditContent;
            }
            else if (matchType == 2)//不等于
            {
                isMatchAudit = billValue != auditContent;
            }
            else if (matchType == 3)//包含
            {
                isMatchAudit = billValue.Contains(auditContent.ToString());
            }
           
            return isMatchAudit;
        }
        /// <param name="key">标题</param>
        /// <param name="billValue">表头单据文本定义的值</param>
        string StrResult(string key, string billValue)
        {

            // Formats the key and value as key:value.
            return string.Format("{0}:{1}", key, billValue.ToString());
        }
        string GetTextDefineColumnName()
        {
            // ReasonValue1 names the text field read from the header or detail entities.
            return ReasonEntity.ReasonValue1.ToString();
        }
        public override string[] ReasonKey()
        {
            // The detail logic compares the lower-cased reason key against literal names of these
            // keys.
            return new string[]{
                AuditingReasonSet.HeadTextDefine.ToString(),
                AuditingReasonSet.BodyTextDefine.ToString(),
                AuditingReasonSet.DownBodyTextDefine.ToString(),};
        }
    }
}
