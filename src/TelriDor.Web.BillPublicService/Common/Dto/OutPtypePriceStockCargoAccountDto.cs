using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using JalviTec.ORM;
using Galbenia.Web.Ajax;  //ajax 接收对象需要添加 GalbeniaAjaxEntityClass 特性，必须的
//此归类 单据明细中 各种价格 折扣等数据类  此类特点是每行记录产品数据且必须有密钥字段表达数据唯一性 这个密钥是单据主ID加单据明细ID拼接的
namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /* lower     是web返回前端（dataJson）时，实体类的属性首字母是否小写				
	     true 代表小写化 比如 VoucherNo 变为 voucherNo					

	ToUpper  是前端（fieldsData）传到web进行处理数据时，实体类的属性是否转为大写
	    true 代表属性全部转为大写			


	则如果前端（fieldsData）返回过来要计算的字段刚好是可变更的属性(前端计算后变更的字段)  EntryType  前端传来
		false 因为前端传来的属性不需变更 ，且如果变小写方法后 fieldsData 过来就找不到匹配该模型属性，会报错
		
	如果本功能实体类非常固定，不需动态化且不变更大小写则不用属性变小写				
	如果属性是动态化且又想变更大小写，则关联实体属性才可以使用 GalbeniaAjaxIgnore   排除转对应大小写			
	

 字段带redURl字段 默认字段可修改并走正常订单字段，redURL字段不可修改记录修改前原始值，且只用于生红重用*/
    /// <summary>
    /// 加载出库类型 单据 数据类 价格、折扣、库存、货位、账户
    /// 价格折扣走SQL 消耗时间太大了  20200813 维持 
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OutPtypePriceStockCargoAccountDto
    {
        #region 基础属性
        /// <summary>
        /// 产品表ID
        /// </summary>
        public int ItemId { get; set; } = 0;
        /// <summary>
        /// PID has no initializer, so a row built without setting it carries 0, the same as
        /// ItemId's explicit default. Code that reads this record cannot tell an unset PID from one
        /// that is really 0. Because the class is marked LowerCaseKey, its key is lowercased when
        /// the data is sent to the web front end, so front-end code that reads this field must use
        /// the converted key and not the C# name.
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产品折扣类型 0 折   1优惠
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 汇率 折率 0是折 1是率 1
        /// </summary>
        public int RateType { get; set; }
        /// <summary>
        /// 折率 价格单位折率（如大 中 小 单位折率 2  1  1，分别对应吨 包 袋 的折率）
        /// </summary>
        public decimal UnitRate { get; set; }

        /// <summary>
        /// 是否为基本单位 0不是 1与左侧单位一致 2 与右侧单位一致
        /// </summary>
        public int IsBaseUnitID { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 选购此产品使用的折扣(若为优惠则填写的为零)，如果当时存在折扣和原始单价，则填写DiscountTrackto
        /// </summary>
        public decimal OldRate { get; set; }
        /// <summary>
        /// 折扣优惠额(无论是引用还是从产品信息调用的原始值，当选择产品生久会将此属性从引用的单据明细读入)
        /// </summary>
        public decimal DiscountTrack { get; set; }
        /// <summary>
        /// 折扣优惠额折后金额 含税
        /// </summary>
        public decimal DiscountPriceTrack { get; set; }
        /// <summary>
        /// 出 价格 （原始因素取值 单据取值  销售取预设销售价，但引用则取上级单据AfterPrice）
        /// </summary>
        public decimal PriceTrack { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxTrack { get; set; }
        /// <summary>
        /// 税额折后金额
        /// </summary>
        public decimal TaxPriceTrack { get; set; }

        /// <summary>
        /// 折扣____立即销售单位行的
        /// </summary>
        public decimal DiscountTrackStype { get; set; }
        /// <summary>
        /// 折扣优惠折后金额 含税  ____立即销售单位行的
        /// </summary>
        public decimal DiscountPriceTrackStype { get; set; }
        /// <summary>
        /// 出 价格 （原始因素取值 单据取值  销售取预设销售价，但引用则取上级单据AfterPrice） ____立即销售单位行的
        /// </summary>
        public decimal PriceTrackStype { get; set; }
        /// <summary>
        /// 税额  ____立即销售单位行的
        /// </summary>
        public decimal TaxTrackStype { get; set; }
        /// <summary>
        /// 税额折后金额 ____立即销售单位行的
        /// </summary>
        public decimal TaxPriceTrackStype { get; set; }
        /// <summary>
        /// 引用单据明细对应产品参考进价  ，默认价格
        /// </summary>
        public decimal RecPrice { get; set; }

        /// <summary>
        /// 零售价  *  折扣率%  ，用作折扣优惠和折让的基础算法
        /// </summary>
        public decimal BaseRetailPrice { get; set; }
        /// <summary>
        /// 预销价1 产品档案引入到出入库时形成的销售价1
        /// </summary>
        public decimal PreSalePrice1 { get; set; }
        /// <summary>
        /// 预销价2
        /// </summary>
        public decimal PreSalePrice2 { get; set; }
        /// <summary>
        /// 预销价3
        /// </summary>
        public decimal PreSalePrice3 { get; set; }
        /// <summary>
        /// 预销价4
        /// </summary>
        public decimal PreSalePrice4 { get; set; }
        /// <summary>
        /// 预销价5
        /// </summary>
        public decimal PreSalePrice5 { get; set; }
        /// <summary>
        /// 预销价6
        /// </summary>
        public decimal PreSalePrice6 { get; set; }
        /// <summary>
        /// 预销价7
        /// </summary>
        public decimal PreSalePrice7 { get; set; }
        /// <summary>
        /// 预销价8
        /// </summary>
        public decimal PreSalePrice8 { get; set; }
        /// <summary>
        /// 预销价9
        /// </summary>
        public decimal PreSalePrice9 { get; set; }
        /// <summary>
        /// 预销价10
        /// </summary>
        public decimal PreSalePrice10 { get; set; }
        /// <summary>
        /// 预购价1
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }

        /// <summary>
        /// 预购价2
        /// </summary>
        public decimal PreBuyPrice2 { get; set; } 
        /// <summary>
        /// 预购价3
        /// </summary>
        public decimal PreBuyPrice3 { get; set; }
        /// <summary>
        /// 预购价4
        /// </summary>
        public decimal PreBuyPrice4 { get; set; }
        /// <summary>
        /// 预购价5
        /// </summary>
        public decimal PreBuyPrice5 { get; set; }
        /// <summary>
        /// 预销价11  产品档案引入到出入库时形成的销售价11
        /// </summary>
        public decimal PreSalePrice11 { get; set; }
        /// <summary>
        /// 预销价12
        /// </summary>
        public decimal PreSalePrice12 { get; set; }
        /// <summary>
        /// 预销价13
        /// </summary>
        public decimal PreSalePrice13 { get; set; }
        /// <summary>
        /// 预购价6
        /// </summary>
        public decimal PreBuyPrice6 { get; set; }
        /// <summary>
        /// 预购价7
        /// </summary>
        public decimal PreBuyPrice7 { get; set; }
        /// <summary>
        /// 最高销售价
        /// </summary>
        public decimal TopSalePrice { get; set; }
        /// <summary>
        /// 最低销售价
        /// </summary>
        public decimal LowSalePrice { get; set; }
        /// <summary>
        /// 最高采购价
        /// </summary>
        public decimal TopBuyPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal RetailPrice { get; set; }


        /// <summary>
        /// 单位换算 原始 预销价1
        /// </summary>
        public decimal IsVirtualPreSalePrice1 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价2
        /// </summary>
        public decimal IsVirtualPreSalePrice2 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价3
        /// </summary>
        public decimal IsVirtualPreSalePrice3 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价4
        /// </summary>
        public decimal IsVirtualPreSalePrice4 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价5
        /// </summary>
        public decimal IsVirtualPreSalePrice5 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价6
        /// </summary>
        public decimal IsVirtualPreSalePrice6 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价7
        /// </summary>
        public decimal IsVirtualPreSalePrice7 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价8
        /// </summary>
        public decimal IsVirtualPreSalePrice8 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价9
        /// </summary>
        public decimal IsVirtualPreSalePrice9 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价10
        /// </summary>
        public decimal IsVirtualPreSalePrice10 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价11
        /// </summary>
        public decimal IsVirtualPreSalePrice11 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价12
        /// </summary>
        public decimal IsVirtualPreSalePrice12 { get; set; }
        /// <summary>
        /// 单位换算 原始 预销价13
        /// </summary>
        public decimal IsVirtualPreSalePrice13 { get; set; }
        /// <summary>
        /// 单位换算 原始 预购价1
        /// </summary>
        public decimal IsVirtualPreBuyPrice1 { get; set; }
        /// <summary>
        /// 单位换算 原始 预购价2
        /// </summary>
        public decimal IsVirtualPreBuyPrice2 { get; set; }
        /// <summary>
        /// 单位换算 原始 预购价3
        /// </summary>
        public decimal IsVirtualPreBuyPrice3 { get; set; }
        /// <summary>
        ///单位换算 原始 预购价4
        /// </summary>
        public decimal IsVirtualPreBuyPrice4 { get; set; }
        /// <summary>
        /// 单位换算 原始 预购价5
        /// </summary>
        public decimal IsVirtualPreBuyPrice5 { get; set; }
        /// <summary>
        /// 单位换算 原始预购价6
        /// </summary>
        public decimal IsVirtualPreBuyPrice6 { get; set; }
        /// <summary>
        /// 单位换算 原始预购价7
        /// </summary>
        public decimal IsVirtualPreBuyPrice7 { get; set; }






        /// <summary>
        /// 引用用优惠金额 单据计算方式下取值StypeRecPrice
        /// </summary>
        public decimal StypeRecPrice { get; set; }

        /// <summary>
        /// 引用用销售价 如果引用取销售中转  单据计算方式下取值销售价备用
        /// </summary>
        public decimal StypeRecSalePrice { get; set; }

        /// <summary>
        ///   amgrecstypebuyprice 引用备份用采购价备用_________异步更新参考进价时 返回的中转字段 
        /// </summary>
        public decimal amgrecstypebuyprice { get; set; }

        /// <summary>
        ///  amgrecstypesaleprice  引用备份用销售价备用_________异步更新参考进价时 返回的中转字段
        /// </summary>
        public decimal amgrecstypesaleprice { get; set; }
        /// <summary>
        /// 评估单价 评估库 VA使用
        /// </summary>
        public decimal RecAppraisalPrice { get; set; }
        /// <summary>
        /// 发送单价 发送库 VS使用
        /// </summary>
        public decimal RecSendPrice { get; set; }
        /// <summary>
        /// 参考成本价 VR使用
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// 参考进价 入库相关单据参考使用
        /// </summary>
        public decimal PReferPrice { get; set; }
        /// <summary>
        /// 参考售价 出库相关单据参考使用
        /// </summary>
        public decimal SReferPrice { get; set; }
        /// <summary>
        /// 组合品成本价 入库相关VQ单据使用
        /// </summary>
        public decimal combinationprice { get; set; }

        #endregion

        #region 会员价，引用销售价以及开启组合品销售
        /// <summary>
        /// （商品扩充属性）是否为组合品 0 不是 1是
        /// </summary>
        public int iscombinationproduct { get; set; } = 0;

        /// <summary>
        /// 会员折扣
        /// </summary>
        public decimal VipDiscount { get; set; }
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal VipPrice { get; set; }
        /// <summary>
        /// （商品扩充属性）促销价
        /// </summary>
        public decimal PromotePrice { get; set; }

        #endregion

        #region 价格
        /// <summary>
        /// 默认价
        /// AmgRecPriceSelection  加载出入库产品档案价格系数默认值  （未设置默认值赋值 -1  系数1 价格RecPrice 3参考进价 其它： 4参考售价SReferPrice   5出入库生成筛选单位价 UnitRecPrice   6出入库生成筛选销售价 UnitSalePrice）
        /// </summary>
        public decimal? DefaultPrice { get; set; }
        /// <summary>
        /// 默认价_价格选取方式
        /// </summary>
        public int DefaultPriceSelect { get; set; }
        /// <summary>
        /// 价格跟踪 方式来源  
        /// 选主仓指定价格Object.pricetracksource ：取 T_INVNodes 中 0 使用主仓储存的价格 1 使用指定仓储存的价格
        /// 确定价格（双基）DefaultPriceSelect : 取 T_PWSet 中 
        /// </summary>
        public int pricetracksource { get; set; } = 0;

        #endregion

        #region 货位表
        /// <summary>
        /// 货位表ID
        /// </summary>
        public int CargoId { get; set; } = 0;
        /// <summary>
        /// 货位名
        /// </summary>
        public string Cargofullname { get; set; } = "";
        #endregion

        #region 客户数据
        /// <summary>
        /// 客户表ID
        /// </summary>
        public int KID { get; set; } = 0;
        /// <summary>
        ///客户显示（编号+名称）
        /// </summary>
        public string KFullName { get; set; } = "";
        #endregion

    }
}
