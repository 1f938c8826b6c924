using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo.SelfMade
{
    /// <summary>
    /// 自制任务生产工序
    /// </summary>
    public class WholeSelfMadeTaskProcedureBillModel : GridRowDataEntity
    {   
        /// <summary>
        /// 明细错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 明细序号
        /// </summary>
        public int DetailNum { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 后序工序ID
        /// </summary>
        public int NextProcedureID { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        public int WorkGroupID { get; set; }

        /// <summary>
        /// 人员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary> 
        public int WID { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public int EquipmentID { get; set; }

        /// <summary>
        /// 工序
        /// </summary>
        public string ProcedureInfo { get; set; }

        /// <summary>
        /// 后序工序
        /// </summary>
        public string NextProcedureInfo { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        public string WorkGroupInfo { get; set; }
         
        /// <summary>
        /// 仓位
        /// </summary>
        public string WtypeInfo_Procedure { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate_Procedure { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate_Procedure { get; set; }

        /// <summary>
        /// 计件薪资
        /// </summary>
        public decimal Salary { get; set; }

        /// <summary>
        /// 计时薪资
        /// </summary>
        public decimal SalaryHor { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int PricingType { get; set; }
        
        /// <summary>
        /// 计价方式
        /// </summary>
        public string PricingTypeInfo { get; set; }

        /// <summary>
        /// 是否允许超齐套人员(0不许超配人数1允许超配人数)
        /// </summary>
        public string AllowOverMove { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EtypeInfo_Procedure { get; set; }

        /// <summary>
        /// 人员明细
        /// </summary>
        public string EQtypeInfo { get; set; }

        /// <summary>
        /// 材料备注
        /// </summary>
        public string Remarks_Procedure { get; set; }

        /// <summary>
        /// 相关联的货品的序号
        /// </summary>
        public int RelativeProductRowID { get; set; }
    }

    /// <summary>
    /// 自制任务生产工序自定义字段
    /// </summary>
    public class WholeUserDefineIndex_Procedure
    {
        /// <summary>
        /// 自定义文本1 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud1_Procedure { get; set; }

        /// <summary>
        /// 自定义文本2 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud2_Procedure { get; set; }

        /// <summary>
        /// 自定义文本3 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud3_Procedure { get; set; }

        /// <summary>
        ///  自定义文本4 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud4_Procedure { get; set; }

        /// <summary>
        /// 自定义文本5 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud5_Procedure { get; set; }

        /// <summary>
        /// 自定义文本6 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud6_Procedure { get; set; }

        /// <summary>
        /// 自定义文本7 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud7_Procedure { get; set; }

        /// <summary>
        /// 自定义文本8 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud8_Procedure { get; set; }

        /// <summary>
        /// 自定义文本9 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud9_Procedure { get; set; }

        /// <summary>
        /// 自定义文本10 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud10_Procedure { get; set; }

        /// <summary>
        /// 自定义文本11 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud11_Procedure { get; set; }

        /// <summary>
        /// 自定义文本12 (自制任务工序详单后缀_Procedure)
        /// </summary> 
        public string BillDIY_Ud12_Procedure { get; set; }

        /// <summary>
        /// 自定义文本13 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud13_Procedure { get; set; }

        /// <summary>
        /// 自定义文本14 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud14_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本15 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud15_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本16 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public decimal? BillDIY_Ud16_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本17 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public decimal? BillDIY_Ud17_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本18 (自制任务工序详单后缀_Procedure)
        /// </summary>  
        public decimal? BillDIY_Ud18_Procedure { get; set;}

        /// <summary> 
        /// 自定义文本19 (自制任务工序详单后缀_Procedure)
        /// </summary>   
        public decimal? BillDIY_Ud19_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本20 (自制任务工序详单后缀_Procedure)
        /// </summary>  
        public decimal? BillDIY_Ud20_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本21 (自制任务工序详单后缀_Procedure)
        /// </summary> 
        public decimal? BillDIY_Ud21_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本22 (自制任务工序详单后缀_Procedure)
        /// </summary>
        public decimal? BillDIY_Ud22_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本23 (自制任务工序详单后缀_Procedure)
        /// </summary>  
        public decimal? BillDIY_Ud23_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本24 (自制任务工序详单后缀_Procedure)
        /// </summary> 
        public decimal? BillDIY_Ud24_Procedure { get; set; }

        /// <summary> 
        /// 自定义文本25 (自制任务工序详单后缀_Procedure)
        /// </summary>       
        public decimal? BillDIY_Ud25_Procedure { get; set; }

        /// <summary>
        /// 自定义整行文本26(自制任务工序详单后缀_Procedure)
        /// </summary> 
        public string BillDIYFullname_Ud26_Procedure { get; set; }

        /// <summary> 
        /// 自定义整行文本27(自制任务工序详单后缀_Procedure)
        /// </summary> 
        public string BillDIYFullname_Ud27_Procedure { get; set; }

        /// <summary>
        /// 自定义整行文本28(自制任务工序详单后缀_Procedure)
        /// </summary> 
        public string BillDIYFullname_Ud28_Procedure { get; set; }

        /// <summary>
        /// 自定义整行文本29(自制任务工序详单后缀_Procedure)
        /// </summary> 
        public string BillDIYFullname_Ud29_Procedure { get; set; }

        /// <summary>
        /// 自定义整行文本30(自制任务工序详单后缀_Procedure)
        /// </summary> 
        public string BillDIYFullname_Ud30_Procedure { get; set; }

        /// <summary>  
        /// 自定义文本32 复选框(自制任务工序详单后缀_Procedure)
        /// </summary>
        public string BillDIY_Ud32_Procedure { get; set; }
    }
}
