using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessProcess
{
    /// <summary>
    /// Filter values for the business-process report. Strings are sent as empty when null, and
    /// nullable numbers get defaults in Query.
    /// </summary>
    [Serializable]
    public class BusinessProcessPageParam : PageBaseParams
    {

        public string BillType { get; set; }

        /// <summary>
        /// 单据日期起
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 单据日期止
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 申请单位ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 经营单位ID
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 创建日期起
        /// </summary>
        public string CreateDateStart { get; set; }

        /// <summary>
        /// 创建日期止
        /// </summary>
        public string CreateDateEnd { get; set; }

        /// <summary>
        /// 过账日期起
        /// </summary>
        public string PostDateStart { get; set; }

        /// <summary>
        /// 过账日期止
        /// </summary>
        public string PostDateEnd { get; set; }

        /// <summary>
        /// 客户id
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 客户id2
        /// </summary>
        public string KID2 { get; set; }


        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public string Poster { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string PtypeID { get; set; }

        /// <summary>
        /// 商品品牌ID
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 客户商品
        /// </summary>
        public string KCSP { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string AID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string Wid { get; set; }

        /// <summary>
        /// 收费类型
        /// </summary>
        public string FeePaytype { get; set; }

        /// <summary>
        /// 收费账户
        /// </summary>
        public string FeeAid { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int? PrintCount { get; set; }

        /// <summary>
        /// 原单据编码
        /// </summary>
        public string ARID { get; set; }

        /// <summary>
        /// 错误原因
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 最小单据金额
        /// </summary>
        public decimal? MinTotal { get; set; }

        /// <summary>
        /// 最大单据金额
        /// </summary>
        public decimal? MaxTotal { get; set; }

        /// <summary>
        /// 其他条件优惠-预约
        /// </summary>
        public int? YH { get; set; }

        /// <summary>
        /// 其他条件优惠-活动
        /// </summary>
        public int? HY { get; set; }

        /// <summary>
        /// 商品价格-最低价格
        /// </summary>
        public decimal? MinPrice { get; set; }

        /// <summary>
        /// 商品价格-最高价格
        /// </summary>
        public decimal? MaxPrice { get; set; }

        /// <summary>
        /// 单据折扣-最低折扣
        /// </summary>
        public decimal? MinDiscount { get; set; }

        /// <summary>
        /// 单据折扣-最高折扣
        /// </summary>
        public decimal? MaxDiscount { get; set; }

        /// <summary>
        /// 单据税额-最低税额
        /// </summary>
        public decimal? MinTax { get; set; }

        /// <summary>
        /// 单据税额-最高税额
        /// </summary>
        public decimal? MaxTax { get; set; }

        /// <summary>
        /// 0正常单据 1红冲单据 2被红冲单据
        /// </summary>
        public int? Red { get; set; }

        /// <summary>
        /// 0全部 1生成  2未生成 3已生成会计单据
        /// </summary>
        public int? AcCreate { get; set; }

        /// <summary>
        /// 0全部 1生成 2不生成
        /// </summary>
        public int? PZMB { get; set; }

        /// <summary>
        /// 是否传输内单，1是  0是否
        /// </summary>
        public int? VocherDown { get; set; }

        /// <summary>
        /// 是否显示成本单据，1是 0否
        /// </summary>
        public int? ShowCostBill { get; set; }

        /// <summary>
        /// 0全部 1生成 2未生成
        /// </summary>
        public int? VocherCreate { get; set; }

        /// <summary>
        /// 0全部 1审核 2不审核
        /// </summary>
        public int? IsCWCheck { get; set; }

        /// <summary>
        /// 运单编号
        /// </summary>
        public string WayBillCode { get; set; }

        /// <summary>
        /// 运输公司
        /// </summary>
        public string CarrierUnitName { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// When true, Query returns an empty table without contacting the database.
        /// </summary>
        public bool? IsFirst { get; set; }

        /// <summary>
        /// 生产企业编码
        /// </summary>
        public string MakerCode { get; set; }

        /// <summary>
        /// 生产企业名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 自定义查询条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

    }

}
