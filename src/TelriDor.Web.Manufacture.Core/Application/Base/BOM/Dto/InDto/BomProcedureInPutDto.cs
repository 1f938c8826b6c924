using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>
    /// bom加工工序输入参数
    /// </summary>
    [Serializable]
    public class BomProcedureInPutDto
    {
        /// <value>The show index.</value>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Long identifier of the procedure row; zero marks a new row.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// bomId
        /// </summary>
        /// <value>The bom identifier.</value>
        public int BomId { get; set; }
        /// <summary>
        /// 工序
        /// </summary>
        /// <value>The procedure identifier.</value>
        public int ProcedureID { get; set; }
        /// <summary>
        /// Id of the procedure to return to, as labelled in the output DTO.
        /// </summary>
        public int NextProcedureID { get; set; }

        /// <summary>工作组ID</summary>
        /// <value>The work group identifier.</value>
        public int WorkGroupID
        {
            get;
            set;
        }
        /// <summary>
        /// 工作中心
        /// </summary>
        /// <value>The w identifier.</value>
        public int WID { get; set; }

        /// <summary>工作中心名称</summary>
        /// <value>The name of the w full.</value>
        public string WFullName { get; set; }


        /// <summary>计价方式</summary>
        /// <value>The type of the pricing.</value>
        public int PricingType
        {
            // Selects whether SalaryHor (piece rate) or Salary (hourly rate) applies.
            get;
            set;
        }
        /// <summary>计件单价</summary>
        /// <value>The salary hor.</value>
        public decimal SalaryHor
        {
            get;
            set;
        }
        /// <summary>计时工资率</summary>
        /// <value>The salary.</value>
        public decimal Salary
        {
            get;
            set;
        }
        /// <summary>工作轨迹Y-是  N-否</summary>
        /// <value><c>true</c> if [allow over move]; otherwise, <c>false</c>.</value>
        public bool AllowOverMove { set; get; }

        /// <summary>设备ID</summary>
        /// <value>The equipment identifier.</value>
        public int EID { get; set; }

        /// <summary>设备名称</summary>
        /// <value>The name of the equipment full.</value>
        public string EFullName { get; set; }

        /// <summary>
        /// Separate from EID; both equipment ids are carried through.
        /// </summary>
        public int EquipmentID { get; set; }
        /// <summary>常规排序</summary>
        /// <value>The show order.</value>
        public int ShowOrder { get; set; }
        /// <summary>备注</summary>
        /// <value>The remarks.</value>
        public string Remarks { set; get; }

        /// <summary>
        /// 工艺文件
        /// </summary>
        public string FileGuid { set; get; }
    }
}
