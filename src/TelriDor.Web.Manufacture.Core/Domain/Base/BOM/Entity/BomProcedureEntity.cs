namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity
{
    /// <summary>
    /// 基础业务层_基础管理_BOM表_对应工序表
    /// </summary>
    public class BomProcedureEntity : ProcedureDefine
    {
        /// <summary>
        /// Row position used only for passing values between the grid and the server. In this class
        /// SalaryHor and Salary are scaled so that 1 means 0.01 yuan. For example, a piece rate of
        /// 0.85 yuan is held as 85, and an hourly wage of 9 yuan as 900.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        ///  自动ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// BomID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 下工序
        /// </summary>
        public int NextProcedureID { get; set; }

        /// <summary>
        /// 生产组
        /// </summary>
        public int WorkGroupID { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 计薪方式
        /// </summary>
        public int PricingType { get; set; }

        /// <summary>
        /// 时薪（举例：9元来表达，1=0.01元）
        /// </summary>
        public decimal SalaryHor { get; set; }

        /// <summary>
        /// 计件工价（举例：0.85元来表达，1=0.01元）
        /// </summary>
        public decimal Salary { get; set; }

        /// <summary>
        /// 允许过站
        /// </summary>
        public bool AllowOverMove { get; set; }

        /// <summary>
        /// 设备组ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 设备ID1
        /// </summary>
        public int EquipmentID { get; set; }

        /// <summary>
        /// 行序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        public string FileGuid { get; set; }
    }

    /// <summary>
    /// 基础业务层_基础管理_BOM表_对应工序表自定义字段
    /// </summary>
    public class ProcedureDefine
    {
        /// <summary>
        /// 自定义变量1
        /// </summary>
        public string ProcedureUd1 { get; set; }

        /// <summary>
        /// 自定义变量2
        /// </summary>
        public string ProcedureUd2 { get; set; }

        /// <summary>
        /// 自定义变量3
        /// </summary>
        public string ProcedureUd3 { get; set; }

        /// <summary>
        /// 自定义变量4
        /// </summary>
        public string ProcedureUd4 { get; set; }

        /// <summary>
        /// 自定义变量5
        /// </summary>
        public string ProcedureUd5 { get; set; }

        /// <summary>
        /// 自定义变量6
        /// </summary>
        public string ProcedureUd6 { get; set; }

        /// <summary>
        /// 自定义变量7
        /// </summary>
        public string ProcedureUd7 { get; set; }

        /// <summary>
        /// 自定义变量8
        /// </summary>
        public string ProcedureUd8 { get; set; }

        /// <summary>
        /// 自定义变量9
        /// </summary>
        public string ProcedureUd9 { get; set; }

        /// <summary>
        /// 自定义变量10
        /// </summary>
        public string ProcedureUd10 { get; set; }

        /// <summary>
        /// 自定义变量11
        /// </summary>
        public string ProcedureUd11 { get; set; }

        /// <summary>
        /// 自定义变量12
        /// </summary>
        public string ProcedureUd12 { get; set; }

        /// <summary>
        /// 自定义变量13
        /// </summary>
        public string ProcedureUd13 { get; set; }

        /// <summary>
        /// 自定义变量14
        /// </summary>
        public string ProcedureUd14 { get; set; }

        /// <summary>
        /// 自定义变量15
        /// </summary>
        public string ProcedureUd15 { get; set; }

        /// <summary>
        /// 自定义变量16
        /// </summary>
        public decimal? ProcedureUd16 { get; set; }

        /// <summary>
        /// 自定义变量17
        /// </summary>
        public decimal? ProcedureUd17 { get; set; }

        /// <summary>
        /// 自定义变量18
        /// </summary>
        public decimal? ProcedureUd18 { get; set; }

        /// <summary>
        /// 自定义变量19
        /// </summary>
        public decimal? ProcedureUd19 { get; set; }

        /// <summary>
        /// 自定义变量20
        /// </summary>
        public decimal? ProcedureUd20 { get; set; }

        /// <summary>
        /// 自定义变量21
        /// </summary>
        public decimal? ProcedureUd21 { get; set; }

        /// <summary>
        /// 自定义变量22
        /// </summary>
        public decimal? ProcedureUd22 { get; set; }

        /// <summary>
        /// 自定义变量23
        /// </summary>
        public decimal? ProcedureUd23 { get; set; }

        /// <summary>
        /// 自定义变量24
        /// </summary>
        public decimal? ProcedureUd24 { get; set; }

        /// <summary>
        /// 自定义变量25
        /// </summary>
        public decimal? ProcedureUd25 { get; set; }
    }
}
