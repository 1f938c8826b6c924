using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity
{
    /// <summary>
    /// BOM header that owns three child collections: material lines, side products and procedure
    /// steps. Each collection has a matching user-defined list. A collection that is not assigned
    /// stays null, so callers must handle null as well as empty. The user-defined lists carry extra
    /// field values for the same three parts and are meant to stay aligned with Detail,
    /// SideProducts and Procedures.
    /// </summary>
    public class BomIndexEntity
    {
        /// <summary>
        /// 控制明细区行数
        /// </summary>
        public int MaxRow { get; set; }

        /// <summary>
        /// ID--(年月日+3顺序位+1"0")
        /// 生成规则见系统设置
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 编码(BOM变动影响产品)
        /// </summary>
        public string BomCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string BomName { get; set; }

        /// <summary>
        /// bom类别
        /// </summary>
        public int BomTypeId { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public int PId { get; set; }

        /// <summary>
        /// 品名规格编码
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string BomVersion { get; set; }

        /// <summary>
        /// 标准工时
        /// </summary>
        public decimal FixedTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 制单ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 已审核
        /// </summary>
        public bool IfAudit { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public string LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public string AuditTime { get; set; }

        /// <summary>
        /// 单据日期时间
        /// </summary>
        public string BillTime { get; set; }

        /// <summary>
        /// 0-保存1-审核2-删除
        /// </summary>
        public int SaveOrAudit { get; set; }

        public string BaseGuid { get; set; }

        /// <summary>
        /// 0=固定工序，1=流水式零时工序
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// BOM明细
        /// </summary>
        public List<BomDetailEntity> Detail { get; set; }

        /// <summary>
        /// bom附:半机品
        /// </summary>
        public List<BomSideProductEntity> SideProducts { get; set; }

        /// <summary>
        /// bom附: 工序明细
        /// </summary>
        public List<BomProcedureEntity> Procedures { get; set; }

        #region ——自定义——
        /// <summary>
        /// 头表
        /// </summary>
		public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
		public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 附1:半成品
        /// </summary>
		public List<UserDefineBillDetailEntity> UserDefineSideProducts { get; set; }

        /// <summary>
        /// 附2
        /// </summary>
		public List<UserDefineBillDetailEntity> UserDefineProcedures { get; set; }
        #endregion
    }

    /// <summary>
    /// BOM表头转换模型
    /// </summary>
    /// <remarks>
    /// 需求来自查询界面,用于给查询界面传值对应于编码与名称
    /// 该类型主要用于重写自定义字段值
    /// </remarks>
    public class BomIndexTranferModel : BomIndexDefine
    {
        /// <summary>
        /// BOM编码
        /// </summary>
        public string BomCode { get; set; }
        /// <summary>
        /// BOM名称
        /// </summary>
        public string BomName { get; set; }

        /// <summary>
        /// Text form of the BOM category. The header entity keeps the category as the int
        /// BomTypeId.
        /// </summary>
        public string BomType { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductionCode { get; set; }

        /// <summary>
        /// 品名规格
        /// </summary>
        public string ItemCode { get; set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        public decimal ProductionQty { get; set; }

        /// <summary>
        /// Version text copied through unchanged from the header.
        /// </summary>
        public string BomVersion { get; set; }

        /// <summary>
        /// Carries the header's decimal FixedTime as a decimal, despite the name.
        /// </summary>
        public decimal FixedTimeStr { get; set; }

        /// <summary>
        /// Remark copied from the header's Comment field.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 规则说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// Text form of the procedure type, which the header stores as an int (0 or 1).
        /// </summary>
        public string ProcedureType { get; set; }
    }
    /// <summary>
    /// 基础BOM头表自定义
    /// </summary>
    /// <remarks>
    /// 重写后,其他功能不变
    /// </remarks>
    public class BomIndexDefine
    {
        /// <summary>
        /// 自定义变量1
        /// </summary>
        public string IndexUd1 { get; set; }

        /// <summary>
        /// 自定义变量2
        /// </summary>
        public string IndexUd2 { get; set; }

        /// <summary>
        /// 自定义变量3
        /// </summary>
        public string IndexUd3 { get; set; }

        /// <summary>
        /// 自定义变量4
        /// </summary>
        public string IndexUd4 { get; set; }

        /// <summary>
        /// 自定义变量5
        /// </summary>
        public string IndexUd5 { get; set; }

        /// <summary>
        /// 自定义变量6
        /// </summary>
        public string IndexUd6 { get; set; }

        /// <summary>
        /// 自定义变量7
        /// </summary>
        public string IndexUd7 { get; set; }

        /// <summary>
        /// 自定义变量8
        /// </summary>
        public string IndexUd8 { get; set; }

        /// <summary>
        /// 自定义变量9
        /// </summary>
        public string IndexUd9 { get; set; }

        /// <summary>
        /// 自定义变量10
        /// </summary>
        public string IndexUd10 { get; set; }

        /// <summary>
        /// 自定义变量11
        /// </summary>
        public string IndexUd11 { get; set; }

        /// <summary>
        /// 自定义变量12
        /// </summary>
        public string IndexUd12 { get; set; }

        /// <summary>
        /// 自定义变量13
        /// </summary>
        public string IndexUd13 { get; set; }

        /// <summary>
        /// 自定义变量14
        /// </summary>
        public string IndexUd14 { get; set; }

        /// <summary>
        /// 自定义变量15
        /// </summary>
        public string IndexUd15 { get; set; }

        /// <summary>
        /// 自定义变量16
        /// </summary>
        public decimal? IndexUd16 { get; set; }

        /// <summary>
        /// 自定义变量17
        /// </summary>
        public decimal? IndexUd17 { get; set; }

        /// <summary>
        /// 自定义变量18
        /// </summary>
        public decimal? IndexUd18 { get; set; }

        /// <summary>
        /// 自定义变量19
        /// </summary>
        public decimal? IndexUd19 { get; set; }

        /// <summary>
        /// 自定义变量20
        /// </summary>
        public decimal? IndexUd20 { get; set; }

        /// <summary>
        /// 自定义变量21
        /// </summary>
        public decimal? IndexUd21 { get; set; }

        /// <summary>
        /// 自定义变量22
        /// </summary>
        public decimal? IndexUd22 { get; set; }

        /// <summary>
        /// 自定义变量23
        /// </summary>
        public decimal? IndexUd23 { get; set; }

        /// <summary>
        /// 自定义变量24
        /// </summary>
        public decimal? IndexUd24 { get; set; }

        /// <summary>
        /// 自定义变量25
        /// </summary>
        public decimal? IndexUd25 { get; set; }
    }
}
