/*
 * Edit request for a trading unit that adds identity fields to the add model. Both BID and BTypeID
 * must be set to modify a record, while a BID of 0 or no BID marks a new record.
 */
namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 修改往来单位信息（没有修改名称的权限）
    /// </summary>
    public class ModifyBTypeModel : AddBTypeInfoModel
    {
        /// <summary>
        /// 往来单位ID--修改必须传值 新增的时候为0或者没有
        /// </summary>
        public string BID { get; set; }
        //级次
        public string Level { get; set; }
        /// <summary>
        /// 往来单位系统编号--修改必须传值
        /// </summary>
        public string BTypeID { get; set; }
        public string OldAddress { get; set; }
        public string NewAddress { get; set; }
        public string ModifyReason { get; set; }
    }
}
