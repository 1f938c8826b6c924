using S3.Sdk.ForAc.Interface;

namespace Ac.Business.TypeS.S3Service
{
    /// <summary>
    /// S3报表服务
    /// </summary>
    public class S3BillService : S3BaseService
    {
        /// <summary>
        /// 资产服务接口
        /// </summary>
        private readonly IFixedAssetsService billService;

        /// <summary>
        /// 构造方法
        /// </summary>
        public S3BillService()
        {
            // Register returns null if resolving fails, so the field may be null.
            this.billService = this.Register<IFixedAssetsService>();
        }
    }
}
