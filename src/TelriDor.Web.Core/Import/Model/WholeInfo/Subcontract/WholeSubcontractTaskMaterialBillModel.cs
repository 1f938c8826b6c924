using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo.Subcontract
{
    /// <summary>
    /// One material row of an outsourced task. Unlike the in-house material row, it carries BRowId
    /// and has no procedure fields, because outsourced tasks define no steps. It links to its
    /// product row through RelativeProductRowID. The custom-field class declared beside it has the
    /// same name as the in-house one, but because it sits in this namespace it is a distinct type.
    /// </summary>
    public class WholeSubcontractTaskMaterialBillModel : GridRowDataEntity
    {
        /// <summary>
        /// 材料错误提示
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 明细序号
        /// </summary>
        public int DetailNum { get; set; }

        /// <summary>
        /// 商品简码(相当于产品ID)
        /// </summary>
        public int BRowId { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// 款式ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary> 
        public int WID { get; set; }

        /// <summary>
        /// 货主ID
        /// </summary>
        public int CargoID { get; set; }



        /// <summary>
        /// 单位ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 材料产品（原来：生产产品）
        /// </summary>
        public string PtypeInfo_Material { get; set; }


        /// <summary>
        /// 材料仓位（原来：生产仓位）
        /// </summary>
        public string WtypeInfo_Material { get; set; }

        /// <summary>
        /// 材料款式（原来：生产款式）
        /// </summary>
        public string KtypeInfo { get; set; }

        /// <summary>
        /// 材料货主（原来：生产货主）
        /// </summary> 
        public string CargoInfo { get; set; }

        /// <summary>
        /// 单位类型
        /// </summary>
        public string ItemInfo_Material { get; set; }

        /// <summary>
        /// 是否是基准单位
        /// </summary>
        public int? IsBaseUnitID { get; set; }

        /// <summary>
        /// 明细错误信息
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber_Material { get; set; }

        /// <summary>
        /// 单位类型
        /// </summary>
        public string UnitInfo { get; set; }

        /// <summary>
        /// 实际到货数量
        /// </summary>
        public decimal? MQty_Material { get; set; }

        ///<summary>
        ///是否基本单位
        ///</summary>
        public int IsbasicUnit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks_Material { get; set; }



        /// <summary>
        /// 计价方式 0按件1按数量
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? NTotalFee { get; set; }

        /// <summary>
        /// 打包方式
        /// </summary>
        public int? PBUsercodeID { get; set; }



        /// <summary>
        /// 操作类型
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 相关联的货品的序号
        /// </summary>
        public int RelativeProductRowID { get; set; }
    }


    /// <summary>
    /// 自制任务生产材料自定义字段
    /// </summary>
    public class WholeUserDefineIndex_Material
    {
        /// <summary>
        /// 自定义文本1 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud1_Material { get; set; }

        /// <summary>
        /// 自定义文本2 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud2_Material { get; set; }

        /// <summary>
        /// 自定义文本3 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud3_Material { get; set; }

        /// <summary>
        ///  自定义文本4 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud4_Material { get; set; }

        /// <summary>
        /// 自定义文本5 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud5_Material { get; set; }

        /// <summary>
        /// 自定义文本6 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud6_Material { get; set; }

        /// <summary>
        /// 自定义文本7 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud7_Material { get; set; }

        /// <summary>
        /// 自定义文本8 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud8_Material { get; set; }

        /// <summary>
        /// 自定义文本9 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud9_Material { get; set; }

        /// <summary>
        /// 自定义文本10 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud10_Material { get; set; }

        /// <summary>
        /// 自定义文本11 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud11_Material { get; set; }

        /// <summary>
        /// 自定义文本12 (自制任务材料详单后缀_Material)
        /// </summary> 
        public string BillDIY_Ud12_Material { get; set; }

        /// <summary>
        /// 自定义文本13 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud13_Material { get; set; }

        /// <summary>
        /// 自定义文本14 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud14_Material { get; set; }

        /// <summary> 
        /// 自定义文本15 (自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud15_Material { get; set; }

        /// <summary> 
        /// 自定义文本16 (自制任务材料详单后缀_Material)
        /// </summary>
        public decimal? BillDIY_Ud16_Material { get; set; }

        /// <summary> 
        /// 自定义文本17 (自制任务材料详单后缀_Material)
        /// </summary>
        public decimal? BillDIY_Ud17_Material { get; set; }

        /// <summary> 
        /// 自定义文本18 (自制任务材料详单后缀_Material)
        /// </summary>  
        public decimal? BillDIY_Ud18_Material { get; set; }

        /// <summary> 
        /// 自定义文本19 (自制任务材料详单后缀_Material)
        /// </summary>   
        public decimal? BillDIY_Ud19_Material { get; set; }

        /// <summary> 
        /// 自定义文本20 (自制任务材料详单后缀_Material)
        /// </summary>  
        public decimal? BillDIY_Ud20_Material { get; set; }

        /// <summary> 
        /// 自定义文本21 (自制任务材料详单后缀_Material)
        /// </summary> 
        public decimal? BillDIY_Ud21_Material { get; set; }

        /// <summary> 
        /// 自定义文本22 (自制任务材料详单后缀_Material)
        /// </summary>
        public decimal? BillDIY_Ud22_Material { get; set; }

        /// <summary> 
        /// 自定义文本23 (自制任务材料详单后缀_Material)
        /// </summary>  
        public decimal? BillDIY_Ud23_Material { get; set; }

        /// <summary> 
        /// 自定义文本24 (自制任务材料详单后缀_Material)
        /// </summary> 
        public decimal? BillDIY_Ud24_Material { get; set; }

        /// <summary> 
        /// 自定义文本25 (自制任务材料详单后缀_Material)
        /// </summary>      
        public decimal? BillDIY_Ud25_Material { get; set; }

        /// <summary>
        /// 自定义整行文本26(自制任务材料详单后缀_Material)
        /// </summary> 
        public string BillDIYFullname_Ud26_Material { get; set; }

        /// <summary> 
        /// 自定义整行文本27(自制任务材料详单后缀_Material)
        /// </summary> 
        public string BillDIYFullname_Ud27_Material { get; set; }

        /// <summary>
        /// 自定义整行文本28(自制任务材料详单后缀_Material)
        /// </summary> 
        public string BillDIYFullname_Ud28_Material { get; set; }

        /// <summary>
        /// 自定义整行文本29(自制任务材料详单后缀_Material)
        /// </summary> 
        public string BillDIYFullname_Ud29_Material { get; set; }

        /// <summary>
        /// 自定义整行文本30(自制任务材料详单后缀_Material)
        /// </summary> 
        public string BillDIYFullname_Ud30_Material { get; set; }

        /// <summary>  
        /// 自定义文本32 复选框(自制任务材料详单后缀_Material)
        /// </summary>
        public string BillDIY_Ud32_Material { get; set; }
    }
}
