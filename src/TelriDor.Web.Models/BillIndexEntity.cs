using System;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// A bill is identified by the pair of bill type and BillNumberID. A number alone is not
    /// enough, because the same detail tables hold several bill types.
    /// </summary>
    [Serializable]
    public class BillIndexEntity : IBillIndexEntity
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// ID号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        ///  获取枚举型值
        /// </summary>
        /// <returns></returns>
        public BillType ToEnum()
        {
            // A plain cast with no range check. An integer with no matching BillType member still
            // converts without throwing.
            return ((BillType)BillType);
        }

        /// <summary>
        /// Initializes a new instance of the BillIndexEntity class.
        /// </summary>
        public BillIndexEntity() { }

        /// <summary>
        /// Initializes a new instance of the BillIndexEntity class.
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberID"></param>
        public BillIndexEntity(int billType, long billNumberID)
        {
            // The BillType overload goes through ToInt and ends here, so both constructors set the
            // same two fields.
            BillType = billType;
            BillNumberID = billNumberID;
        }

        /// <summary>
        /// Initializes a new instance of the BillIndexEntity class.
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberID"></param>
        public BillIndexEntity(BillType billType, long billNumberID)
            : this(billType.ToInt(), billNumberID)
        {
        }

    }
}
