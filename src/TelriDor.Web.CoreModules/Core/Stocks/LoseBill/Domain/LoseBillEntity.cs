using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 单据实体信息
    /// </summary>
    public class LoseBillEntity
    {
        /// <summary>
        /// 单据ID-BigInt
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单子类型(系统使用)
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 商户ID（多租户配置使用）
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 业务组织机构ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 往来客户ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 供应商ID【指定批次用】
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账人ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 单据总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 单据总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 业务说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 单据是否为草稿单
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 单据是否审核
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 是否红冲,0不红冲;1红冲
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 其他收支类别,0没收支;1暂估;2出售;3捐赠;4租赁;5抵债;
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 核算项目ID
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 往来核算编码控制
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 用友核销状态
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 含物流信息,1是0否
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 导入单类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 多核算项目集合
        /// </summary>
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<LoseBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 主档自定义字段
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 明细档自定义字段
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 是否跳过库存检测
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// 跳过成本核对（内部成本设置）
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;
        /// <summary>
        /// 单据关联附件ID集合
        /// </summary>
        public string FileIDList { get; set; }
    }
    /// <summary>
    /// 单据明细信息
    /// </summary>
    public class LoseBillDetailEntity
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据ID-BigInt
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 核算方式,1先进先出法;2加权平均法;
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 单据明细ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 商品输入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 单据明细列出库顺序号，先进先出的时候使用
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 商品批次号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 过期日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成品2013使用
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 成品2013使用单据明细用于区分前端是否可以输入成本单价--true可以进行成本价单价输入
        /// </summary>
        public bool IsInputCostPrice { get; set; } = false;
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 商品单价是否为辅助单位单价
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 单位组内单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 辅单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 辅单位数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 辅单位换算值
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 辅单位换算信息库见字段表
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 辅单位估价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 浮动单位id
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位换算比例
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位换算单位信息
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动单位换算数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 子商品ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 单据是否为草稿单
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否为期初
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 单据是否被红冲
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 床位ID--代商品使用
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 是否为返修业务
        /// </summary>
        public bool IfRepair { get; set; }
        /// <summary>
        /// 商品序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否管理序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号管理数量
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
    }

    /// <summary>
    /// 单据输出信息
    /// </summary>
    public class LoseBillOutputEntity : StocksModules_IndexBaseModel
    {
        /// <summary>
        /// Output shape of a loss bill for display. Only the issuing warehouse is carried, since a
        /// loss takes stock out of one warehouse and brings nothing in. IfAudit is a plain int
        /// here, while the input entity uses the IfAuditStatus enum, so a mapping between the two
        /// must convert the value. ImportType starts at -999 in both shapes, so an output built
        /// without a mapped value keeps -999 rather than 0.
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 过账人ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 单据总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 单据总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 是否有附件 为1时有附件
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 单据是否为草票
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 单据是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 是否红冲,0不红冲;1红冲
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 其他收支类别,0没收支;1暂估;2出售;3捐赠;4租赁;5抵债;
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 核算项目ID
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<LoseBillDetailOutputEntity> Details { get; set; }
        /// <summary>
        /// 往来核算编码控制
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 用友核销状态
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 导入单类型
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 调出仓库
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 多核算项目集合
        /// </summary>
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 主档自定义字段
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 明细档自定义字段
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

    }

    /// <summary>
    /// 单据明细输出信息
    /// </summary>
    public class LoseBillDetailOutputEntity : StocksModules_DetailsBaseModel, IPtypeEntityAgreeOn_Int
    {
        /// <summary>
        /// 商品输入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 单据明细列出库顺序号，先进先出的时候使用
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 商品批次号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 过期日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成品2013使用
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 成品2013使用单据明细用于区分前端是否可以输入成本单价--true可以进行成本价单价输入
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// Unlike the input detail, these members carry no descriptions of their own. Their
        /// meanings match the same-named members of LoseBillDetailEntity: supplier ID, cost unit
        /// price and cost amount. They redeclare names that may also exist on
        /// StocksModules_DetailsBaseModel, and a redeclared member hides the base one, so code that
        /// reads through the base type sees the base value.
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Cost unit price of the line. In the input shape, Total is the cost amount for Qty at
        /// this price, for example 4 × 2.50 = 10.00.
        /// </summary>
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// 辅单位估价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// Draft and RedWord repeat the header flags on each line, so a line can be shown on its
        /// own without loading the header.
        /// </summary>
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IfRepair { get; set; }
        /// <summary>
        /// Serial holds the serial numbers of the line. IfSerial marks whether the goods are
        /// serial-managed, and SerialLength is the count of managed serials.
        /// </summary>
        public string Serial { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        /// <summary>
        /// Free-text remarks in addition to Remarks on the base model, kept the same as the input
        /// detail's Remarks1 and Remarks2.
        /// </summary>
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// 商品是否为服务属性
        /// </summary>
        public bool IsService { get; set; } = false;
        /// <summary>
        /// 商品是否启用内部编号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
    }
}
