/*
 * Decides whether a bill must be audited because a user-defined numeric field falls inside a
 * configured range. HandleExecute first looks up the field's display name. It then reads the
 * bounds from ReasonValue1 and ReasonValue2 and derives a match type from which bounds exist. Next
 * it tests either the header value or each filtered detail row through GetIsMatchAudit. Detail
 * rows go through GetDetailsVerify, which shares the open database context and builds the remark
 * text from matched rows. On a match an AuditingReasonVerifyDto is filled; otherwise dto stays
 * null and false is returned.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto.AuditDefine;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 单据数字定义范围提供者
    /// </summary>
    public class AuditingReason_BillNumberDefineRegionProvider : AuditingReasonBase
    {
        public AuditingReason_BillNumberDefineRegionProvider(IDbContextFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// Returns true with a filled dto only when the field is displayed for this bill type, at
        /// least one bound parses, and the header value or some detail value is present and inside
        /// the range; every early exit returns false with dto null.
        /// </summary>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            decimal? numberDefineColumnValue;
            //数字定义字段名
            var numberDefineColumnName = GetNumberDefineColumnName();
            // The raw define name is used only to build the display lookup query; fullName is then
            // replaced by the display name that query returns.
            var fullName = BillDefineSetUtils.GetDefineName(numberDefineColumnName);
            //数字定义字段显示名称
            IDbContext db = DBFactory.Create();
            // The context is created before the try and disposed in finally, so it is released on
            // every early return as well as on exceptions.
            try
            {
                string defineSql = BillDefineSetUtils.GetDefineIsDisplay((int)Data.BillType, fullName, ReasonEntity.ReasonKey);
                fullName = db.QueryFirstOrDefault<string>(defineSql);
                // A null or blank display name means the field is not shown for this bill type and
                // reason key, so the reason does not apply.
                if (string.IsNullOrWhiteSpace(fullName))
                {
                    return false;
                }

                //范围开始值
                var regionBeginValue = GetRegionBeginValue();
                //范围结束值
                var regionEndValue = GetRegionEndValue();
                // With neither bound parseable there is no range to test; past this check at least
                // one bound exists, so matchtype always ends as 1, 2 or 3.
                if (!regionBeginValue.HasValue && !regionEndValue.HasValue)
                {
                    return false;
                }
                //是否需要审核
                string stringResult = "";
                int matchtype = 0;

                string title = "";
                // Type 1 is lower bound only (value >= begin), 2 is upper bound only (value <=
                // end), 3 is both, inclusive at each end; e.g. ReasonValue1 "10" with ReasonValue2
                // empty gives matchtype 1.
                if (regionBeginValue.HasValue && !regionEndValue.HasValue)
                {
                    matchtype = 1;
                    stringResult = string.Format("{0}大于等于{1}审核", ReasonEntity.ReasonTitle + "【" + fullName + "】", regionBeginValue);

                }
                else if (!regionBeginValue.HasValue && regionEndValue.HasValue)
                {
                    matchtype = 2;
                    stringResult = string.Format("{0}小于等于{1}审核", ReasonEntity.ReasonTitle + "【" + fullName + "】", regionEndValue);

                }
                else if (regionBeginValue.HasValue && regionEndValue.HasValue)
                {
                    matchtype = 3;
                    stringResult = string.Format("{0}从{1}至{2}审核", ReasonEntity.ReasonTitle + "【" + fullName + "】", regionBeginValue, regionEndValue);

                }
                bool needAuditing = false;
                // The key is lower-cased before comparing, so any key other than headnumberdefine,
                // including the body and down-body keys, takes the detail branch.
                if (ReasonEntity.ReasonKey.ToLower() == "headnumberdefine")
                {
                    // A missing header is replaced by an empty entity so GetDecimalValue can still
                    // be called; an absent value then leads to the false return below.
                    var _head = Data.UserDefineIndex ?? new TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity();
                    numberDefineColumnValue = _head.GetDecimalValue(numberDefineColumnName);
                    if (numberDefineColumnValue.HasValue == false)
                    {
                        return false;
                    }
                    needAuditing = GetIsMatchAudit(needAuditing, matchtype, numberDefineColumnValue, regionBeginValue, regionEndValue);
                    // Here the title holds a single header value after a leading newline, while
                    // the detail branch builds it from every matched row.
                    title = "\n" + ReasonEntity.ReasonTitle + "【" + fullName + "】" + ":" + numberDefineColumnValue.ToString();
                }
                else
                {
                    var details = Data.UserDefineDetail ?? new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                    // Receiving-side rows (InOrOut 1) are checked for the body key on single-body
                    // bill types and for the down-body key on bill types that are not double
                    // down-body; every other combination checks sending-side rows (InOrOut 0).
                    if ( (BillDefineSetUtils.GetSingleBodyBillType((int)Data.BillType) 
                        && ReasonEntity.ReasonKey.ToLower() == "bodynumberdefine" ) 
                        || (ReasonEntity.ReasonKey.ToLower() == "downbodynumberdefine" && !BillDefineSetUtils.GetDoubleDownBodyBillType((int)Data.BillType)))

                    {
                        details = details.Where(s => s.InOrOut == 1).ToList(); /*表身表明细--收方明细*/
                    }
                    else
                    {
                        details = details.Where(s => s.InOrOut == 0).ToList(); /*表身表明细--发方明细*/
                    }

                    // The bracketed reason title passed here is repeated in the text of every
                    // matched row.
                    needAuditing = GetDetailsVerify(db, details, needAuditing, matchtype, regionBeginValue, regionEndValue, ReasonEntity.ReasonTitle + "【" + fullName + "】", out string ouTitle); 
                      
                    title = ouTitle;
                }
                if (needAuditing)//需要审核  
                { //用自定义审核字段值占位符的原因标题 
                    var replaceBillAuditingReason = new ReplaceBillAuditingReason();
                    dto = new AuditingReasonVerifyDto();
                    // Auditing ID, level and step come from the configured reason so the result is
                    // attached to that audit step.
                    dto.AuditingID = this.ReasonEntity.AuditingID;
                    dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                    dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                    dto.Reason = replaceBillAuditingReason.ModifyReasonTitle(this.ReasonEntity.ReasonID, stringResult, (int)Data.BillType);
                    dto.Remarks = replaceBillAuditingReason.ModifyReasonTitle(ReasonEntity.ReasonID, title, (int)Data.BillType);
                }
                return needAuditing;
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }

        }

        /// <summary>
        /// 单据明细需要审核
        /// </summary>
        public bool GetDetailsVerify(IDbContext db, List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> details, bool isMatchAudit, int matchType, decimal? beginValue, decimal? endValue, string title, out string OutTitle)
        {
            decimal? billDetailValue = null;
            var strDetail = "";
            // moreprefix is computed once per call and written before each matched row's name.
            var moreprefix = BillDefineSetUtils.AlertFullname((int)Data.BillType, ReasonEntity.ReasonKey.ToLower());
            //需要审核
            bool needAuditing = false;
            // Null rows and rows with no numeric value are skipped; needAuditing turns true on the
            // first match and is never reset, so one matching row is enough.
            foreach (var item in details)
            {
                if (item == null)
                {
                    continue;
                }
                billDetailValue = item.GetDecimalValue(GetNumberDefineColumnName());
                if (billDetailValue.HasValue == false)
                {
                    continue;
                }
                // The previous row's result is passed in, but GetIsMatchAudit overwrites it for
                // match types 1 to 3, so each row is judged on its own value.
                isMatchAudit = GetIsMatchAudit(isMatchAudit, matchType, billDetailValue, beginValue, endValue);
                if (isMatchAudit)
                {
                    needAuditing = isMatchAudit;
                    // Display rows come from Details, or from SourceDetails for the down-body key
                    // on alert-message bill types and for the body key on sale-goods exchange
                    // bills.
                    var detail = this.Data.Details;
                    if (ReasonEntity.ReasonKey.ToLower() == "downbodynumberdefine" && BillDefineSetUtils.GetAlertMessageBillType((int)Data.BillType))
                    {
                        detail = this.Data.SourceDetails;
                    }
                    if (ReasonEntity.ReasonKey.ToLower() == "bodynumberdefine" && Data.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                    {
                        detail = this.Data.SourceDetails;
                    }
                    // A matched row is paired with its display row by __RowIndex first, then by
                    // ID; if neither matches, the row still sets needAuditing but adds no text.
                    var _detail = detail?.Where(s => s.__RowIndex == (item.__RowIndex)).FirstOrDefault();
                    if (_detail == null)
                    {
                        _detail = detail?.Where(s => s.ID == item.ID).FirstOrDefault();
                    }
                    if (_detail != null)
                    {
                        // Fullname on the display row is overwritten using the caller's db
                        // context; entries are joined with no separator, e.g. prefix + name + ","
                        // + title + ":12.5".
                        _detail.Fullname = BillDefineSetUtils.GetFullname(db, (int)Data.BillType, ReasonEntity.ReasonKey.ToLower(), _detail);
                        strDetail += moreprefix + _detail.Fullname + "," + title + ":" + billDetailValue.ToString();
                    }
                }
            }

            OutTitle = strDetail;
            return needAuditing;
        }


        /// <summary>
        /// 数字匹配审核
        /// </summary>
        /// <param name="isMatchAudit">是否审核</param>
        /// <param name="matchType">匹配类型</param>
        /// <param name="beginValue">开始范围</param>
        /// <param name="endValue">结束范围</param>
        /// <returns></returns>
        public bool GetIsMatchAudit(bool isMatchAudit, int matchType, decimal? billValue, decimal? beginValue, decimal? endValue)
        {

            // Nullable decimal comparisons are false when either side is null, so a missing value
            // never matches; any other matchType returns the incoming flag unchanged. Example:
            // begin 10, end 20, type 3: value 20 gives true, 20.01 gives false.
            if (matchType == 1)//开始范围
            {
                isMatchAudit = billValue >= beginValue && billValue.HasValue && beginValue.HasValue;
            }
            else if (matchType == 2)//结束范围
            {
                isMatchAudit = billValue <= endValue && billValue.HasValue && endValue.HasValue;
            }
            else if (matchType == 3)//开始-结束范围
            {
                isMatchAudit = billValue >= beginValue && billValue.HasValue && beginValue.HasValue && billValue <= endValue && billValue.HasValue && endValue.HasValue;
            }
            return isMatchAudit;
        }
        /// <param name="key">标题</param>
        /// <param name="billValue">单据表头数字定义的值</param>
        string StrResult(string key, decimal? billValue)
        {

            // A null value prints as an empty string after the colon.
            return string.Format("{0}:{1}", key, billValue.ToString());
        }
        /// <summary>
        /// 范围开始值
        /// </summary>
        /// <returns></returns>
        decimal? GetRegionBeginValue()
        {
            // ReasonValue1 is parsed as a decimal under the current culture; an empty or
            // unparseable value gives null, meaning no lower bound.
            if (decimal.TryParse((ReasonEntity.ReasonValue1 ?? "").ToString(), out decimal result))
            {
                return result;
            }
            else
            {
                return default(decimal?);
            }

        }
        /// <summary>
        /// 范围结束值
        /// </summary>
        /// <returns></returns>
        decimal? GetRegionEndValue()
        {
            // Same parsing as the lower bound, on ReasonValue2; null means no upper bound.
            if (decimal.TryParse((ReasonEntity.ReasonValue2 ?? "").ToString(), out decimal result))
            {
                return result;
            }
            else
            {
                return default(decimal?);
            }

        }
        string GetNumberDefineColumnName()
        {
            // ReasonValue3 names the numeric field read from the header or detail entities.
            return ReasonEntity.ReasonValue3.ToString();
        }

        public override string[] ReasonKey()
        {
            // HandleExecute and GetDetailsVerify compare the lower-cased reason key against
            // literal names of these keys.
            return new string[]{
                AuditingReasonSet.HeadNumberDefine.ToString(),
                AuditingReasonSet.BodyNumberDefine.ToString(),
                AuditingReasonSet.DownBodyNumberDefine.ToString(),};
        }
    }
}
