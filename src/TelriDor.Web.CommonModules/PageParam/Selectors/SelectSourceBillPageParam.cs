/*
 * Filter values for choosing source bills, extending SelectBillPageBaseParams. Most filters come
 * as an id with a matching display name, such as SID with SFullName or CID with CFullName. The
 * constructor sets OperatorID from SessionManager.EID. Explain and Comment start as empty strings
 * rather than null.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 源单类型选单
    /// </summary>
    [System.Serializable]
    public class SelectSourceBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// Empty-string initialisers keep these two non-null unless a caller explicitly assigns
        /// null.
        /// </summary>
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";

        public SelectSourceBillPageParam()
        {
            OperatorID = SessionManager.EID;
        }

        /// <summary>
        /// BillType and OldBillType are separate values of the same enum.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 旧单据类型（由于客户端移除了旧的单据类型，导致有些接口会出错）
        /// </summary>
        public BillType OldBillType { get; set; }

        public string BillCode { get; set; }

        /// <summary>
        /// Nullable, so null means unset, distinct from 0; CID, by contrast, is a plain int that
        /// defaults to 0.
        /// </summary>
        public int? SID { get; set; } = null;
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }

        public string DealBID { get; set; }
        public string DealBName { get; set; }
        public string EID { get; set; }
        public string EFullName { get; set; }
        public string DID { get; set; }
        public string DFullName { get; set; }
        public string BID { get; set; }
        public string BFullName { get; set; }
        public string PID { get; set; }
        public string PFullName { get; set; }
        public string KID { get; set; }
        public string KFullName { get; set; }
        public string AreaId { get; set; }
        public string AreaFullName { get; set; }

        public string Maker { get; set; }
        public string MakerName { get; set; }
        /// <summary>
        /// IsInit and IsDetail default to 0 and false; IDs is a string left null when not given.
        /// </summary>
        public int OperatorID { get; set; }
        public int IsInit { get; set; }
        public bool IsDetail { get; set; }
        public string IDs { get; set; }

        public string Remarks { get; set; }

        public string DiyConditon { get; set; }
    }
}
