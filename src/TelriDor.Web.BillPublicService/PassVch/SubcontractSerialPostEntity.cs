using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// 过账 --委外加工出库单其它客户单独过账
    /// </summary>
    [Serializable]
    public class SubcontractSerialPostEntity : PassBillIndexEntity
    {
        /// <summary>
        /// Parameterless constructor; bill keys must then be assigned before posting.
        /// </summary>
        public SubcontractSerialPostEntity()
        {

        }
        /// <summary>
        /// Sets bill type and number through the base class; note the argument order is type, then
        /// number.
        /// </summary>
        public SubcontractSerialPostEntity(int billType, long billNumberID) : base(billType, billNumberID)
        {
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
       
        /// <summary>
        /// 明细表名字
        /// </summary>
        public string DetailsTableName { get; set; }
    
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
       
        /// <summary>
        /// 职员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 委外记录ID
        /// </summary>
        public int DealBID { get; set; }
    }
}
