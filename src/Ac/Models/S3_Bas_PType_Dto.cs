using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 商品
    /// </summary>
    [Serializable]
    public class S3_Bas_PType_Dto 
    {
        #region 属性集

		/// <summary>
		/// ID
        /// 0
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int pid { get; set; }

		/// <summary>
		/// 商品类型
        /// 0
        /// </summary>
        public string typeid { get; set; }

		/// <summary>
		/// 上级Id
        /// 0
        /// </summary>
        public string parid { get; set; }

		/// <summary>
		/// 级次
        /// 0
        /// </summary>
        public short level { get; set; }

		/// <summary>
		/// 步长数
        /// 0
        /// </summary>
        public int sonnum { get; set; }

		/// <summary>
		/// 子级数量
        /// 0
        /// </summary>
        public int soncount { get; set; }

		/// <summary>
		/// 代码
        /// 0
        /// </summary>
        public string usercode { get; set; }

		/// <summary>
		/// 商品名称
        /// 0
        /// </summary>
        public string fullname { get; set; }

		/// <summary>
		/// 别名
        /// 0
        /// </summary>
        public string name { get; set; }

		/// <summary>
		///  型号
        /// 0
        /// </summary>
        public string standard { get; set; }

		/// <summary>
		/// 类型
        /// 0
        /// </summary>
        public string type { get; set; }

		/// <summary>
		///  退换货有效期
        /// 0
        /// </summary>
        public short usefullifeday { get; set; }

		/// <summary>
		/// 删除
        /// 0
        /// </summary>
        public bool deleted { get; set; }

		/// <summary>
		/// 商品条码
        /// 0
        /// </summary>
        public string entrycode { get; set; }

		/// <summary>
		/// 混合条码
        /// 0
        /// </summary>
        public bool ismultipleentrycode { get; set; }

		/// <summary>
		///  序列号商品
        /// 0
        /// </summary>
        public bool ifserial { get; set; }

		/// <summary>
		/// 每商品序列号数量
        /// 0
        /// </summary>
        public short serialcount { get; set; }

		/// <summary>
		/// 拼音简称
        /// 0
        /// </summary>
        public string pycode { get; set; }

		/// <summary>
		/// 有效期
        /// 0
        /// </summary>
        public int validdays { get; set; }

		/// <summary>
		/// 显示顺序
        /// 0
        /// </summary>
        public int showorder { get; set; }

		/// <summary>
		/// 进项税率
        /// 0
        /// </summary>
        public decimal? buytax { get; set; }

		/// <summary>
		/// 销项税率
        /// 0
        /// </summary>
        public decimal? saletax { get; set; }

		/// <summary>
		/// 商品类别
        /// 0
        /// </summary>
        public int pcid { get; set; }

		/// <summary>
		/// 入项类别
        /// 0
        /// </summary>
        public int itid { get; set; }

		/// <summary>
		/// 商品品牌
        /// 0
        /// </summary>
        public int bid { get; set; }

		/// <summary>
		/// 无单数据同步标识
        /// 0
        /// </summary>
        public bool wdsyncflag { get; set; }

		/// <summary>
		/// 账目类别
        /// 0
        /// </summary>
        public int itemtypeid { get; set; }

		/// <summary>
		/// 常用计量单位
        /// 0
        /// </summary>
        public int floatuid { get; set; }

		/// <summary>
		/// 零售计量单位
        /// 0
        /// </summary>
        public int saleunitid { get; set; }

		/// <summary>
		/// 采购计量单位
        /// 0
        /// </summary>
        public int buyunitid { get; set; }

		/// <summary>
		/// 库存计量单位
        /// 0
        /// </summary>
        public int stockunitid { get; set; }

		/// <summary>
		/// 基本计量单位
        /// 0
        /// </summary>
        public int baseunitid { get; set; }

		/// <summary>
		/// 使用商品条码
        /// 0
        /// </summary>
        public bool ifuseentrycode { get; set; }

		/// <summary>
		/// 使用货号
        /// 0
        /// </summary>
        public bool ifusegoodsnum { get; set; }

		/// <summary>
		/// 禁止采购
        /// 0
        /// </summary>
        public bool stopbuy { get; set; }

		/// <summary>
		/// 是否是十大类
        /// 0
        /// </summary>
        public bool isservice { get; set; }

		/// <summary>
		/// 是否是组合商品
        /// 0
        /// </summary>
        public bool iscombinationproduct { get; set; }

		/// <summary>
		/// 是否是称重商品
        /// 0
        /// </summary>
        public bool isscaleweight { get; set; }

		/// <summary>
		/// 称重商品类型
        /// 0
        /// </summary>
        public int scaleweighttype { get; set; }

		/// <summary>
		/// 是否是下载商品
        /// 0
        /// </summary>
        public bool isdownload { get; set; }

		/// <summary>
		/// 带图片
        /// 0
        /// </summary>
        public bool withpic { get; set; }

		/// <summary>
		/// 成本核算方法
        /// 0
        /// </summary>
        public byte costingmethod { get; set; }

		/// <summary>
		/// 创建时间
        /// 0
        /// </summary>
        public DateTime? createdate { get; set; }

		/// <summary>
		/// 导入类型
        /// 0
        /// </summary>
        public int? importtype { get; set; }

		/// <summary>
		/// 周转天数
        /// 0
        /// </summary>
        public decimal turnoverdays { get; set; }

		/// <summary>
		/// 商品品牌
        /// 0
        /// </summary>
        public int brandid { get; set; }

		/// <summary>
		/// 是否是外购
        /// 0
        /// </summary>
        public bool isoutbuy { get; set; }

		/// <summary>
		/// 是否是自产
        /// 0
        /// </summary>
        public bool isselfmade { get; set; }

		/// <summary>
		/// 是否是委外
        /// 0
        /// </summary>
        public bool issubcontract { get; set; }

		/// <summary>
		/// 采购前置期
        /// 0
        /// </summary>
        public int? buyperiod { get; set; }

		/// <summary>
		/// 生产前置期
        /// 0
        /// </summary>
        public int? productionperiod { get; set; }

		/// <summary>
		/// 委外前置期
        /// 0
        /// </summary>
        public int? subcontractperiod { get; set; }

		/// <summary>
		/// 委外税率
        /// 0
        /// </summary>
        public decimal? subcontracttax { get; set; }

		/// <summary>
		/// 工序的外协商Id
        /// 0
        /// </summary>
        public int workbid { get; set; }

		/// <summary>
		/// 固定成本单价
        /// 0
        /// </summary>
        public decimal? fixedcostprice { get; set; }

		/// <summary>
		/// 更新标记
        /// 0
        /// </summary>
        public byte[] dataversion { get; set; }

		/// <summary>
		/// 对应计长仓库Id
        /// 0
        /// </summary>
        public int wid { get; set; }

		/// <summary>
		/// 委外单价
        /// 0
        /// </summary>
        public decimal? subcontractprice { get; set; }

        #endregion
    }
}
