using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// 自制件投入 基代Dto对象--Core.Application.SelfMadeMaterialBillIndexDto
    /// 此文件由框架自动生成，请不要直接修改
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadeMaterialBillIndexValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SelfMadeMaterialBillIndexDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 已过账
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红蓝线：0=蓝字、1=红字
        /// </summary>
        public int RedWord { get; set; } = 0;

        /// <summary>
        /// 是否自动获取最后一次领料
        /// </summary>
        public int IfGetLastMatr { get; set; } = 0;

        /// <summary>
        /// 自制件投入产品表
        /// </summary>
        public List<SelfMadeMaterialBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// 自制件投入明细表
        /// </summary>
        public List<SelfMadeMaterialBillDetailDto> Details { get; set; }

        /// <summary>
        /// 当前用户自定义索引
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 当前用户自定义明细
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #region 属性

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; } = 0;

        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// 领料仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 领料仓库
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 产出仓库ID
        /// </summary>
        public int WInID { get; set; }

        /// <summary>
        /// 产出仓库
        /// </summary>
        public string WInFullName { get; set; }

        /// <summary>
        /// 领料人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "领料人不能为空！")]
        public int EID { get; set; } = 0;

        /// <summary>
        /// 领料人
        /// </summary>
        [Required(ErrorMessage = "领料人不能为空！")]
        public string EFullName { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; } = 0;

        /// <summary>
        /// 制单人
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; } = 0;

        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        /// <summary>
        /// 其它出入库类型：
        /// </summary>
        public int? OtherInOutType { get; set; }

        /// <summary>
        /// 已经审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime? PostTime { get; set; }

        /// <summary>
        /// 附件ID列表,以;分隔
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 跳过虚拟库存
        /// </summary>
        public bool SkipVirtualStock { get; set; } = false;

        /// <summary>
        /// 原单据ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 原单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 导入时间
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 单据制做时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        #endregion
    }
}
