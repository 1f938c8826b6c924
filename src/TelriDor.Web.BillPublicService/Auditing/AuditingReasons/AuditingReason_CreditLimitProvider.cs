/*
 * Flags a bill for auditing when the partner's projected arrears would exceed its credit limit.
 * HandleExecute calls ARValue to load the credit limit and the current receivable/payable balance
 * for the bill's BID and SID. It then adds the bill's total money to that balance and subtracts
 * the amounts paid in and the preference amount. When no usable limit exists, the rule does not
 * apply. When the limit is exceeded, the dto carries the reason entity's identifiers, its
 * ReasonText and a formatted arrears remark.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 超出信用额度审核
    /// </summary>
    public class AuditingReason_CreditLimitProvider : AuditingReasonBase
    {
        public AuditingReason_CreditLimitProvider(IDbContextFactory factory) : base(factory)
        {
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            decimal arapTotal = 0;
            decimal arLimit = -1;
            ARValue(Data.BID, Data.SID, ref arapTotal, ref arLimit);
            // -1 is the sentinel ARValue returns when there is no Bas_Btype_Credit row or its
            // Credit is null, so a partner without a limit is never flagged.
            if (arLimit == -1)
            {
                return false;
            }

            // Null amounts count as zero. Example: TotalMoney 500, arapTotal 1200, TotalInMoney
            // 200 and PreferenceMoney 50 give 1450, which is flagged against a limit of 1000.
            decimal totalArrears = (Data.TotalMoney ?? 0) + arapTotal
                                   - (Data.TotalInMoney ?? 0)
                                   - (Data.PreferenceMoney ?? 0);
            // The comparison is strict, so arrears exactly equal to the limit pass.
            if (totalArrears > arLimit)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                dto.Reason = ReasonEntity.ReasonText;
                dto.Remarks = string.Format("合计欠款：{0}元", DigitConfigSetting.FormaDigit(totalArrears, DigitType.Total));
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取往来单位的应收应付合计及信用额度
        /// </summary>
        public void ARValue(int bid, int sid, ref decimal arapTotal, ref decimal arLimit)
        {
            string limitSql = " SELECT ISNULL(Credit, -1) AS arlimit FROM Bas_Btype_Credit WHERE BID = @bid AND SID = @sid";
            string totalSql = string.Empty;
            // Balance per row is receivable minus payable minus pre-received plus pre-paid, summed
            // over matching rows. The outer ISNULL yields 0 when no rows match.
            totalSql += " SELECT  ISNULL(SUM(ISNULL(ARTotal, 0) - ISNULL(APTotal, 0) - ISNULL(PreARTotal, 0) ";
            totalSql += " + ISNULL(PreAPTotal, 0)),0) AS araptotal ";
            totalSql += " FROM Main_BType_ARAPTotal ";
            totalSql += " WHERE BID = @bid ";
            totalSql += "       AND SID = @sid ";

            using (IDbContext db = DBFactory.Create())
            {
                // The row is dynamic and is null when no credit row exists for this BID and SID.
                var limit = db.QueryFirstOrDefault(limitSql, new { bid, sid });
                if (limit != null)
                {
                    arLimit = (decimal)limit.arlimit;
                }
                else
                {
                    arLimit = -1;
                }

                var total = db.QueryFirstOrDefault(totalSql, new { bid, sid });
                if (total != null)
                {
                    arapTotal = total.araptotal;
                }
                else
                {
                    arapTotal = 0;
                }
            }
        }

        /// <summary>
        /// The key is the name of the CreditLimit member of AuditingReasonSet.
        /// </summary>
        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.CreditLimit.ToString() };
        }
    }
}
