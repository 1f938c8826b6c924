/*
 * Maps one received-message record to the Bill_ArAp_ReceivedMsg table through ORM attributes,
 * carrying a message reference, the bill's identifiers and type code, a free-text note, a group
 * number and an external open ID; it holds data only and has no behaviour.
 */
namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail.Entity
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.CompilerServices;
    using JalviTec.ORM;

    /// <summary>
    /// ID is an identity key and ReTime is marked as computed, so the database supplies both values
    /// on insert rather than taking the ones set here. BillNumberId, BillID, BID, CID and BillType
    /// are marked Required. The strings are length-limited: Comment to 1000 characters, GroupNumber
    /// and OpenID to 100 each.
    /// </summary>
    [System.SerializableAttribute()]
    [TableMapper("Bill_ArAp_ReceivedMsg")]
    public class ARAPReceivedMsgEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        /// <summary>
        /// 查询消息表编号
        /// </summary>
        [DefaultValue(0)]
        public long QueryMsgID { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required]
        [DefaultValue(0)]
        public long BillNumberId { get; set; }

        /// <summary>
        ///单据ID
        /// </summary>
        [Required]
        [DefaultValue(0)]
        public long BillID { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        [Required]
        [DefaultValue(0)]
        public long BID { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        [Required]
        [DefaultValue(0)]
        public long CID { get; set; }

        /// <summary>
        /// 单据类型
        /// 销售发票1，销售退货由1红冲生成
        /// 销售费用单11，费用单记录先填11红冲页填12
        /// 销售调整单14
        /// 采购发票2，采购退货由2红冲生成
        /// 采购费用单15，费用单记录先填15红冲页填16
        /// 采购调整单18
        /// </summary>
        [Required]
        [DefaultValue(0)]
        public int BillType { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        [MaxLength(1000)]
        public string Comment { get; set; }
        /// <summary>
        ///发送时间
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime ReTime { get; set; }
        /// <summary>
        /// 微信小程序返回的更新记录数
        /// </summary>
        [MaxLength(100)]
        public string GroupNumber { get; set; }

        /// <summary>
        /// 微信开放接口ID
        /// </summary>
        [MaxLength(100)]
        public string OpenID { get; set; }

    }
}
