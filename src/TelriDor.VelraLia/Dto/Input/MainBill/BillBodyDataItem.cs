using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// 业务单据--订单呼单--单据表身数据Item
    /// </summary>
    public class BillBodyDataItem
    {
        /// <summary>
        /// 单据产生方式（0:PC端手工录入,1:云办公ADS创建,2:云办公ADM创建,3:云办公OMS创建,4:接口传值生成,
        //                  5:云办公OMSH5创建,6:PDA创建,7:开启单据拆分创建,8:酚仲SCRM创建,
        //                  9:明细多单据合并创建,10:智能体创建）
        /// 从其他业务单据生成后赋值：从订单生成销售发货时，移动端创建时固定为6:PDA创建，其他类型的单据创建时则统一为接口传值生成 4
        /// </summary>
        public string SourceBillType { get; set; } = "";
        /// <summary>
        /// 赠品属性（0:正常行,1:折扣行,2:搭赠行,9:超领）
        /// </summary>
        public string GiftType { get; set; } = "0";

        /// <summary>
        /// Constructs the fee-share list up front so a new line never has a null BodyShareFeeList.
        /// A JSON body that sends null can still overwrite it.
        /// </summary>
        public BillBodyDataItem()
        {
            BodyShareFeeList = new List<BodyShareFeeData>();
        }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string AppBillID
        {
            // Ties this line to its bill head through the same AppBillID.
            get;
            set;
        }

        /// <summary>
        /// 源单据编号ID
        /// </summary>
        public string SourceBillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// 要修改的明细单据ID
        /// </summary>
        public string EditDetailID
        {
            // Set only when an existing detail row is being edited.
            get;
            set;
        }

        /// <summary>
        /// 订单来源单据类型
        /// </summary>
        public string OrderBillType
        {
            get;
            set;
        }

        /// <summary>
        /// 订单来源编号ID
        /// </summary>
        public string OrderBillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// 订单来源明细编号ID
        /// </summary>
        public string OrderDetailID
        {
            get;
            set;
        }

        /// <summary>
        /// 源单据明细编号ID
        /// </summary>
        public string SourceDetailID
        {
            get;
            set;
        }

        /// <summary>
        /// 行序号
        /// </summary>
        public string RowNum
        {
            // Row number that links this line to its rows in BodySerialList, BillGatherData and
            // BillImageData.
            get;
            set;
        }

        /// <summary>
        /// 有无序列号商品
        /// </summary>
        public string IfSerial
        {
            // Flag text; when the product is serial-tracked, the Serial field below holds the
            // serial numbers.
            get;
            set;
        }

        /// <summary>
        /// 借条形式
        /// </summary>
        public string UsedType
        {
            get;
            set;
        }

        /// <summary>
        /// 记录类型(0:商品记录,1:借入借条,2:借出借条)
        /// </summary>
        public string DataType
        {
            // Picks whether the row is a product or a borrow note. UsedType is only meaningful for
            // the borrow-note values.
            get;
            set;
        }

        /// <summary>
        /// 出货仓库ID
        /// </summary>
        public string KIDIn
        {
            // Despite the "In" suffix, the doc comment calls this the shipping (outgoing)
            // warehouse; KIDOut is the receiving one.
            get;
            set;
        }

        /// <summary>
        /// 出货仓编码
        /// </summary>
        public string KTypeCodeIn
        {
            get;
            set;
        }

        /// <summary>
        /// 出货仓名称
        /// </summary>
        public string KTypeNameIn
        {
            get;
            set;
        }

        /// <summary>
        /// 入货仓ID
        /// </summary>
        public string KIDOut
        {
            // Receiving warehouse, the counterpart to KIDIn.
            get;
            set;
        }

        /// <summary>
        /// 入货仓库编码
        /// </summary>
        public string KTypeCodeOut
        {
            get;
            set;
        }

        /// <summary>
        /// 入货仓库名称
        /// </summary>
        public string KTypeNameOut
        {
            get;
            set;
        }

        /// <summary>
        /// 出货库位ID
        /// </summary>
        public string CargoIDIn
        {
            get;
            set;
        }

        /// <summary>
        /// 出货库位名称
        /// </summary>
        public string CargoNameIn
        {
            get;
            set;
        }

        /// <summary>
        /// 入货库位ID
        /// </summary>
        public string CargoIDOut
        {
            get;
            set;
        }

        /// <summary>
        /// 入货库位名称
        /// </summary>
        public string CargoNameOut
        {
            get;
            set;
        }

        /// <summary>
        /// 商品品牌ID
        /// </summary>
        public string BrandTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 商品品牌名称
        /// </summary>
        public string BrandTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string VipID
        {
            get;
            set;
        }

        /// <summary>
        /// 会员卡卡号
        /// </summary>
        public string VipCardCode
        {
            get;
            set;
        }

        /// <summary>
        /// 参数ID
        /// </summary>
        public string AID
        {
            get;
            set;
        }

        /// <summary>
        /// 参数类型ID
        /// </summary>
        public string ATypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 参数类型编码
        /// </summary>
        public string ATypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 参数类型名称
        /// </summary>
        public string ATypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 商品类型属性 1：单商品记录，2：组装记录，3：拆卸记录
        /// </summary>
        public string PTypeType
        {
            // Values 2 and 3 mark assembly and disassembly rows, which relate to GroupPType and
            // GroupProductID.
            get;
            set;
        }

        /// <summary>
        /// 组装子件来源(0:自动从组合商品中获取)
        /// </summary>
        public string GroupPType
        {
            get;
            set;
        }

        /// <summary>
        /// 组商品ID
        /// </summary>
        public string GroupProductID
        {
            get;
            set;
        }

        /// <summary>
        /// 根据SID和PID最度商品库中智能判断获取到的商品ID
        /// </summary>
        public string GroupPID
        {
            // Product ID resolved on the server side, kept apart from the PID sent by the client.
            get;
            set;
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID
        {
            get;
            set;
        }

        /// <summary>
        /// 商品类型ID
        /// </summary>
        public string PTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 商品类型编码
        /// </summary>
        public string PTypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string PTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 商品规格
        /// </summary>
        public string Standard
        {
            get;
            set;
        }

        /// <summary>
        /// 商品型号
        /// </summary>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// 商品产地
        /// </summary>
        public string Area
        {
            get;
            set;
        }

        /// <summary>
        /// 商品成本单号
        /// </summary>
        public string GoodsCostOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 商品批号
        /// </summary>
        public string GoodsNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 商品生产日期
        /// </summary>
        public string ProduceDate
        {
            get;
            set;
        }

        /// <summary>
        /// 商品有效日期
        /// </summary>
        public string ValidDate
        {
            get;
            set;
        }

        /// <summary>
        /// 商品成本价格
        /// </summary>
        public string GoodsCostPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 成本核算方式（0:统计前月发出加权,1:统计月发出加权,2:先进先出,3:刷新动态月发出加权,4:指定序列号单价计价,5:制单时更新序列号单价计价,6:先进先出按制单时间,7:按辅仓库,8:配比法）
        /// </summary>
        public string CostingMethod
        {
            get;
            set;
        }

        /// <summary>
        /// 当前记录单位ID
        /// </summary>
        public string UID
        {
            // UID is the unit the quantity is entered in; MUID is the smallest unit. UnitRate
            // converts between them, e.g. UnitQty 2 at UnitRate 12 is 24 smallest units.
            get;
            set;
        }

        /// <summary>
        /// 当前记录最小单位ID
        /// </summary>
        public string MUID
        {
            get;
            set;
        }

        /// <summary>
        /// 最小单位转换率
        /// </summary>
        public string UnitRate
        {
            get;
            set;
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName
        {
            get;
            set;
        }

        /// <summary>
        //* 单价来源(0:手工输入,1:商品资料,2:商品采购价,3:商品销售价,4:经营异动价,5:商品历史价,6:箱条转换价,7:商品行商品成本价,8:商品备注价,9:商品参考成本价,10:超进价加超进幅度,11:超进价加超进幅度+整单折扣调整+整单赠品调整,12:序列号商品成本价格,13:商品VIP价,14:订单相同规格生成的发货回退价,15:商品VP销售价,16:商品移动平均成本价,17:商品历史单价,18:商品仓库采购价,19:商品历史单价方案1)
        /// </summary>
        public string PriceSource
        {
            // The value set for PriceSource is listed in the comment above; it is parsed as plain
            // text.
            get;
            set;
        }

        /// <summary>
        /// 库存系数
        /// </summary>
        public string StockQty
        {
            get;
            set;
        }

        /// <summary>
        /// 基础系数
        /// </summary>
        public string BaseQty
        {
            get;
            set;
        }

        /// <summary>
        /// 单位数量
        /// </summary>
        public string UnitQty
        {
            get;
            set;
        }

        /// <summary>
        /// 单价
        /// </summary>
        public string UnitPrice
        {
            // Total is meant to be UnitQty times UnitPrice, e.g. 3 × 5.00 = 15.00; nothing in this
            // class computes or checks it.
            get;
            set;
        }

        /// <summary>
        /// 金额
        /// </summary>
        public string Total
        {
            // N-prefixed fields are the internal-settlement values that sit beside each
            // customer-facing amount.
            get;
            set;
        }

        /// <summary>
        /// 内部结算单价
        /// </summary>
        public string NUnitPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 内部结算总值
        /// </summary>
        public string NTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣率
        /// </summary>
        public string Discount
        {
            // Discounted amounts follow from Discount, e.g. 100.00 at a rate of 0.9 gives
            // DiscountTotal 90.00.
            get;
            set;
        }

        /// <summary>
        /// 折扣单价
        /// </summary>
        public string DiscountPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣后金额
        /// </summary>
        public string DiscountTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 内部结算折扣价
        /// </summary>
        public string NDiscountPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 内部结算折扣后值
        /// </summary>
        public string NDiscountTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣后商品所属税种税率ID(若为为含税单价，则必填)
        /// </summary>
        public string TaxRate
        {
            // The doc comment makes this required when the price type is tax-inclusive; the head's
            // PriceType says which type applies.
            get;
            set;
        }

        /// <summary>
        /// 折扣后含税单价
        /// </summary>
        public string TaxPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣后含税总值
        /// </summary>
        public string TaxTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣后内结不含税单价
        /// </summary>
        public string NTaxPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣后内结不含税总值
        /// </summary>
        public string NTaxTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 税额
        /// </summary>
        public string TaxMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 内结利润
        /// </summary>
        public string NTaxMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public string SideUID
        {
            get;
            set;
        }

        /// <summary>
        /// 辅助单位换算比
        /// </summary>
        public string SideUnitRate
        {
            // Second unit, converted through SideUnitRate independently of UnitRate.
            get;
            set;
        }

        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string SideUnitName
        {
            get;
            set;
        }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public string SideUnitQty
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// 序列号汇总(每条序列号之间使用“⊕”分隔)
        /// </summary>
        public string Serial
        {
            // Several serials are joined with "⊕" in one string, e.g. "A1⊕A2" for two serials.
            get;
            set;
        }

        /// <summary>
        /// 是否服务类商品
        /// </summary>
        public string IsService
        {
            get;
            set;
        }

        /// <summary>
        /// 超领预授权账户{"AdminName": "" ,"AdminPwd": ""}
        /// </summary>
        public string UserOver
        {
            // Holds a JSON object as text, not a nested type, so the caller must serialize it
            // first.
            get;
            set;
        }

        /// <summary>
        /// 商品配取类型（0:配比类商品,1:配取类商品）
        /// </summary>
        public int PQType
        {
            // A plain int, so a missing JSON value binds as 0, which is the "配比类" (ratio-type)
            // value.
            get;
            set;
        }
        /// <summary>
        /// 维度分摊费用列表
        /// </summary>
        public List<BodyShareFeeData> BodyShareFeeList { get; set; }
        /// <summary>
        /// 序列号列表
        /// </summary>
        public List<BodySerialList> BodySerialList { get; set; }
    }
}
