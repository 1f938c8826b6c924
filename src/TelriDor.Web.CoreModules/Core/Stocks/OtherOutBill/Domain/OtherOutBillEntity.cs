using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.OtherBills;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    public class OtherOutBillEntity : IEntity
    {
        /// <summary>
        ///     单据单号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        ///     单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        ///     单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        ///     单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        ///     账套ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        ///     往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        ///     经办人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        ///     调入仓库
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        ///     调入仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        ///     调出仓库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        ///     调出仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        ///     部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///     核算项目
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///     制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        ///     修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        ///     审核人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        ///     制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        ///     修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        ///     审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        ///     记账时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        ///     总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///     总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        ///     会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        ///     摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        ///     备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///     红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        ///     草稿
        /// </summary>
        public bool Draft { get; set; }
 
        /// <summary>
        ///     审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        ///     是否红冲单据
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///     出库类型
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        ///     是否导入单据
        /// </summary>
        public bool IsImport { get; set; }

        /// <summary>
        ///     账户（多账户类型）
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        ///     应收应付科目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        ///     故障类型（1：审核后未记账红冲 2：核销后未审核红冲 3：正常）
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        ///     核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        ///     保存前审核标志 0未标记 1标记为发生
        /// </summary>
        public int IsRevisedAfterChecked { get; set; }

        /// <summary>
        ///     已追加
        /// </summary>
        public int IsAppended { get; set; }

        /// <summary>
        ///     当前时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        ///     是否物料
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        ///     多账户明细
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        ///     明细表
        /// </summary>
        public List<OtherOutBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 单据导入模式-与微信客户端保持一致
        /// 0 - 新增模式，即每次导入时都创建新数据.1 - 追加模式，导入数据时可选择追加至已有单据.2 - 更新模式，导入数据后根据所选字段更新库中已有数据.3 - 强制更新模式,导入数据后根据所选字段强制更新库中已有数据.4 - 合并相同商品所在行（注：商品名称为必选字段）
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 是否跳过库存成本计算
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;

        /// <summary>
        ///     是否全面修改过（录入方式）
        /// </summary>
        [IgnoreColumnAttribute]
        public bool IsAllModify { get; set; } = false;

        
        /// <summary>
        ///     核心数据是否被修改过，以触发审核未记账
        /// </summary>
        [IgnoreColumnAttribute]
        public bool IsCoreDataModify { get; set; } = false;


        /// <summary>
        ///     单据关联的自定义单据索引
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        ///     单据关联的自定义单据明细
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 单个单据保存时是否跳过虚拟库存检查
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        ///     附件ID列表
        /// </summary>
        public string FileIDList { get; set; }


    }

    /// <summary>
    ///     其他出库单表体实体
    /// </summary>
    public class OtherOutBillDetailEntity
    {
        /// <summary>
        ///     前端行索引，以便把服务端返回的数据返回到相关的行上
        /// </summary>
        public int __RowIndex { get; set; }


        /// <summary>
        ///     单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        ///     单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        ///     商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 核算方式
        /// <para>0移动加权平均（可负库存）</para>
        /// <para>1先进先出（不可负库存）</para>
        /// <para>2全月平均（可负库存）</para>
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///     商品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///     仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///     仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表体ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        ///     输入成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        ///     商品成本价
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        ///     批次编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        ///     生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        ///     有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        ///     商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        ///     是否输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        ///     是否红冲表体
        /// </summary>
        public byte RedWord { get; set; }

        /// <summary>
        ///     辅助核算
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///     数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///     单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///     金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///     是否商品的最小单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        ///     最小单位
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        ///     大单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        ///     大单位数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        ///     辅单位和最小单位的系数
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        ///     辅单位的辅助备注
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        ///     辅单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        ///     浮动单位
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        ///     浮动单位与基本单位的比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///     浮动单位的辅助备注
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        ///     浮动单位（显示）
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///     浮动单位数量（显示）
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        ///     物料ID （企业版版替换商品ID）
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        ///     核算项目ID （企业版替换辅助核分录ID）
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///     显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        ///     是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///     是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        ///     序列号:序列号之间用逗号分开
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        ///     多序列号跟踪（序列号之间用逗号分开）
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        ///     序列号列长
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        ///     备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        ///     备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        ///     批次，PDA有用
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        ///     商品名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;
    }
}
