/*
 * Carries a request to push selected source rows into subcontract QC bills: groups of row ids per
 * source bill, plus flags for the pass or fail bill type, detail-level pushing and quantity
 * recording, and the acting user's id and name.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos
{
    public class GenerateSubcontractQCBillInput
    {
        /// <summary>
        /// 是否合格生产单
        /// </summary>
        public bool GenBillIsPass { get; set; }

        /// <summary>
        /// 用于下推质检相关的前端列表数据
        /// </summary>
        public List<GenQCBillParams> GenQCBillParams { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 判断是否是需要明细下推的单据
        /// </summary>
        public bool IsAllDetail { get; set; }

        /// <summary>
        /// 质检单对生产任务单、生产单和顺序汇报单下推都需要计算自制品出入库数量，会影响库存、制造成本的核算
        /// </summary>
        public bool Record { get; set; }

        public string PageId { get; set; }
    }

    public class GenQCBillParams
    {
        /// <summary>
        /// Each entry pairs one source bill number with the ids of the rows chosen from it.
        /// </summary>
        public long BillnumberId { get; set; }

        public List<long> Ids { get; set; }
    }
}
