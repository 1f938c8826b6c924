using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save
{
    /// <summary>
    /// 结构模型-通用下推：自制品入库单生成参数
    /// </summary>
    [Serializable]
    public class GenSelfMadeReceiveBillInput
    {
        /// <summary>
        /// 必填：目标单据类型-需要生成的单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 必填：生成方式：-1智能生成；0按表头生成；1按表体明细行生成
        /// </summary>
        public int GenType { get; set; }
        /// <summary>
        /// 单据审核情况；-1全部；1已审；0未审
        /// </summary>
        public int GenBillIsPass { get; set; }
        /// <summary>
        /// 必填：生成范围：如:0,自身；1,所有下级;2,当前一级下级; 3,任务-->非任务单据Map
        /// </summary>
        public string GenScope { get; set; }
        /// <summary>
        /// 必填：生成行数（无限制号传-1）
        /// </summary>
        public int GridCount { get; set; }
        /// <summary>
        /// 必填：当前客户端记录功能菜单已经打开页面路径
        /// </summary>
        public bool Record { get; set; }
        /// <summary>
        /// 后台字段：前端所填写的PageID(记录的功能菜单或链入的页面)
        /// </summary>
        public string PageID { get; set; }
        /// <summary>
        /// 默认转入仓库
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 默认转入仓库名称
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 默认转入库房
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 默认转入库房名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 必填：入库汇总单据GenSelfMadeReceiveBill_Material_Output 明细List
        /// </summary>
        public List<GenSelfMadeReceiveBillDetail> Details { get; set; }
    }

    /// <summary>
    /// 结构模型-通用下推：自制品入库转销售出库单进货类型转换类
    /// </summary>
    [Serializable]
    public class GenSelfMadeReceiveBillDetail
    {
        /// <summary>
        /// Identifies the earlier document this row generates from; BillNumberID selects the bill
        /// and ID the detail line within it.
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// Line ID inside the bill named by BillNumberID; whether it is used depends on GenType,
        /// which chooses between header-level and line-level generation.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 通用下推参数暂时无意义，智能通用下推时为变化点类型
        /// </summary>
        public int FailType { get; set; }
        /// <summary>
        /// 通用下推前单据
        /// </summary>
        public int FailBillID { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
    }
}
