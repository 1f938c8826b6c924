using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill
{
    /// <summary>
    /// 自制半制成品入库单 键值对
    /// allocation模块也会使用此dto
    /// </summary>
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SelfMadeStockBillDetail_LoadBillDto : BillBase_DetailsModel,
        IBillSerialEntityAgreeOn,
        IBillDetailsIDAgreeOn,
        IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 仓库名
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 供应单位ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 供应单位名
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 浮动单位倒算率  浮动单位 = 基本单位 * 浮动单位倒算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 浮动单位id
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动数量  浮动数量 = 基本数量 * 浮动单位倒算率
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品全名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null, so a line built without this value still
        /// carries a non-null string for it.
        /// </summary>
        public string EfullName { get; set; } = "";

        /// <summary>
        /// 商品规格Itemid
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 商品规格名
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public int ItemTypeid { get; set; }

        /// <summary>
        /// 基本单位id
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 副单位id
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 副单位
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 副单位编码
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 副单位倒算率  副单位 = 基本单位 * 副单位倒算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 基本数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 副数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 计价方式  商品类型0 批次属性6
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 序列号是否开启  商品类型0   开启
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号条数  商品类型0中开启序列号的时候为录入的条数
        /// </summary>
        public int SerialCount { get; set; }

        /// <summary>
        /// 是否是组合件商品 是数字1，不是数字0
        /// </summary>
        public int Iscombinationproduct { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 近效期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 失效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// This single string sits next to SerialCount, SerialLength and IfSerial, which say
        /// whether serial numbers apply to the line, how many were entered and how long each one
        /// is.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 是否是服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 是否启用货号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 车间数量
        /// </summary>
        public decimal? WorkShopQty { get; set; }

        /// <summary>
        /// 关系描述
        /// </summary>
        public string ConversionRelationShip { get; set; }

        /// <summary>
        /// 自定义助记内容
        /// </summary>
        public string CustomAssistantUnit { get; set; }
        /// <summary>
        /// This holds the list form of the custom assistant units, next to the single string in
        /// CustomAssistantUnit. Both can be set at the same time, and nothing in this class keeps
        /// them in step, so whoever fills one must fill the other if both are read.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
  }
}
