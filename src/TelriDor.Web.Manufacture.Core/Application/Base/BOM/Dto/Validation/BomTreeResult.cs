/*
 * Holds three integer ids, DetailId, ParDetailId and Pid, for a BOM tree result.
 */
namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation
{
    public class BomTreeResult
    {
        public int DetailId { set; get; }

        public int ParDetailId { set; get; }

        public int Pid { set; get; }
    }
}
