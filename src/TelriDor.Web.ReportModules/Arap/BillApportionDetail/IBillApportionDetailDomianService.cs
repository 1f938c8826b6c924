namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail
{
    using TelriDor.Web.ReportModules.Arap.BillApportionDetail.Service;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// 分摊费入账Service
    /// </summary>
    public interface IBillApportionDetailDomianService
    {
        /// <summary>
        /// 保存API
        /// </summary>
        List<BillApportionDetailOutPut> Save(List<BillApportionDetailInput> input);

        /// <summary>
        /// 批量分摊费入账（包含全量）
        /// </summary>
        List<BillApportion> ExecApportionDetailAll(DataTable dt);
    }
}
