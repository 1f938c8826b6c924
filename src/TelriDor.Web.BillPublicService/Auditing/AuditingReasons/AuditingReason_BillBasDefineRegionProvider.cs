/*
 * Decides whether a bill goes to audit because a basic-data define field on the bill head or body
 * holds a value inside the configured audit set. HandleExecute reads the define column name from
 * ReasonValue1 and confirms the define is displayed for this bill type. It then expands the
 * comma-separated audit content into a list of IDs that includes descendants, and checks either
 * the head value or each selected body row against that list. Matching values are described
 * through GetBasFullName and BillDefineSetUtils. A positive result fills the dto with reason and
 * remark text passed through ReplaceBillAuditingReason.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto.AuditDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    public class AuditingReason_BillBasDefineRegionProvider : AuditingReasonBase
    {
        public AuditingReason_BillBasDefineRegionProvider
            (IDbContextFactory factory)
            : base(factory)
        {
        }
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            string BillValue = "";
            string outBillValue = "";
            string outTitle = "";
            string textDefineColumnName = GetTextDefineColumnName();
            string auditContent = this.ReasonEntity.AuditContent;
            int matchType = this.ReasonEntity.MatchingType;
            List<int> Ids;
            string title = BillDefineSetUtils.GetDefineName(textDefineColumnName);
            using (IDbContext db = this.DBFactory.Create())
            {
                // The define title is read again from the database for this bill type and reason
                // key; a blank result means the define is not shown for this bill, so the reason
                // cannot trigger.
                string sql = BillDefineSetUtils.GetDefineIsDisplay((int)Data.BillType, title, ReasonEntity.ReasonKey);
                title = db.QueryFirstOrDefault<string>(sql);
                if (string.IsNullOrWhiteSpace(title)) return false;
                if (string.IsNullOrEmpty(auditContent))
                {
                    return false;
                }
                // Ids holds the configured IDs plus all of their descendant rows, so a value under
                // a configured parent also counts as inside the set.
                Ids = GetBasDefine(db, auditContent);
                // Only the first full name found is shown, even when the audit content lists
                // several IDs.
                outBillValue = GetBasFullName(db, auditContent);

                string mstitle = "";
                bool IsMatchAudit = false;
                string retutnResult = "";
                string effctTitle = this.ReasonEntity.ReasonTitle + "【" + title + "】";
                // The texts read as equals (1), not equals (2), contains (3) and not contains (4),
                // but GetIsMatchAudit treats 3 like 1 and 4 like 2; any other type leaves mstitle
                // empty.
                if (matchType == 1)
                {
                    //  当值 = 自定义审核内容 审核
                    mstitle = string.Format("{0},等于自定义审核内容【{1}】审核", effctTitle, outBillValue);
                }
                else if (matchType == 2)
                {
                    //  当值<>自定义审核内容 审核
                    mstitle = string.Format("{0},不等于自定义审核内容【{1}】审核", effctTitle, outBillValue);
                }
                else if (this.ReasonEntity.MatchingType == 3)
                {
                    mstitle = string.Format("{0},包含自定义审核内容【{1}】审核", effctTitle, outBillValue);
                }
                else if (this.ReasonEntity.MatchingType == 4)
                {
                    mstitle = string.Format("{0},不包含自定义审核内容【{1}】审核", effctTitle, outBillValue);
                }

                if (this.ReasonEntity.ReasonKey.ToLower() == BillDefineSetKeyName.headbasdefine)
                {
                    UserDefineBillIndexEntity head = this.Data.UserDefineIndex ?? new UserDefineBillIndexEntity();
                    BillValue = head.GetStringValue(textDefineColumnName);
                    // An empty value or "0" counts as an unset define, so the head cannot trigger
                    // the reason.
                    if (string.IsNullOrEmpty(BillValue) || BillValue == "0")
                    {
                        return false;
                    }

                    retutnResult = GetBasFullName(db, BillValue);
                    IsMatchAudit = GetIsMatchAudit(IsMatchAudit, matchType, BillValue, Ids);
                    outTitle = "\n" + effctTitle + ":" + retutnResult.ToString();
                }
                else
                {
                    List<UserDefineBillDetailEntity> detailfile = this.Data.UserDefineDetail ?? new List<UserDefineBillDetailEntity>();
                    // Rows with InOrOut 1 are checked for body defines on single-body bill types
                    // and for down-body defines on bill types without a double down body; every
                    // other case checks rows with InOrOut 0.
                    if ((BillDefineSetUtils.GetSingleBodyBillType((int)Data.BillType) && this.ReasonEntity.ReasonKey.ToLower() == BillDefineSetKeyName.bodybasdefine)
                        || (this.ReasonEntity.ReasonKey.ToLower() == BillDefineSetKeyName.downbodybasdefine && !BillDefineSetUtils.GetDoubleDownBodyBillType((int)Data.BillType))
                        )
                    {
                        detailfile = detailfile.Where<UserDefineBillDetailEntity>(s => s.InOrOut == 1).ToList<UserDefineBillDetailEntity>();
                    }
                    else
                    {
                        detailfile = detailfile.Where<UserDefineBillDetailEntity>(s => s.InOrOut == 0).ToList<UserDefineBillDetailEntity>();
                    }
                    // For body rows, outTitle is the joined description of every matching row,
                    // without the leading newline used for the head.
                    IsMatchAudit = GetDetailsVerify(db, detailfile, IsMatchAudit, matchType, Ids, effctTitle, out retutnResult);
                    outTitle = retutnResult;
                }
                if (IsMatchAudit)
                {
                    var bbrr = new ReplaceBillAuditingReason();
                    dto = new AuditingReasonVerifyDto();
                    dto.AuditingID = this.ReasonEntity.AuditingID;
                    dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                    dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                    // Reason carries the rule text (mstitle) and Remarks the matched values
                    // (outTitle); both go through the same title replacement keyed by ReasonID and
                    // bill type.
                    dto.Reason = bbrr.ModifyReasonTitle(this.ReasonEntity.ReasonID, mstitle, (int)this.Data.BillType);
                    dto.Remarks = bbrr.ModifyReasonTitle(this.ReasonEntity.ReasonID, outTitle, (int)this.Data.BillType);
                }

                return IsMatchAudit;
            }
        }


        /// <summary>
        /// 表体自定义项 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="details"></param>
        /// <param name="isMatchAudit"></param>
        /// <param name="matchType">匹配类型</param>
        /// <param name="Ids"></param>
        /// <param name="title"></param>
        /// <param name="OutTitle"></param>
        /// <returns></returns>
        public bool GetDetailsVerify(IDbContext db, List<UserDefineBillDetailEntity> details, bool isMatchAudit, int matchType, List<int> Ids, string title, out string OutTitle)
        {
            string BillValue = "";
            string outBillValue = "";

            // gzKey is a per-bill-type label written in front of each matched row's full name in
            // the remark.
            string gzKey = BillDefineSetUtils.AlertFullname((int)Data.BillType, this.ReasonEntity.ReasonKey.ToLower());

            string outTitle = "";
            bool BoolResult = false;
            // BoolResult turns true on the first matching row and stays true; for match types 1 to
            // 4 the flag is recomputed per row, so one row's result does not carry into the next.
            foreach (UserDefineBillDetailEntity s in details)
            {
                if (s == null) continue;
                BillValue = s.GetStringValue(GetTextDefineColumnName());
                if (string.IsNullOrEmpty(BillValue) || BillValue == "0")
                {
                    continue;
                }
                isMatchAudit = GetIsMatchAudit(isMatchAudit, matchType, BillValue, Ids);
                if (isMatchAudit)
                {
                    BoolResult = isMatchAudit;
                    outBillValue = GetBasFullName(db, BillValue);
                    // The matched define row is mapped back to a bill detail row to get its
                    // display name; for down-body defines on alert-message bill types, and body
                    // defines on SALEGOODS_EXCHANGE_VCHTYPE bills, the source details are searched
                    // instead.
                    var details_d = Data.Details;
                    if (this.ReasonEntity.ReasonKey.ToLower() == BillDefineSetKeyName.downbodybasdefine
                            && BillDefineSetUtils.GetAlertMessageBillType((int)Data.BillType))
                    {
                        details_d = Data.SourceDetails;
                    }
                    if (this.ReasonEntity.ReasonKey.ToLower() == BillDefineSetKeyName.bodybasdefine
                        && (int)Data.BillType == (int)BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                    {
                        details_d = Data.SourceDetails;
                    }
                    // Lookup is by __RowIndex first and falls back to ID; when neither finds a
                    // row, the match still sets the result but adds no remark text.
                    AuditingReasonDetailsParams bDetail = details_d == null ? null :
                         details_d.Where(a => a.__RowIndex == s.__RowIndex).FirstOrDefault();
                    if (bDetail == null)
                    {
                        bDetail = details_d == null ? null :
                            details_d.Where(a => a.ID == s.ID).FirstOrDefault();

                    }
                    if (bDetail != null)
                    {
                        // The computed full name is written onto the detail row object itself,
                        // then "label + name,title:value" is appended to the remark.
                        bDetail.Fullname = BillDefineSetUtils.GetFullname(db, (int)Data.BillType, this.ReasonEntity.ReasonKey.ToLower(), bDetail);
                        outTitle = outTitle + gzKey + bDetail.Fullname + "," + title + ":" + outBillValue.ToString();
                    }
                }
            }

            OutTitle = outTitle;
            return BoolResult;
        }
        /// <param name="isMatchAudit">是否匹配 默认 false</param>
        /// <param name="matchType">匹配类型</param>
        /// <param name="billValue">业务值</param>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public bool GetIsMatchAudit(bool isMatchAudit, int matchType, string billValue, List<int> Ids)
        {
            // billValue must parse as an Int32, since Convert.ToInt32 throws on other text.
            // Example: Ids [5, 7] and billValue "7" give true for type 1 or 3 and false for 2 or
            // 4; type 0 returns the incoming flag unchanged.
            int valueID = Convert.ToInt32(billValue);
            if (matchType == 1 || matchType == 3)
            {
                isMatchAudit = Ids.Contains(valueID);
            }
            else if (matchType == 2 || matchType == 4)
            {
                isMatchAudit = !Ids.Contains(valueID);
            }
            return isMatchAudit;
        }
        public List<int> GetBasDefine(IDbContext db, string auditContent)
        {
            // GetBasTable maps the define column to the basic-data table and the key column it
            // references.
            var define = BillDefineSetUtils.GetBasTable(GetTextDefineColumnName());
            // The recursive CTE starts from rows whose key is in the split audit content, then
            // keeps adding rows whose parid equals a found row's typeid, so the result holds the
            // chosen nodes and all their descendants; only the content is a parameter, while the
            // table and column names are formatted in.
            string sql = string.Format(@"with temp(Id, typeid) as (
                          select {0} as Id, typeid from {1} a inner join  f_split(@auditContent,',')b on a.{2} = b.a
	                      union all
                          select a.{3} as Id,a.typeid from {4} a inner join temp b on a.parid = b.typeid
                    )   select Id from temp", define.Filed, define.table, define.Filed, define.Filed, define.table);
            var p = new SqlDbParameters();
            p.Add("@auditContent", auditContent);
            var listResult = db.Query<int>(sql, p).ToList();
            return listResult;
        }

        public string GetBasFullName(IDbContext db, string BillValue)
        {
            var define = BillDefineSetUtils.GetBasTable(GetTextDefineColumnName());
            string sql = string.Format(@"select fullname from {0} a 
                            inner join  f_split(@billValue,',')b on a.{1} = b.a", define.table, define.Filed);
            var p = new SqlDbParameters();
            p.Add("@billValue", BillValue);
            // Returns the first full name, or "" when no row matches, so callers never receive
            // null.
            string outBillValue = db.Query<string>(sql, p).FirstOrDefault();
            return outBillValue ?? "";
        }

        string StrResult(string key, string billValue)
        {
            // Formats the pair as "key:value".
            return string.Format("{0}:{1}", key, billValue.ToString());
        }

        string GetTextDefineColumnName()
        {
            // ReasonValue1 holds the name of the define column read from head and body rows.
            return ReasonEntity.ReasonValue1.ToString();
        }

        public override string[] ReasonKey()
        {
            // Registers this provider for the head, body and down-body basic-data define reasons.
            return new string[] { AuditingReasonSet.HeadBasDefine.ToString(),
                AuditingReasonSet.BodyBasDefine.ToString(),
                               AuditingReasonSet.DownBodyBasDefine.ToString()
            };
        }
    }
}
