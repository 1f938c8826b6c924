using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>
    /// bom加工工序输出参数
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomProcedureOutPutDto
    {
        public long Id { get; set; }

        /// <summary>BomId</summary>
        /// <value>The bom identifier.</value>
        public int BomId { get; set; }
        /// <summary>WCId</summary>
        /// <value>The w identifier.</value>
        public int WID
        {
            get;
            set;
        }

        /// <summary>工作中心</summary>
        /// <value>The name of the w full.</value>
        public string WFullName
        {
            get;
            set;
        }
        /// <summary>
        /// User codes travel with names so the grid can show both without another lookup.
        /// </summary>
        public string WUserCode { get; set; }

        /// <summary>工作组</summary>
        /// <value>The work group identifier.</value>

        public int WorkGroupID
        {
            get;
            set;
        }


        public string WorkGroupFullName { get; set; }

        public string WorkGroupUserCode { get; set; }


        /// <summary>定价方式 时薪 计件</summary>
        /// <value>The type of the pricing.</value>
        public int PricingType
        {
            get;
            set;
        }

        /// <summary>时薪</summary>
        /// <value>The salary.</value>
        public decimal Salary
        {
            get;
            set;
        }

        /// <summary>计件</summary>
        /// <value>The salary hor.</value>
        public decimal SalaryHor
        {
            get;
            set;
        }
        /// <summary>Gets or sets the eid.</summary>
        /// <value>The eid.</value>
        public int EID
        {
            get;
            set;
        }
        /// <summary>Gets or sets the name of the efull.</summary>
        /// <value>The name of the efull.</value>
        public string EFullName
        {
            get;
            set;
        }
        public string EUserCode { get; set; }
        /// <value>The equipment identifier.</value>
        public int EquipmentID
        {
            get;
            set;
        }

        /// <summary>
        /// equipment_fullname
        /// </summary>
        /// <value>The name of the equipment full.</value>
        public string EquipmentFullName
        {
            get;
            set;
        }

        public string EquipmentUserCode { get; set; }

        /// <summary>允许物料移动Y-是  N-否</summary>
        /// <value><c>true</c> if [allow over move]; otherwise, <c>false</c>.</value>
        public bool AllowOverMove { get; set; }
        /// <summary>
        /// String form of AllowOverMove for display.
        /// </summary>
        public string HasAllowOverMove { get; set; }

        /// <summary>工序Id</summary>
        /// <value>The procedure identifier.</value>
        public int ProcedureID
        {
            get;
            set;
        }
        /// <summary>
        /// 工序名称
        /// </summary>
        /// <value>The full name.</value>
        public string FullName { set; get; }

        public string UserCode { get; set; }

        /// <summary>工序过程序回工序 的工序Id</summary>
        /// <value>The next procedure identifier.</value>
        public int NextProcedureID { get; set; }
        /// <summary>
        /// Name and code of the return-to procedure named by NextProcedureID.
        /// </summary>
        public string NextFullName { get; set; }

        public string NextUserCode { get; set; }
        /// <summary>常规排序</summary>
        /// <value>The show order.</value>
        public int ShowOrder
        {
            get;
            set;
        }
        /// <summary>备注</summary>
        /// <value>The remarks.</value>
        public string Remarks { get; set; }
        /// <summary>
        /// 工艺文件Id
        /// </summary>
        /// <value>The procedure file string.</value>
        public string ProcedureFileStr { get; set; }
        /// <summary>作业附件</summary>
        /// <value>The name of the files.</value>
        public string FileNames { get; set; }
        /// <summary>作业附件Id</summary>
        /// <value>The file ids.</value>
        public string FileIds { get; set; }

        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The user define.</value>
        public string BillDIY_Ud1
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud2.</value>
        public string BillDIY_Ud2
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud3.</value>
        public string BillDIY_Ud3
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud4.</value>
        public string BillDIY_Ud4
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud5.</value>
        public string BillDIY_Ud5
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud6.</value>
        public string BillDIY_Ud6
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud7.</value>
        public string BillDIY_Ud7
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud8.</value>
        public string BillDIY_Ud8
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud9.</value>
        public string BillDIY_Ud9
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud10.</value>
        public string BillDIY_Ud10
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud11.</value>
        public string BillDIY_Ud11
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud12.</value>
        public string BillDIY_Ud12
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud13.</value>
        public string BillDIY_Ud13
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud14.</value>
        public string BillDIY_Ud14
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud15.</value>
        public string BillDIY_Ud15
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud16.</value>
        public decimal? BillDIY_Ud16
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud17.</value>
        public decimal? BillDIY_Ud17
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud18.</value>
        public decimal? BillDIY_Ud18
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud19.</value>
        public decimal? BillDIY_Ud19
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud20.</value>
        public decimal? BillDIY_Ud20
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud21.</value>
        public decimal? BillDIY_Ud21
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud22.</value>
        public decimal? BillDIY_Ud22
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud23.</value>
        public decimal? BillDIY_Ud23
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud24.</value>
        public decimal? BillDIY_Ud24
        {
            get;
            set;
        }
        /// <summary>
        /// 用户自定义
        /// </summary>
        /// <value>The bill diy ud25.</value>
        public decimal? BillDIY_Ud25
        {
            get;
            set;
        }
    }
}
