using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// 业务单据--订单呼单--单据主信息
    /// </summary>
    public class BillHeadData
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string AppBillID
        {
            // Bill ID that each list in SubmitBillReqData refers back to.
            get;
            set;
        }

        /// <summary>
        /// 订单来源类型
        /// </summary>
        public string SourceBillType
        {
            get;
            set;
        }

        /// <summary>
        /// 是否修改的单据（0:不修改,1:修改）
        /// </summary>
        public string IfEditBill
        {
            // When this is "1", EditBillNumberID must be given.
            get;
            set;
        }

        /// <summary>
        /// 要修改的单据编号ID(修改单据时必传)
        /// </summary>
        public string EditBillNumberID
        {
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
        /// 业务类型ID
        /// </summary>
        public string BusineTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 要制单的单据类型ID
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType
        {
            // Sent and read as the enum name because of StringEnumConverter; an unknown name fails
            // deserialization.
            get;
            set;
        }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName
        {
            get;
            set;
        }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate
        {
            get;
            set;
        }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string ArriveDate
        {
            get;
            set;
        }

        /// <summary>
        /// 币种ID
        /// </summary>
        public string CID
        {
            get;
            set;
        }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CurrencyName
        {
            get;
            set;
        }

        /// <summary>
        /// 汇率
        /// </summary>
        public string Rate
        {
            get;
            set;
        }

        /// <summary>
        /// 折扣率
        /// </summary>
        public string Discount
        {
            get;
            set;
        }

        /// <summary>
        /// 税率ID
        /// </summary>
        public string TaxRate
        {
            get;
            set;
        }

        /// <summary>
        /// 单据单价类别 （0:价格未定,1:含税单价,2:不含税单价）
        /// </summary>
        public string PriceType
        {
            // Decides whether TaxPrice and TaxRate on each line are required.
            get;
            set;
        }

        /// <summary>
        /// 职员ID
        /// </summary>
        public string SID
        {
            get;
            set;
        }

        /// <summary>
        /// 职员编码
        /// </summary>
        public string STypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 职员名称
        /// </summary>
        public string STypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 往来对象ID
        /// </summary>
        public string BID
        {
            get;
            set;
        }

        /// <summary>
        /// 往来对象编码
        /// </summary>
        public string BTypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 往来对象名称
        /// </summary>
        public string BTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 交易客户ID
        /// </summary>
        public string DealBID
        {
            get;
            set;
        }

        /// <summary>
        /// 交易客户编码
        /// </summary>
        public string DealBTypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 交易客户名称
        /// </summary>
        public string DealBTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 出货仓库ID
        /// </summary>
        public string KIDIn
        {
            // The head's warehouses sit beside the per-line KIDIn and KIDOut; which one wins is
            // decided elsewhere.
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
        /// 部门ID
        /// </summary>
        public string DID
        {
            get;
            set;
        }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DTypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 店铺ID
        /// </summary>
        public string EID
        {
            get;
            set;
        }

        /// <summary>
        /// 店铺编码
        /// </summary>
        public string ETypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 店铺名称
        /// </summary>
        public string ETypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 制单员ID
        /// </summary>
        public string UserID
        {
            get;
            set;
        }

        /// <summary>
        /// 制单员名称
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总方式（0:单据配置自动判定,1:按明细/按行,2:按商品,3:按批商品,4:按序列号）
        /// </summary>
        public string GatherMode
        {
            get;
            set;
        }

        /// <summary>
        /// 商品ID列表
        /// <para>格式：["商品ID1","商品ID2", ……]</para>
        /// </summary>
        public string PTypeItems
        {
            // A JSON array held as one string, not as a list.
            get;
            set;
        }

        /// <summary>
        /// 源单据编号ID
        /// </summary>
        public string SourceBillNumberID
        {
            // The totals from here on default to "0" so an empty head still serializes numeric
            // text.
            get;
            set;
        } = "0";

        /// <summary>
        /// 预警天数
        /// </summary>
        public string AlertDay
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据数量
        /// </summary>
        public string BillQty
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据金额
        /// </summary>
        public string BillTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据内部结算金额
        /// </summary>
        public string NBillTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据税额
        /// </summary>
        public string BillTaxTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据内部结算税额
        /// </summary>
        public string NBillTaxTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 优惠金额总值
        /// </summary>
        public string PreferenceTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 折扣金额
        /// </summary>
        public string DiscountMoney
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算折扣金额
        /// </summary>
        public string NDiscountMoney
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算优惠金额总值
        /// </summary>
        public string NPreferenceTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 优惠后单据金额
        /// </summary>
        public string BillTotalAfterPreference
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算优惠后单据金额
        /// </summary>
        public string NBillTotalAfterPreference
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据税额（由商品金额含税 得到的税额）
        /// </summary>
        public string TaxMoney
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算单据税额
        /// </summary>
        public string NTaxMoney
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 费用收付款方式（0:流程处理,1:业务员现收现付,2:延后由财务处理）
        /// </summary>
        public string FeePayType
        {
            // The values listed are 0 to 2, but Explain mentions FeePayType = 3.
            get;
            set;
        } = "0";

        /// <summary>
        /// 单据费用总值
        /// </summary>
        public string FeeTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算单据费用总值
        /// </summary>
        public string NFeeTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 控制的费用总值
        /// </summary>
        public string FeePayTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算控制的费用总值
        /// </summary>
        public string NFeePayTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 付款总值
        /// </summary>
        public string PayTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 内部结算付款总值
        /// </summary>
        public string NPayTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 完结金额
        /// </summary>
        public string NCompleteTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 初始完结金额
        /// </summary>
        public string IniCompleteTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 初始内部结算完结金额
        /// </summary>
        public string IniNCompleteTotal
        {
            get;
            set;
        } = "0";

        /// <summary>
        /// 说明(当单据费用收付款方式(FeePayType)=3时传入)
        /// 3:延后由财务处理  3:尾款由财务处理中的尾款及发货对账单摘要
        /// </summary>
        public string Explain
        {
            // Defaults to empty rather than "0" because this is free text.
            get;
            set;
        } = "";

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        } = "";

        /// <summary>
        /// 截止有效日期
        /// </summary>
        public string EndDate
        {
            get;
            set;
        } = "";

        /// <summary>
        /// 单据经营异动费用
        /// </summary>
        public string CargoAdjust
        {
            get;
            set;
        } = "0";
    }
}
