#region

using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Validator;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
#endregion

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto
{
    /// <summary>
    ///     自制完工分摊费用单明细表输入Dto
    /// </summary>
	[Serializable]
	[EntityClass(LowerCaseKey = true)]
	public class SelfMadeFeeBillInputDto : SelfMadeFeeBillEntity
	{
        /// <summary>
        /// TypeName is the fee name quoted in the "not filled in" message for product rows with no
        /// shares.
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// AFullName is passed with the fee id to the fee type check, and a failing row is reported
        /// in the "typename" column.
        /// </summary>
        public string AFullName { get; set; }

	}
    /// <summary>
    ///     自制完工分摊费用单详细信息输入Dto
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeShareFeeBillInputDto : SelfMadeShareFeeBillEntity
    {
        /// <summary>
        /// PUserCode is not read by the validator; a service product error is reported in the
        /// "usercode" column.
        /// </summary>
        public string PUserCode { get; set; }
    }
    /// <summary>
    ///     自制完工分摊费用单  IndexInDto
    /// </summary>
	[Serializable]
	[EntityClass(LowerCaseKey = true)]
    [Validator(typeof (SelfMadeShareFeeInputDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
	public class SelfMadeShareFeeIndexInputDto : BillInputDto, IBillIndexAgreeOn
	{
        /// <summary>
        ///单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        ///单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        ///创建人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        ///创建人
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        ///草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        ///修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        ///修改人
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 收货仓库ID
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 收货仓库名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        ///业务员标识,外键
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        ///收货部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        ///经手人标识,外键
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        ///经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        ///对方单据编号
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        ///小计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        ///审核标识
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        ///钩稽类型(包含ESB单据)
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        ///单据时间
        /// </summary>
        public string BillTime { get; set; }
        /// <summary>
        ///最后修改时间
        ///</summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        ///审核时间
        ///</summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>
        ///记账时间
        ///</summary>
        public DateTime? PostTime { get; set; }
      

          /// <summary>
        ///自制类型
        /// </summary>
        public int SelfModeType { get; set; }
        /// <summary>
        ///文件ID列表
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 材料出库单标识
        /// </summary>
        public int KOutId { get; set; }
        /// <summary>
        /// 材料入库单标识
        /// </summary>
        public int KInId { get; set; }
        /// <summary>
        /// 产品入库单标识
        /// </summary>
        public int WInId { get; set; }
        /// <summary>
        /// 辅助品出库单标识
        /// </summary>
        public int WOutId { get; set; }

        /// <summary>
        ///小计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///会计期间
        ///</summary>
        public int Period { get; set; }

        /// <summary>
        ///红蓝色
        /// </summary>
        public int RedWord { get; set; }

         /// <summary>
         /// The default is taken when the object is built, so a value bound from the request
         /// replaces it.
         /// </summary>
         public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Must hold at least one row; an empty or null list fails with a request to import the
        /// completion receipt first.
        /// </summary>
        public List<SelfMadeShareFeeBillInputDto> Details { get; set; }
        /// <summary>
        /// Must hold at least one row with a non-zero Total; each row's FeeType decides which
        /// product column its Total must balance.
        /// </summary>
        public List<SelfMadeFeeBillInputDto> FeeDetails { get; set; }
        /// <summary>
        ///非税小写金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// UserDefineIndex and UserDefineDetail are the inputs of the second validator attribute on
        /// this class, BillDefineValidator.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
      
    }
}
