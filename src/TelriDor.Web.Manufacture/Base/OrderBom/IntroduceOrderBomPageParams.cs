/*
 * Holds the filters for the order BOM list and tree, serialized with lower-case keys. The list
 * source reads the date range, DealBid, Eid, Comment, IfAudit, IfAttachFiles, OrderBy and Pid. The
 * tree source reads Pid, BillNumberId and Id. String filters default to empty rather than null.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class IntroduceOrderBomPageParams : IPageParams
    {
        public string Pid { get; set; } = string.Empty;//规格
        public string FullName { get; set; } = string.Empty;//品名
        public int BomId { get; set; }//BOM编号
        public long BillNumberId { get; set; }//单据id

        public string StartDate { get; set; } = string.Empty;   //交货日期的起始日期
        public string EndDate { get; set; } = string.Empty;     //交货日期的截止日期
        public string DealBid { get; set; } = string.Empty;     //成交单位的单位ID
        public string Eid { get; set; } = string.Empty;         //业务员的员工ID
        public string Comment { get; set; } = string.Empty;       //备注
        public int IfAudit { get; set; } = 1;   //数据分类 1.审核数据，0.未审核数据
        public int Id { get; set; }//明细表Id
        public int IfAttachFiles { get; set; } = -1;   //是否有附件 -1.所有，1.有附件，0.无附件
        public string OrderBy { get; set; } = string.Empty;
    }
}
