/*
 * Extends the bill-selection base with request-bill filters: date, audit state, supplier,
 * department, employee, product ids, code, maker and text fields, plus an encoded condition. The
 * constructor seeds OperatorId from the session.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class SelectRequestBillPageParam : SelectBillPageBaseParams
    {
        public SelectRequestBillPageParam()
        {
            // Read once at construction, so the value reflects the session that built the
            // instance.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public string RequestDate { get; set; }
        public string IfAudit { get; set; }
        public int SID { get; set; }
        public string DID { get; set; }
        public string EID { get; set; }
        public string PIDs { get; set; }
        public string BillCode { get; set; }
        public string MakerEID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// 查询条件（Hash格式的String，需要先解码）
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
