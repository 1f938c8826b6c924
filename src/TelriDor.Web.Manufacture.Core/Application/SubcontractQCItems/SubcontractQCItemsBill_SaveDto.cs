using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Billings.Exceptions;
using JalviTec.ORM;
using AutoMapper;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems
{
    //验证器注解部分
    [Serializable]
    [Validator(typeof(SubcontractQCItemsDtoValidator))]
    [Validator(typeof(BillDefineValidator))] //业务参数
    public class SubcontractQCItemsBill_SaveDto : BillInputDto, IBillIndexAgreeOn
    {

        /// <summary>
        /// 单据编号
        /// </summary>
        public String BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public String BillDate { get; set; }
        /// <summary>
        /// 详细
        /// </summary>
        /// 
        public List<SubcontractQCItemsBillDetail_SaveDto> Details { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public Int32 SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public String SFullName { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public Int32 EID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public String EFullName { get; set; }
        /// <summary>
        /// 往来
        /// </summary>
        public Int32 DealBID { get; set; }

        /// <summary>
        /// 往来
        /// </summary>
        public String BFullName { get; set; }

        /// <summary>
        /// 说明栏
        /// </summary>
        public String Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>       
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public Int32 Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public String MakerName { get; set; }



        /// <summary>
        /// Reviser has no check attached here, unlike Maker.
        /// </summary>
        public Int32 Reviser { get; set; }


        /// <summary>
        /// 部门
        /// </summary>
        public Int32 DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public String DFullName { get; set; }

        /// <summary>
        /// 本次生成質檢單-总数量
        /// </summary>
        public Decimal TotalQty { get; set; }

        /// <summary>
        /// 本次生成質檢單-合格数据
        /// </summary>
        public Decimal QualifiedQty { get; set; }
        /// <summary>
        /// 本次生成質檢單-合格辅助数据
        /// </summary>
        public Decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 本次生成質檢單-劣品数据
        /// </summary>
        public Decimal FailQty { get; set; }
        /// <summary>
        /// 本次生成質檢單-劣品辅助数据
        /// </summary>
        public Decimal FailFloatQty { get; set; }

        /// <summary>
        /// 审核标识
        /// </summary>
        public Int32 IfAudit { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }


        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }


        public String FileIDList { get; set; }


        public string ReviserName { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public Boolean Draft { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// Set when the object is created, as with BillTime below, so a client that leaves it out
        /// gets the server time at deserialization.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        public Int32 Auditor { get; set; }
        //审核前的验证
        public Int32 CheckIndex { get; set; }

        /// <summary>
        /// 查找引用修改 或是 扫码枪收拒品
        /// </summary>
        public Int32 ImportType { get; set; } = -999;
        /// <summary>
        /// 以单引用的方式进行保存
        /// </summary>
        public Boolean IsBillRefer { get; set; }
        /// <summary>
        /// 是否生成不合格单据
        /// </summary>
        public Boolean IsQCDone { get; set; }

        /// <summary>
        /// 来源单据标识
        /// </summary>
        public Int64 FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public Int32 FromBillType { get; set; }
        /// <summary>
        /// 来源单据内递增ID
        /// </summary>
        public Int64 FromBillID { get; set; }

        /// <summary>
        /// Uses the server clock when the client sends no time.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
    }
}
