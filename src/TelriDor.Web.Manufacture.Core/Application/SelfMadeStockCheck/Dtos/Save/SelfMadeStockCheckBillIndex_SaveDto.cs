/*
 * Carries the header of a self-made stock check bill into the save and post pipeline, together
 * with its detail rows and user-defined fields. Data-annotation attributes on the properties and
 * the two validator types named on the class check it before saving. The BillType and BillNumberID
 * used by IBillIndexAgreeOn are not declared here; they are inherited from BillInputDto and
 * exposed to the interface through explicit implementations at the end of the class.
 */
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save
{
    /// <summary>
    /// Besides the per-property annotations, the whole DTO is checked by a bill-specific validator
    /// and by the shared validator for user-defined bill fields.
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadeStockCheckDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    /// <summary>
    /// 自制盘点单主表
    /// </summary>
    public class SelfMadeStockCheckBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        #region 基类继承字段
        #region BillInputDto
        #region BillBaseDto
        #region BillDtoBase
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// BillCode must be present and may hold at most 400 characters; either failure yields the
        /// quoted message.
        /// </summary>
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！"), Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        /// <summary>
        /// Defaults to the local clock at the moment the DTO is constructed, so a value the client
        /// does not send ends up as the deserialization or creation time.
        /// </summary>
        public System.DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Starts at -999 whenever the caller does not assign it.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// Like CreateDate, this defaults to the local time at construction unless the caller
        /// overwrites it.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        #endregion
        #endregion
        #region BuyBillBase
        /// <summary>
        /// 盘点明细
        /// </summary>
		public List<SelfMadeStockCheckBillDetail_SaveDto> Details { get; set; }
        #region UseDefine
        /// <summary>
        /// 自定义项主表
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }


        /// <summary>
        /// 自定义项明细
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion
        #endregion
        #endregion
        #endregion
        #region 自制盘点单信息
        /// <summary>
        /// 分支机构ID
        /// </summary>
		[MinValueCompareAttribute(0,ErrorMessage ="分支机构不能为空！")]
		public int SID { get; set; }


        /// <summary>
        /// 分支机构 
        /// </summary>
		[Required(ErrorMessage="分支机构不能为空！")]
        public string SFullName { get; set; }


        /// <summary>
        /// 盘点车间
        /// </summary>
		[MinValueCompareAttribute(0,ErrorMessage ="盘点车间不能为空！")]
        public int WID { get; set; }


        /// <summary>
        /// 盘点车间
        /// </summary>
		[Required(ErrorMessage = "盘点车间不能为空！")]
        public string WFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
		[MinValueCompareAttribute(0,ErrorMessage ="经手人不能为空！")]
        public int EID { get; set; }


        /// <summary>
        /// 经手人
        /// </summary>
		[Required(ErrorMessage="经手人不能为空！")]
        public string EFullName { get; set; }

        /// <summary>
        /// 注释
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 制单人
        /// </summary>
		[MinValueCompareAttribute(0,ErrorMessage ="制单人不能为空！")]
        public int Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 复核人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }


        /// <summary>
        /// 最后流水更新时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 单据附件ID
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 复核人姓名
        /// </summary>
        public string ReviserName { get; set; }


        /// <summary>
        /// 是否引用生产生成的库存流水
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 单据过账进度
        /// </summary>
        public bool Draft { get; set; }


        public int IsDone { get; set; }

        /// <summary>
        /// 自动核对库存序列号
        /// </summary>
        public int IfSerialCheck { get; set; }

        /// <summary>
        /// 核对库存序列号的截止日
        /// </summary>
        public DateTime? StockQtyEndDate { get; set; }


        /// <summary>
        /// 盘点时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        public int TenantId { get; set; }
        /// <summary>  
        /// 当前登录用户id 注入
        /// </summary>
        public int CurrentEID { get; set; }

        /// <summary>
        /// 该次盘点，重新生成序列号，已记录的序列号
        /// </summary>
        public bool IfRefreshStockSerial { get; set; }

        #endregion

        #region 基类继承属性及方法

        /// <summary>
        /// Explicit interface member: code that holds the DTO as IBillIndexAgreeOn reads and writes
        /// the inherited BillType property through it, so both views always share one value.
        /// </summary>
        TelriDor.Web.Models.BillType IBillIndexAgreeOn.BillType { get { return this.BillType; } set { this.BillType = value; } }

        /// <summary>
        /// Same pattern for the bill id: setting it through the interface writes the inherited
        /// BillNumberID, which the save provider later checks with "&lt;= 0" to tell new bills from
        /// existing ones.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID { get { return this.BillNumberID; } set { this.BillNumberID = value; } }
        #endregion
    }
}
