using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity
{
    /// <summary>
    /// OrderBomProcedureEntity
    /// </summary>
    public class OrderBomProcedureEntity
    {
        #region 属性
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 产品BOMID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 下工序ID
        /// </summary>
        public int NextProcedureID { get; set; }

        /// <summary>
        /// 工序对应工作组ID
        /// </summary>
        public int WorkGroupID { get; set; }

        /// <summary>
        /// 工序对应车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 计价方式(工序工价、外协外发 用它等于1)(计件点工外加类别:0计件(现有),1点工(现有的),2加工费(未添加的),3包工包料,4外协外发(现有的))
        /// </summary>
        public int PricingType { get; set; }

        /// <summary>
        /// 工资
        /// </summary>
        public decimal Salary { get; set; }

        /// <summary>
        /// 小时工价
        /// </summary>
        public decimal SalaryHor { get; set; }

        /// <summary>
        /// 允许超步序转移
        /// </summary>
        public bool AllowOverMove { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 设备ＩＤ
        /// </summary>
        public int EquipmentID { get; set; }

        /// <summary>
        /// 排序由小到大
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 文件
        /// </summary>
        public string FileGuid { get; set; }
        #endregion
    }

    /// <summary>
    /// OrderBomSideProductEntity
    /// </summary>
    public class OrderBomSideProductEntity
    {
        #region 属性
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 副产品ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 产品BOMID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 基本数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 分配比例
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// 排序由小到大
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        #endregion
    }

    /// <summary>
    /// OrderBomEntity
    /// </summary>
    public class OrderBomEntity
    {
        #region 属性
        /// <summary>
        /// 产品BOMID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// BOM编码
        /// </summary>
        public string BomCode { get; set; }

        /// <summary>
        /// BOM名称
        /// </summary>
        public string BomName { get; set; }

        /// <summary>
        /// BOM版本
        /// </summary>
        public string BomVersion { get; set; }

        /// <summary>
        /// 固定时间(H)
        /// </summary>
        public decimal FixedTime { get; set; }

        /// <summary>
        /// 批注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 幵料说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 制单员
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改员
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核员
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 已审核
        /// </summary>
        public bool IfAudit { get; set; }

        /// <summary>
        /// 保存或审核状态
        /// </summary>
        public int SaveOrAudit { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public string LastUpDateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public string AuditTime { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public string BillTime { get; set; }

        /// <summary>
        /// 单据号码ＩＤ
        /// </summary>
        public long OrderBillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public int OrderBillId { get; set; }

        /// <summary>
        /// 来源BOMID
        /// </summary>
        public int FromBomID { get; set; }

        /// <summary>
        /// 来源BOM类型
        /// </summary>
        public int FromBomType { get; set; }

        /// <summary>
        /// 从哪个编码 产生
        /// </summary>
        public string BaseGuid { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public OrderBomTreeEntity Data { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        public List<OrderBomTreeEntity> Details { get; set; }

        /// <summary>
        /// pnode是否展示所有节点
        /// </summary>
        public bool IfPNodeShowAll { get; set; }

        /// <summary>
        /// 设计副产品信息
        /// </summary>
        public List<OrderBomSideProductEntity> SideProducts { get; set; }

        /// <summary>
        /// 设计工序信息
        /// </summary>
        public List<OrderBomProcedureEntity> Procedures { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineSideProducts { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineProcedures { get; set; }

        /// <summary>
        /// 工序--和工序工艺变为0，而副产品变为1
        /// </summary>
        public int ProcedureType{ get; set; }
        #endregion
    }

    /// <summary>
    /// OrderBomTreeEntity
    /// </summary>
    public class OrderBomTreeEntity
    {
        #region 属性
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 产品BOMID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 损耗率
        /// </summary>
        public decimal LossRate { get; set; }

        /// <summary>
        /// 需求量
        /// </summary>
        public decimal RequireQty { get; set; }

        /// <summary>
        /// 层次
        /// </summary>
        public decimal Level { get; set; }

        /// <summary>
        /// detailID
        /// </summary>
        public int DetailId { get; set; }

        /// <summary>
        /// 父detailID
        /// </summary>
        public int ParDetailId { get; set; }

        /// <summary>
        /// 父分配比率
        /// </summary>
        public decimal ParRate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 来源BOM类型
        /// </summary>
        public int FromBomType { get; set; }

        /// <summary>
        /// 来源BOMID
        /// </summary>
        public int FromBomID { get; set; }

        /// <summary>
        /// 来源BOMIDDetailID
        /// </summary>
        public int FromBomDetailID { get; set; }
        #endregion
    }
}
