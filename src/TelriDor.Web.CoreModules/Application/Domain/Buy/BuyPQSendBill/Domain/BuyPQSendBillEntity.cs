using TelriDor;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain
{
    /// <summary>
    /// 采购送货单实体实体
    /// </summary>
    [TableMapper("Bill_BuyPQIndex")]
    public  class BuyPQSendBillEntity  : IEntity, IModel
    {
        /// <summary>
        /// 预申请单ID
        /// </summary> 
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }
        /// <summary>
        /// 预申请单日期
        /// </summary> 
        public  string BillDate { get; set; }
        /// <summary>
        /// 预申请单号
        /// </summary> 
        public  string BillCode { get; set; }
        /// <summary>
        /// 预申请单类型
        /// </summary> 
        public  BillType BillType { get; set; }
        /// <summary>
        /// 抬头
        /// </summary> 
        public  string Comment { get; set; }
        /// <summary>
        /// 库房ID
        /// </summary> 
        public  int SID { get; set; }
        /// <summary>
        /// 部门ID
        ///</summary> 
        public  int DID { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary> 
        public  int EID { get; set; }
        /// <summary>
        /// 制单人EID
        ///</summary> 
        public  int Maker { get; set; }
        /// <summary>
        /// 最后修改人EID
        ///</summary> 
        public  int Reviser { get; set; }
        /// <summary>
        /// 创建日期
        ///</summary> 
        public  System.DateTime CreateDate { get; set; }
        /// <summary>
        /// 客户ID（供应商）
        /// </summary> 
        public  int DealBID { get; set; }
        /// <summary>
        /// 摘要
        ///</summary> 
        public  string Explain { get; set; }
        /// <summary>
        ///单据时间
        ///</summary> 
        public  System.DateTime BillTime { get; set; }

        /// <summary>
        /// 最后修改时间
        ///</summary> 
        public  System.Nullable<System.DateTime> LastUpdateTime { get; set; }

        /// <summary>
        /// 是否草稿状态
        /// </summary> 
        public  bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary> 
        public  int IfAudit { get; set; }

        /// <summary>
        /// 审核人
        /// </summary> 
        public  int Auditor { get; set; }

        /// <summary>
        /// 检验状态
        /// </summary> 
        public  int IsQCDone { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary> 
        public  System.Nullable<System.DateTime> CheckTime { get; set; }

        /// <summary>
        /// 总数量
        /// </summary> 
        public  decimal TotalQty { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 附件ID列表
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public string FileIDList { get; set; }

        /// <summary>
        /// 表体
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public List<BuyPQSendBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义字段-表头
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义字段-表体
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 只修改核心数据
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public bool IsCoreDataModify { get; set; } = false;

        /// <summary>
        /// 全部修改
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public bool IsAllModify { get; set; } = false;
    }

    /// <summary>
    /// 采购送货单实体明表
    /// </summary>
    [TableMapper("Bill_BuyPQSendBill")]
    public class BuyPQSendBillDetailEntity
    {
        /// <summary>
        /// ID
        /// </summary> 
        [ColumnMapper(IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        /// 行索引
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        /// <summary>
        /// 采购送货单ID
        /// </summary> 
        public long BillNumberID { get; set; }
        /// <summary>
        /// 采购送货单本身单据类型
        /// </summary> 
        public  BillType BillType { get; set; }
        /// <summary>
        /// 数量
        /// </summary> 
        public  decimal Qty { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary> 
        public  int PID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public string FullName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary> 
        [ColumnMapper(IsIgnored = true)]
        public string UserCode { get; set; }

        /// <summary>
        /// 追溯类型
        /// </summary> 
        public  int PQType { get; set; }
        /// <summary>
        /// 追溯比率
        /// </summary> 
        public  decimal PQRatio { get; set; }
        /// <summary>
        /// 批次号ID
        /// </summary> 
        public  int ItemID { get; set; }
        /// <summary>
        /// 供应商批次号
        /// </summary> 
        public  string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary> 
        public  string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary> 
        public  string ValidDate { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary> 
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位消息
        /// </summary> 
        public string FloatUnitMsg { get; set; } = "";

        /// <summary>
        /// 浮动单位换算率
        /// </summary> 
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary> 
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary> 
        public  string Remarks { get; set; }

        /// <summary>
        /// 是否为草稿状态
        /// </summary> 
        public  bool Draft { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary> 
        public  long FromBillNumberID { get; set; }

        /// <summary>
        /// 订单BillID
        /// </summary> 
        public  long FromBillID { get; set; }

        /// <summary>
        /// 订单的单据类型
        /// </summary> 
        public  int FromBillType { get; set; }

        /// <summary>
        /// 显示次序
        /// </summary> 
        public  int ShowOrder { get; set; }

        /// <summary>
        /// 合格数
        /// </summary> 
        public decimal PQQualifiedQty { get; set; }
        /// <summary>
        /// 让步数
        /// </summary> 
        public decimal PQConcessionQty { get; set; }
        /// <summary>
        /// 拒收数
        /// </summary> 
        public decimal PQRejectQty { get; set; }
        /// <summary>
        /// 计算不合格数
        /// </summary> 
        public decimal PQFailQty { get; set; }
        /// <summary>
        /// 合格浮动数
        /// </summary> 
        public decimal PQQualifiedFloatQty { get; set; }
        /// <summary>
        /// 让步浮动数
        /// </summary> 
        public decimal PQConcessionFloatQty { get; set; }
        /// <summary>
        /// 拒收浮动数
        /// </summary> 
        public decimal PQRejectFloatQty { get; set; }
        /// <summary>
        /// 计算不合格浮动数
        /// </summary> 
        public decimal PQFailFloatQty { get; set; }

        /// <summary>
        /// 检验状态
        /// </summary> 
        public int IsQCDone { get; set; }

        /// <summary>
        /// 是否有子单据
        /// </summary> 
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 检验数
        /// </summary> 
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// 检验浮动数
        /// </summary> 
        public decimal PQReachFloatQty { get; set; }
    }
}
