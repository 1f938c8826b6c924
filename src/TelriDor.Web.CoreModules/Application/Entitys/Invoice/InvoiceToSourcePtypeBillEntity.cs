/*
 * Holds one record of plain values: identifiers, tax-inclusive and tax-exclusive totals, the
 * amount and quantity already invoiced, tax, rate, status flags and bill code and date. Every
 * member is an auto-property with no validation and no derived values. Callers must keep totals,
 * tax and rate consistent with each other. Numeric members start at zero and string members at
 * null until they are set.
 */
using TelriDor;
namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    /// <summary>
    /// JalviTec_InvoiceToSourcePtypeBill
    /// </summary>
    public class InvoiceToSourcePtypeBillEntity : IEntity, IModel
    {

        #region  Pubilc Property
        public int CID
        {
            get;
            set;
        }

        public int BID
        {
            get;
            set;
        }

        public int EID
        {
            get;
            set;
        }

        public int DID
        {
            get;
            set;
        }

        public long BillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// BillType here is a plain int, while BillDetailFileInfoEntity declares its BillType
        /// property with the BillType type.
        /// </summary>
        public int BillType
        {
            get;
            set;
        }

        public long ID
        {
            get;
            set;
        }

        public long PID
        {
            get;
            set;
        }

        public int ItemID
        {
            get;
            set;
        }

        public int MUID
        {
            get;
            set;
        }

        /// <summary>
        ///  含税金额
        /// </summary>
        public decimal TaxTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTaxTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 已开票金额
        /// </summary>
        public decimal InvoiceMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 不含税的 已开票金额 
        /// </summary>
        public decimal NInvoiceMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal MQTY
        {
            get;
            set;
        }

        /// <summary>
        /// 已开票数量
        /// </summary>
        public decimal InvoiceMQty
        {
            get;
            set;
        }

        /// <summary>
        /// 税金
        /// </summary>
        public decimal Tax
        {
            get;
            set;
        }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Rate
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks
        {
            get;
            set;
        }

        /// <summary>
        /// ShowOrder defaults to zero, so rows that never set it share the same order value.
        /// </summary>
        public int ShowOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 开票方式 0 按金额 1 按数量
        /// </summary>
        public int MakeoutMode
        {
            // The value is not checked against the two documented codes, and nothing here switches
            // between the amount and quantity fields based on it.
            get;
            set;
        }

        /// <summary>
        /// IsInvoiceDone and IsInvoiceStop are ints, not bools, so nothing here limits them to 0
        /// and 1.
        /// </summary>
        public int IsInvoiceDone
        {
            get;
            set;
        }

        public int IsInvoiceStop
        {
            get;
            set;
        }

        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// BillDate is kept as a string, so no date format is parsed or checked when it is set.
        /// </summary>
        public string BillDate
        {
            get;
            set;
        }

        /// <summary>
        /// 1 为看板单 0 为入库单
        /// </summary>
        public int InOrOut
        {
            // Any int is accepted; the two documented codes are not enforced.
            get;
            set;
        }





        #endregion
    }
}
