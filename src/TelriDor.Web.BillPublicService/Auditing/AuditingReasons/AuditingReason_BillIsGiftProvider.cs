/*
 * Flags a bill whose detail rows contain gifts. Each row with IsGift set adds "赠品：" plus its
 * Fullname to a list. Any such row fires the check, using the stored reason text and the joined
 * list as remarks. A null detail list counts as empty, so the check does not fire.
 */
using System.Collections.Generic;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 明细赠品商品
    /// </summary>
    public class AuditingReason_BillIsGiftProvider : AuditingReasonBase
    {
        public AuditingReason_BillIsGiftProvider(IDbContextFactory factory) : base(factory)
        {

        }
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            //获取明细
            var detailsList = this.Data.Details ?? new List<AuditingReasonDetailsParams>();
            //内容组建
            bool hasRow = false;
            List<string> items = new List<string>();
            foreach (AuditingReasonDetailsParams details in detailsList)
            {
                if (details.IsGift)
                {
                    hasRow = true;
                    items.Add("赠品：" + details.Fullname);
                }
            }
            //内容输出
            if (hasRow)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                // The reason text is used as stored, with no values put into it.
                dto.Reason = ReasonEntity.ReasonText;
                dto.Remarks = ResultListToString(items);
            }
            
            return hasRow;
        }

       /// <summary>
        /// 获取校验依据Key
        /// </summary>
        /// <returns></returns>
        public override string[] ReasonKey()
        {
            return new string[] 
            { 
                 AuditingReasonSet.BillIsGift.ToString()//是否有赠品
            };
        }
    }
}
