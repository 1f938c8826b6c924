using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 往来单位
    /// </summary>
    [Serializable]
    public class S3_Bas_BType_Dto 
    {
        #region 属性集

		/// <summary>
		/// ID
        /// 0
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsIdentity = true)]
        public int bid { get; set; }

		/// <summary>
		/// 往来单位类型
        /// 0
        /// </summary>
        public string typeid { get; set; }

		/// <summary>
		///  上级Id
        /// 0
        /// </summary>
        public string parid { get; set; }

		/// <summary>
		/// 科目级次
        /// 0
        /// </summary>
        public short level { get; set; }

		/// <summary>
		/// 子级数量
        /// 0
        /// </summary>
        public int soncount { get; set; }

		/// <summary>
		/// 步长数
        /// 0
        /// </summary>
        public int sonnum { get; set; }

		/// <summary>
		/// 代码
        /// 0
        /// </summary>
        public string usercode { get; set; }

		/// <summary>
		/// 名称
        /// 0
        /// </summary>
        public string fullname { get; set; }

		/// <summary>
		/// 别名
        /// 0
        /// </summary>
        public string name { get; set; }

		/// <summary>
		/// 删除
        /// 0
        /// </summary>
        public bool deleted { get; set; }

		/// <summary>
		/// 关系类型
        /// 0
        /// </summary>
        public byte isclient { get; set; }

		/// <summary>
		/// 销售折扣率
        /// 0
        /// </summary>
        public decimal? salediscount { get; set; }

		/// <summary>
		/// 采购折扣率
        /// 0
        /// </summary>
        public decimal? buydiscount { get; set; }

		/// <summary>
		/// 拼音简称
        /// 0
        /// </summary>
        public string pycode { get; set; }

		/// <summary>
		/// 币别ID
        /// 0
        /// </summary>
        public int cid { get; set; }

		/// <summary>
		/// 跟价到最新价格
        /// -1
        /// </summary>
        public int pricetrackenable { get; set; }

		/// <summary>
		/// 联系人ID
        /// 0
        /// </summary>
        public int eid { get; set; }

		/// <summary>
		/// 销售价格类型
        /// 0
        /// </summary>
        public byte salepricetype { get; set; }

		/// <summary>
		/// 采购价格类型
        /// 0
        /// </summary>
        public byte buypricetype { get; set; }

		/// <summary>
		/// 禁止修改价格
        /// 0
        /// </summary>
        public bool cannotmodifyprice { get; set; }

		/// <summary>
		/// 面额规则ID
        /// 0
        /// </summary>
        public int? denominatedid { get; set; }

		/// <summary>
		/// 承运商
        /// 0
        /// </summary>
        public bool iscarrier { get; set; }

        /// <summary>
        /// 图片
        /// 0
        /// </summary>
        public bool withpic { get; set; }

		/// <summary>
		/// 往来单位补充资料
        /// 0
        /// </summary>
        public string arapexplain { get; set; }

		/// <summary>
		/// 导入类型
        /// 0
        /// </summary>
        public int? importtype { get; set; }

		/// <summary>
		/// 跟新标记
        /// 0
        /// </summary>
        public byte[] dataversion { get; set; }

		/// <summary>
		/// 是否是委外
        /// 0
        /// </summary>
        public bool isoutsourcing { get; set; }

		/// <summary>
		/// 快递公司Id
        /// 0
        /// </summary>
        public int expressid { get; set; }

        #endregion
    }
}
