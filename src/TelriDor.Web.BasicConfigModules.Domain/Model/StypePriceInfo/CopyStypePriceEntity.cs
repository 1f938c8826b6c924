/*
 * Holds three ints, FSID, TSID and Ntype, each 0 until a caller sets it.
 */
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo
{
    public class CopyStypePriceEntity
    {
        public int FSID { get; set; }
        public int TSID { get; set; }
        public int Ntype { get; set; }


    }
}
