using TelriDor.DbConnection;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 单据领域服务
    /// </summary>
    public abstract class BillBaseDominService
    {
        protected IDogsAppService dog { get; set; }

        /// <summary>
        /// Subclasses reach the dog service only through the protected dog property.
        /// </summary>
        public BillBaseDominService(IDogsAppService dogServcie)
        {
            dog = dogServcie;
        }
    }
}
