using AutoMapper;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.GenBill
{
    /// <summary>
    /// 外协任务下推外协物料计划或者委外发料通知单入参
    /// </summary>
    public class SubcontractTaskToSubcontractMaterialParams
    {
        /// <summary>
        /// 生成单据类型
        /// </summary>
        public GenBillType GenBillType { get; set; }
        /// <summary>
        /// 自动审核
        /// </summary>
        public bool IsAutoPass { get; set; }
        /// <summary>
        /// 汇总类型
        /// </summary>
        public CollectType CollectType { get; set; }
        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int KoutID { get; set; }
        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KoutFullName { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int KinID { get; set; }
        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KinFullName { get; set; }
        /// <summary>
        /// 仓管员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 仓管员名称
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
        /// 外协对象
        /// </summary>
        public string ShowType { get; set; }


        /// <summary>
        /// 单据数量（生成单据张数）
        /// </summary>
        public int CollectCount { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 制单人名字
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 明细行
        /// </summary>
        public List<SubcontractTaskToSubcontractMaterialDetail> Details { get; set; }
    }

    /// <summary>
    /// One selected task row to push down. BillNumberID and ID together identify the source row,
    /// and BillCode is carried for messages and display.
    /// </summary>
    public class SubcontractTaskToSubcontractMaterialDetail
    {
        /// <summary>
        /// Header ID of the source task bill.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// This row ID is a long, while the product row DTO uses an int ID for the same kind of
        /// row. Values above int range would not fit back into that DTO.
        /// </summary>
        public long ID { get; set; }


        /// <summary>
        ///  外协工序单号
        /// </summary>
        public string BillCode { get; set; }

    }
    /// <summary>
    /// 外协任务下推外协客户送检单入参
    /// </summary>
    public class SubcontractTaskToSubcontractPQSendParams
    {
        /// <summary>
        /// 生成单据类型
        /// </summary>
        public GenBillType GenBillType { get; set; }
        /// <summary>
        /// 自动审核
        /// </summary>
        public bool IsAutoAudit { get; set; }
        /// <summary>
        /// 汇总类型
        /// </summary>
        public CollectType CollectType { get; set; }

        /// <summary>
        /// 检验员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 检验员名称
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
        /// 外协对象
        /// </summary>
        public string ShowType { get; set; }


        /// <summary>
        /// 单据数量（生成单据张数）
        /// </summary>
        public int CollectCount { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 制单人名字
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 明细行
        /// </summary>
        public List<SubcontractTaskToSubcontractPQSendDetail> Details { get; set; }
    }

    /// <summary>
    /// One selected task row for building a customer inspection bill. It has the same shape as
    /// SubcontractTaskToSubcontractMaterialDetail, so changes to one usually need to be made to the
    /// other.
    /// </summary>
    public class SubcontractTaskToSubcontractPQSendDetail
    {
        /// <summary>
        /// Header ID of the source task bill.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// Row ID as a long; see SubcontractTaskToSubcontractMaterialDetail.ID.
        /// </summary>
        public long ID { get; set; }


        /// <summary>
        ///  外协工序单号
        /// </summary>
        public string BillCode { get; set; }

    }

}
