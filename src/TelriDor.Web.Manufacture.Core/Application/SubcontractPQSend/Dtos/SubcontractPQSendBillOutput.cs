using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos
{
    /// <summary>
    /// LowerCaseKey is set on EntityClass, so serialized keys are lower case. Client code reading
    /// this output must use lower-case property names.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractPQSendBillOutput:IBillUserDefineIndexAgreeOn, INewBillResponse
    {
                  /// <summary>
        /// 签收附件状态
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// Backing field for BillDate, so the setter can normalise the stored text.
        /// </summary>
        private string _BillDate;
        /// <summary>
        /// 开单日期
        /// </summary>
        public string BillDate
        {
            get { return _BillDate; }
            // Every assigned value is parsed and stored as a date only. For example, "2020-3-5
            // 14:30" becomes "2020-03-05". A null becomes the DateTime minimum date, and text that
            // does not parse throws FormatException.
            set { _BillDate = System.Convert.ToDateTime(value).ToString("yyyy-MM-dd"); }
        }
        /// <summary>
        /// 单据类型 
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经办人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 客商名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 客商ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 用户自定义1为varchar);
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 用户自定义2为varchar);
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 用户自定义3为varchar);
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 用户自定义4为varchar);
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 用户自定义5为varchar);
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// 用户自定义6为varchar);
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 用户自定义7为varchar);
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 用户自定义8为varchar);
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 用户自定义9为varchar);
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 用户自定义10为varchar);
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// 用户自定义11为varchar);
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 用户自定义12为varchar);
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 用户自定义13为varchar);
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 用户自定义14为varchar);
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 用户自定义15为varchar);
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// 用户自定义数量1为decimal);
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// 用户自定义数量2为decimal);
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// 用户自定义数量3为decimal);
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// 用户自定义数量4为decimal);
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// 用户自定义数量5为decimal);
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// 用户自定义数量6为decimal);
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// 用户自定义数量7为decimal);
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// 用户自定义数量8为decimal);
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// 用户自定义数量9为decimal);
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// 用户自定义数量10为decimal);
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 用户自定义标识1(对应ud字段)
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 用户自定义标识2(对应ud字段)
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 用户自定义标识3(对应ud字段)
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 用户自定义标识4(对应ud字段)
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 用户自定义标识5(对应ud字段)
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 用户自定义标识6(对应ud字段)
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 《用户定义标识1对应的描述(对应ud字段)
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 用户定义标识2对应的描述(对应ud字段)
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 用户定义标识3对应的描述(对应ud字段)
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 用户定义标识4对应的描述(对应ud字段)
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 用户定义标识5对应的描述(对应ud字段)
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 用户定义标识6对应的描述(对应ud字段)
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// 自定义工时开始时间
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }
        /// <summary>
        /// 自定义账户id）
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// 自定义工序id）
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<SubcontractPQBillDetail> Details { get; set; }
        /// <summary>
        /// User-defined index data for the bill, carried alongside the flat BillDIY fields.
        /// </summary>
        public TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
       /// <summary>
       /// 制单草稿
       /// </summary>
       public int? Draft { get; set; }
       /// <summary>
       /// 制单人ID
       /// </summary>
       public int Maker { get; set; }
       /// <summary>
       /// 制单人名称
       /// </summary>
       public string MakerName { get; set; }
       /// <summary>
       /// 备注
       /// </summary>
       public string Comment { get; set; }
       /// <summary>
       /// 说明
       /// </summary>
       public string Explain { get; set; }
       /// <summary>
       /// 审核人ID
       /// </summary>
       public int Reviser { get; set; }
       /// <summary>
       /// 审核人名称
       /// </summary>
       public string ReviserName { get; set; }
       /// <summary>
       /// 审核标志
       /// </summary>
       public int IfAudit { get; set; }
       /// <summary>
       /// 审核者
       /// </summary>
       public string AuditorName { get; set; }
       /// <summary>
       /// 是否被引用过
       /// </summary>
       public bool IsBillRefer { get; set; }
       /// <summary>
       /// 0代表网格上有删除行，可以新增，也可以修改 1代表只能修改，不能删除 ，默认0
       /// </summary>
       public int GridType { get; set; }
       /// <summary>
       /// Defaults to -999 unless set, so an unassigned value can be told apart from 0.
       /// </summary>
       public int ImportType { get; set; } = -999;
    }
}
