using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo
{
    [CreateMapTo(typeof(StypePmPriceBatchEntity))]
    public class StypePmPriceBatchDto
    {
        /// <summary>
        /// 操作人员
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 批量价格设置部门ID为1时，部门ID不传值
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 包含产品多选TypeIDs
        /// </summary>
        public string PtypeidFilter { get; set; }

        /// <summary>
        /// 包含产品多选typeid
        /// </summary>
        public string PtypeFilter { get; set; }

        /// <summary>
        /// 包含平台多选
        /// </summary>
        public string PlatformFilters { get; set; }

        /// <summary>
        /// 修改价格字段
        /// </summary>
        public string DestPriceFiled { get; set; }

        /// <summary>
        /// 来源价格字段
        /// </summary>
        public string SrcPriceFiled { get; set; }

        /// <summary>
        /// 操作类型加 减 乘 除 替换 
        /// </summary>
        public string OperatorStr { get; set; }

        /// <summary>
        /// 设置值 操作类型为替换时不用
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// 小数位数 操作类型为替换时不用
        /// </summary>
        public int RoundDecimals { get; set; }

        /// <summary>
        /// 修改sql
        /// </summary>
        public string UpdateSql { get; set; }

        /// <summary>
        /// 修改为零sql
        /// </summary>
        public string UpdateZeroSql { get; set; }

        /// <summary>
        /// The default of 1 means zero prices are shown unless the caller sets DisplayZero to 0.
        /// </summary>
        private int displayZero = 1;

        /// <summary>
        /// 是否显示为0的单价/成本价 0不显示 1显示
        /// </summary>
        public int DisplayZero
        {
            get
            {
                return displayZero;
            }
            set
            {
                displayZero = value;
            }
        }
    }

    [CreateMapTo(typeof(CopyStypePriceEntity))]
    public class CopyStypePriceDto
    {
        public int FSID { get; set; }

        public int TSID { get; set; }

        public int Ntype { get; set; }
    }

    /// <summary>
    /// TStypeid is a typeid string, while FSID is an integer id.
    /// </summary>
    [CreateMapTo(typeof(CopyPriceToOtherEntity))]
    public class CopyPriceToOtherDto
    {
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 源分支机构编码
        /// </summary>
        public int FSID { get; set; }
        /// <summary>
        /// 目标分支机构编码
        /// </summary>
        public string TStypeid { get; set; }

    }

    public class GetUnitsNameOutput
    {
        /// <summary>
        /// 单位名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 默认单位标识 1==默认单位
        /// </summary>
        public int IsDefaultUnit { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 结果类
        /// </summary>
        /// <param name="unitid">单位ID</param>
        /// <param name="fullname">单位名</param>
        /// <param name="isbaseunitid">是否是默认单位标识 1==默认单位</param>
        /// <param name="message">消息内容</param>
        /// <param name="code">返回代码</param>
        /// <returns></returns>
        public static GetUnitsNameOutput Result(int unitid, string fullname, int isbaseunitid, string message, string code = "")
        {
            // IsDefaultUnit is set to 1 to mark the default unit.
            GetUnitsNameOutput r = new GetUnitsNameOutput
            {
                UnitId = unitid,
                IsDefaultUnit = isbaseunitid,
                FullName = fullname,
                Code = code,
                Message = message
            };

            return r;
        }
    }
}
