using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>
    /// bom：用于addandedit
    /// </summary>
    [Serializable]
    [Validator(typeof(BomIndexValidator))]
    [Validator(typeof(BomDetailValidator))]
    [Validator(typeof(BomDefineValidator))]
    public class BomIndexInPutDto
    {
        /// <summary>
        /// 日期格式：yyyy-MM-DD
        /// </summary>
        /// <value>The bill date.</value>
        public string BillDate { get; set; }

        /// <summary>
        /// Dates and times travel as strings; BillDate's documented format applies when parsing.
        /// </summary>
        public string CreateDate { get; set; }

        public string LastUpdateTime { get; set; }

        public string AuditTime { get; set; }

        public string BillTime { get; set; }
        /// <summary>Gets or sets the bom identifier.</summary>
        /// <value>The bom identifier.</value>
        public int BomId { get; set; }

        /// <summary>Gets or sets the code of the bom.</summary>
        /// <value>The code of the bom.</value>
        public string BomCode
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the bom.</summary>
        /// <value>The name of the bom.</value>
        public string BomName
        {
            get;
            set;
        }
        /// <summary>Gets or sets the type of the bom.</summary>
        /// <value>The type of the bom.</value>
        public int BomTypeId
        {
            get;
            set;
        }
        /// <summary>产成品编号</summary>
        /// <value>The p identifier.</value>
        public int PId
        {
            get;
            set;
        }
        /// <summary>产成品名称</summary>
        /// <value>The name of the full.</value>
        public string FullName
        {
            get;
            set;
        }

        public int ItemId
        {
            get;
            set;
        }

        public decimal Qty
        {
            get;
            set;
        }
        public string BomVersion
        {
            get;
            set;
        }
        public decimal FixedTime
        {
            get;
            set;
        }
        /// <summary>备注</summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get;
            set;
        }
        /// <summary>描述</summary>
        /// <value>The explain.</value>
        public string Explain
        {
            get;
            set;
        }
        /// <summary>制单人</summary>
        /// <value>The maker.</value>
        public int Maker
        {
            get;
            set;
        }
        /// <summary>修改人</summary>
        /// <value>The reviser.</value>
        public int Reviser
        {
            get;
            set;
        }
        /// <summary>审核人</summary>
        /// <value>The auditor.</value>
        public int Auditor
        {
            get;
            set;
        }
        /// <summary>审核</summary>
        /// <value><c>true</c> if [if audit]; otherwise, <c>false</c>.</value>
        public bool IfAudit
        {
            get;
            set;
        }

        /// <summary>
        /// 联副产品的比例统计
        /// </summary>
        /// <value>The share rate total.</value>
        public decimal ShareRateTotal { get; set; } = 100;

        /// <summary>
        /// 进程管理方式，无 一般 严格
        /// 0-无
        /// 1-一般 同1235
        /// 2-严格  同4
        /// </summary>
        /// <value>The type of the procedure.</value>
        public int ProcedureType { get; set; } = 0;

        /// <summary>Gets or sets the detail.</summary>
        /// <value>The detail.</value>
        public List<BomDetailInPutDto> Detail
        {
            set;
            get;
        }
        /// <summary>Gets or sets the Sideproducts.</summary>
        /// <value>The sideproducts.</value>
        public List<BomSideProductInPutDto> SideProducts
        {
            get;
            set;
        }
        /// <summary>Gets or sets the procedures.</summary>
        /// <value>The procedures.</value>
        public List<BomProcedureInPutDto> Procedures
        {
            get;
            set;
        }

        /// <summary>
        /// Kept alongside BomTypeId; the two are separate fields and are not kept in sync here.
        /// </summary>
        public int BomType { set; get; }

        public UserDefineBillIndexDto UserDefineIndex { set; get; }

        public List<UserDefineBillDetailDto> UserDefineDetail { set; get; }

        public List<UserDefineBillDetailDto> UserDefineSideProducts { set; get; }

        public List<UserDefineBillDetailDto> UserDefineProcedures { set; get; }

        /// <summary>
        /// Carried as a string identifier; its format is not checked by this class.
        /// </summary>
        public string BaseGuid { get; set; }

        /// <summary>
        /// 保存0  审核1   
        /// </summary>
        public int SaveOrAudit { set; get; }

        /// <summary>
        /// 0 pc保存  1 香港保存
        /// </summary>
        public int CheckIndex { set; get; }
    }
}
