using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>
    /// bom物料数据传输对象
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomDetailOutPutDto
    {

        /// <summary>
        /// Int here, while the input row id is long.
        /// </summary>
        public int Id { set; get; }

        /// <summary>BomId</summary>
        /// <value>The bom identifier.</value>
        public int BomId
        {
            get;
            set;
        }
        /// <summary>
        /// bomID 联副产品生成的bom样式
        /// </summary>
        /// <value>The pid bom identifier.</value>
        public int PidBomId
        {
            get;
            set;
        }

        /// <summary>物料编号</summary>
        /// <value>The p identifier.</value>
        public int Pid
        {
            get;
            set;
        }
        /// <summary>物料名称</summary>
        /// <value>The name of the full.</value>
        public string FullName
        {
            get;
            set;
        }
        /// <value>The code of the user.</value>
        public string UserCode { set; get; }
        /// <summary>
        /// 物料单位
        /// </summary>
        /// <value>The name of the u full.</value>
        public string UFullName
        {
            get;
            set;
        }
        /// <summary>
        /// 工序录入=>工序 
        /// </summary>
        /// <value>The procedure identifier.</value>
        public int ProcedureId
        {
            get;
            set;
        }

        /// <value>The procedure usercode.</value>
        public string ProcedureUsercode { set; get; }
        /// <value>The name of the procedure full.</value>
        public string ProcedureFullname { set; get; }

        /// <summary>
        /// 数量
        /// </summary>
        /// <value>The qty.</value>
        public decimal Qty
        {
            get;
            set;
        }
        /// <summary>损耗率</summary>
        /// <value>The loss rate.</value>
        public decimal? LossRate
        {
            get;
            set;
        }
        /// <summary>需求数量</summary>
        /// <value>The require qty.</value>
        public decimal? RequireQty
        {
            get;
            set;
        }
        /// <summary>父级物Id</summary>
        /// <value>The par p identifier.</value>
        public int ParPId
        {
            get;
            set;
        }
        /// <summary>常规排序</summary>
        /// <value>The show order.</value>
        public int ShowOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        /// <value>The remarks.</value>
        public string Remarks
        {
            get;
            set;
        }
        /// <summary>
        /// 区间段损耗
        /// </summary>
        /// <value><c>true</c> if [if loss range]; otherwise, <c>false</c>.</value>
        public bool IfLossRange
        {
            get;
            set;
        }

        /// <value>The detailrangelist.</value>
        public List<DetailRangeOutPutDto> Detailrangelist { get; set; }



        /// <summary>bom详情自定义数据</summary>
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
