using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo.SelfMade
{
    /// <summary>
    /// Header of an in-house production task import. It holds three detail lists: products,
    /// materials and procedures. Each list has its own parallel list of custom-field rows. Nothing
    /// here creates those lists, so a new instance has them all null until they are assigned.
    /// </summary>
    public class WholeSelfMadeTaskIndexModel
    {
        #region 公共信息

        /// <summary>
        /// Row or sequence number of this bill within the import. Child rows carry their own
        /// DetailNum, which can be matched against this value.
        /// </summary>
        public int DetailNum { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int? EID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary>
        public int? WID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 币别ID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EtypeInfo { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DtypeInfo { get; set; }

        /// <summary>
        /// 仓位
        /// </summary>
        public string WtypeInfo { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBtypeInfo { get; set; }

        /// <summary>
        /// 外层错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 外层错误码(允许更改)
        /// </summary>
        public int? ErrNum { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 税率(增值税,正常.正向代录单据本位币计算正常,逆向代录外币计算正常，单据均正常计算出总额(含税交货金额))
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 币别
        /// </summary>
        public string CtypeInfo { get; set; }

        /// <summary>
        /// 扣率(测试数据又存在毛利比额，所以至于导入时自行计算)
        /// </summary>
        public decimal? RateExc { get; set; }

        /// <summary>
        /// 单据操作1  自制生产 
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public WholeUserDefineIndex UserDefineIndex { get; set; }

        #endregion

        #region 产品明细


        /// <summary>
        /// 生产任务详单产品流程
        /// </summary>
        public List<WholeSelfMadeTaskProductBillModel> Details { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public List<WholeUserDefineIndex> UserDefineDetail { get; set; }

        #endregion

        #region 材料明细

        /// <summary>
        /// 生产任务材料详情
        /// </summary>
        public List<WholeSelfMadeTaskMaterialBillModel> Material { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public List<WholeUserDefineIndex> MaterialUserDefineDetail { get; set; }

        #endregion

        #region 工序明细

        /// <summary>
        /// 生产任务工序详单
        /// </summary>
        public List<WholeSelfMadeTaskProcedureBillModel> Procedure { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public List<WholeUserDefineIndex> ProcedureUserDefineDetail { get; set; }

        #endregion
    }
}
