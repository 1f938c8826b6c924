using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// 过账 --自制件其它客户单独过账
    /// </summary>
    [Serializable]
    public class SelfMadeSerialPostEntity : PassBillIndexEntity
    {
        /// <summary>
        /// Parameterless constructor lets the entity be created before BillType and BillNumberID
        /// are set.
        /// </summary>
        public SelfMadeSerialPostEntity()
        {

        }

        /// <summary>
        /// Sets bill type and number through the base class.
        /// </summary>
        public SelfMadeSerialPostEntity(int billType, long billNumberID) : base(billType, billNumberID)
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
        /// 工位ID
        /// </summary>
        public int WID { get; set; }
        
    }
}
