/*
 * Extends the bill-selection base with filters for ask-response bills: bill and source types,
 * dates, states, ids, text fields, effect and expiry ranges, and an encoded condition string. The
 * constructor seeds OperatorId from the session.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class SelectAskResponseBillPageParam : SelectBillPageBaseParams
    {
        public SelectAskResponseBillPageParam()
        {
            // Copied once at construction, so a later session change does not update an existing
            // instance.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public int BillType { get; set; }
        public int SourceBillType { get; set; }
        public string ReachDate { get; set; }
        public string AskResponseState { get; set; }
        /// <summary>
        /// Held as a string here, while LoadRequestQueryParams and others keep IfAudit as an int.
        /// </summary>
        public string IfAudit { get; set; }
        public int SID { get; set; }
        public string PIDs { get; set; }
        public string DealBID { get; set; }
        public string BID { get; set; }
        public string DID { get; set; }
        public string EID { get; set; }
        public int Cid { get; set; }
        /// <summary>
        /// This lowercase kid is a string, unlike the int KID in PBUserCodeColumnSelectorPageParam.
        /// </summary>
        public string kid { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// An int rather than a bool, so values other than 0 and 1 can be stored.
        /// </summary>
        public int IsUnDeposit { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// 供应商回复单ID
        /// </summary>
        public string ARID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int Btypelx { get; set; }
        public string CheckEID { get; set; }
        /// <summary>
        /// 是否只查询自已录的单据
        /// </summary>
        public bool IsLoadSelf { get; set; }

        /// <summary>
        /// 生效开始时间
        /// </summary>
        public string EffectDateFrom { get; set; }

        /// <summary>
        /// 生效结束时间
        /// </summary>
        public string EffectDateTo { get; set; }

        /// <summary>
        /// 失效开始时间
        /// </summary>
        public string ExpireDateFrom { get; set; }

        /// <summary>
        /// 失效结束时间
        /// </summary>
        public string ExpireDateTo { get; set; }

        /// <summary>
        /// 查询条件（Hash格式的String，需要先解码）
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
