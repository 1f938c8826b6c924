using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    #region 表头
    /// <summary>
    ///     报溢单索引表、表头
    /// </summary>
    public class OverFlowBillEntity
    {
        /// <summary>
        ///     单据编号号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        ///     日期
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
        ///     帐户
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        ///     往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        ///     业务员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        ///     入库部门
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        ///     出库（源）部门
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        ///     部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///     分支机构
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
        ///     审核过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        ///     创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        ///     最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        ///     审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        ///     过账日期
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
        ///     是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///     审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        ///     是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///     出入类别
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        ///     核算类别
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        ///     核算项目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        ///     核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        ///     是否全融合
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        ///     核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        ///     预设价格套
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 多帐户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        #region 表体
        /// <summary>
        ///     明细信息
        /// </summary>
        public List<OverFlowBillDetailEntity> Details { get; set; }
        #endregion

        /// <summary>
        /// 自定义信息
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义信息
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 关联文件
        /// </summary>
        public string FileIDList { get; set; }

    }
    #endregion

    #region 表体
    /// <summary>
    ///     表体
    /// </summary>
    public class OverFlowBillDetailEntity
    {
        /// <summary>
        /// 客户端传来的行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        ///     索引表标识
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///     备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        ///     标识
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 预设价格
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 出库顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 商品单号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 出库单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 是否预设价格
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        ///     仓库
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
        /// 单位类型
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        ///     单位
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
        ///     大单位比率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        ///     大单位信息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        ///     大单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        ///     辅助单位
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        ///     辅助单位比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///     辅助单位信息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///     辅助单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        ///     货位
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        ///     规格
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///     顺序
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
        ///     出入类型
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///     部门
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///     是否已修复单据
        /// </summary>
        public int IfRepair { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 自定义备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 自定义备注2
        /// </summary>
        public string Remarks2 { get; set; }
    }
    #endregion
}
