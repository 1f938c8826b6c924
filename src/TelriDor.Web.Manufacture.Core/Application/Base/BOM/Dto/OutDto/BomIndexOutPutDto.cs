using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>
    /// bom数据传输对象
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomIndexOutPutDto
    {
        /// <summary>Gets or sets the bom identifier.</summary>
        /// <value>The bom identifier.</value>
        public int BomId
        {
            get;
            set;
        }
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
        public int Pid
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
        /// <value>The code of the user.</value>
        public string UserCode { set; get; }
        /// <summary>产品</summary>
        /// <value>The item identifier.</value>
        public int ItemId
        {
            get;
            set;
        }
        /// <summary>名称</summary>
        /// <value>The item full name.</value>
        public string ItemFullName
        {
            get;
            set;
        }
        /// <summary>规则</summary>
        /// <value>The standard.</value>
        public string Standard
        {
            get;
            set;
        }
        /// <summary>型号</summary>
        /// <value>The type.</value>
        public string Type
        {
            get;
            set;
        }
        /// <summary>数量</summary>
        /// <value>The qty.</value>
        public decimal? Qty
        {
            get;
            set;
        }
        /// <summary>
        /// 单位
        /// </summary>
        /// <value>The name of the u full.</value>
        public string UFullName
        {
            get;
            set;
        }
        /// <summary>
        /// 版本号
        /// </summary>
        /// <value>The bom version.</value>
        public string BomVersion
        {
            get;
            set;
        }
        /// <summary>
        /// 定额工时
        /// </summary>
        /// <value>The fixed time.</value>
        public decimal? FixedTime
        {
            get;
            set;
        }
        /// <summary>
        /// 备注
        /// </summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get;
            set;
        }
        /// <summary>
        /// 描述
        /// </summary>
        /// <value>The explain.</value>
        public string Explain
        {
            get;
            set;
        }
        /// <summary>
        /// 制单人
        /// </summary>
        /// <value>The maker.</value>
        public int Maker
        {
            get;
            set;
        }
        /// <summary>
        /// 制单人名称
        /// </summary>
        /// <value>The name of the maker.</value>
        public string MakerName
        {
            get;
            set;
        }
        /// <summary>
        /// 修改人
        /// </summary>
        /// <value>The reviser.</value>
        public int Reviser
        {
            get;
            set;
        }
        /// <summary>
        /// 修改人名称
        /// </summary>
        /// <value>The name of the reviser.</value>
        public string ReviserName
        {
            get;
            set;
        }
        /// <summary>
        /// 审核人
        /// </summary>
        /// <value>The auditor.</value>
        public int Auditor
        {
            get;
            set;
        }
        /// <summary>
        /// 审核人名称
        /// </summary>
        /// <value>The name of the auditor.</value>
        public string AuditorName { set; get; }


        /// <summary>
        /// 审核
        /// </summary>
        /// <value><c>true</c> if [if audit]; otherwise, <c>false</c>.</value>
        public bool IfAudit { get; set; }
        /// <summary>
        /// Output flags default to false when the query leaves them unset.
        /// </summary>
        public bool Draft { get; set; } = false;

        public bool WithFile { get; set; } = false;

        /// <summary>
        /// Item type of the finished product, also returned by PtypeInfoDto.
        /// </summary>
        public int ItemTypeid { set; get; }

        /// <summary>
        /// Nullable, so a BOM without side products can return no total.
        /// </summary>
        public decimal? ShareRateTotal { get; set; }

        public int ProcedureType { get; set; }

        /// <summary>Gets or sets the detail.</summary>
        /// <value>The detail.</value>
        public List<BomDetailOutPutDto> Detail
        {
            set;
            get;
        }
        /// <summary>Gets or sets the Sideproducts.</summary>
        /// <value>The sideproducts.</value>
        public List<BomSideProductOutPutDto> SideProducts
        {
            get;
            set;
        }
        /// <summary>Gets or sets the procedures.</summary>
        /// <value>The procedures.</value>
        public List<BomProcedureOutPutDto> Procedures
        {
            get;
            set;
        }

        /// <summary>bom排列自定义</summary>
        /// <value>The user define.</value>
        public string BillDIY_Ud1 { get; set; }
        /// <value>The bom diy ud2.</value>
        public string BillDIY_Ud2 { get; set; }
        /// <value>The bom diy ud3.</value>
        public string BillDIY_Ud3 { get; set; }
        /// <value>The bom diy ud4.</value>
        public string BillDIY_Ud4 { get; set; }
        /// <value>The bom diy ud5.</value>
        public string BillDIY_Ud5 { get; set; }
        /// <value>The bom diy ud6.</value>
        public string BillDIY_Ud6 { get; set; }
        /// <value>The bom diy ud7.</value>
        public string BillDIY_Ud7 { get; set; }
        /// <value>The bom diy ud8.</value>
        public string BillDIY_Ud8 { get; set; }
        /// <value>The bom diy ud9.</value>
        public string BillDIY_Ud9 { get; set; }
        /// <value>The bom diy ud10.</value>
        public string BillDIY_Ud10 { get; set; }
        /// <value>The bom diy ud11.</value>
        public string BillDIY_Ud11 { get; set; }
        /// <value>The bom diy ud12.</value>
        public string BillDIY_Ud12 { get; set; }
        /// <value>The bom diy ud13.</value>
        public string BillDIY_Ud13 { get; set; }
        /// <value>The bom diy ud14.</value>
        public string BillDIY_Ud14 { get; set; }
        /// <value>The bom diy ud15.</value>
        public string BillDIY_Ud15 { get; set; }
        /// <value>The bom diy ud16.</value>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <value>The bom diy ud17.</value>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <value>The bom diy ud18.</value>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <value>The bom diy ud19.</value>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <value>The bom diy ud20.</value>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <value>The bom diy ud21.</value>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <value>The bom diy ud22.</value>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <value>The bom diy ud23.</value>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <value>The bom diy ud24.</value>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <value>The bom diy ud25.</value>
        public decimal? BillDIY_Ud25 { get; set; }

    }
}
