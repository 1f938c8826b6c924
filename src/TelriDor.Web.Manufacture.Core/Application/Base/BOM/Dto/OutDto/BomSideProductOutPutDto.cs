using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>
    /// 副产品出参
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomSideProductOutPutDto
    {
        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// BomId
        /// </summary>
        /// <value>The bom identifier.</value>
        public int BomId
        {
            get;
            set;
        }
        /// <summary>
        /// 物料Id
        /// </summary>
        /// <value>The p identifier.</value>
        public int Pid
        {
            get;
            set;
        }
        /// <summary>
        /// 物料名称
        /// </summary>
        /// <value>The name of the full.</value>
        public string FullName
        {
            get;
            set;
        }
        /// <value>The code of the user.</value>
        public string UserCode { set; get; }
        /// <summary>
        /// 计量名称
        /// </summary>
        /// <value>The name of the u full.</value>
        public string UFullName
        {
            get;
            set;
        }
        /// <summary>
        /// 副产品数量
        /// </summary>
        /// <value>The qty.</value>
        public decimal Qty
        {
            get;
            set;
        }
        /// <summary>
        /// 联副产品比例
        /// </summary>
        /// <value>The share rate.</value>
        public decimal ShareRate
        {
            get;
            set;
        }
        /// <summary>
        /// 常规排序
        /// </summary>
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

        /// <summary>bom详情副产品自定义数据</summary>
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
