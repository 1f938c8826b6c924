using Ac.Model.S3.Enum;
using Ac.Model.S3;
using S3.Sdk.ForAc.Interface;
using Ac.IBusiness.S3Service;

namespace Ac.Business.TypeS.S3Service
{
    /// <summary>
    /// Bi报表备注服务类
    /// </summary>
    public class S3BillShowService : S3BaseService, IS3BillShowService
    {
        /// <summary>
        /// 字段展示接口
        /// </summary>
        private readonly ICommonService billService;

        /// <summary>
        /// 构造方法
        /// </summary>
        public S3BillShowService()
        {
            // Register returns null when ICommonService cannot be resolved, leaving the field
            // null.
            this.billService = this.Register<ICommonService>();
        }
    }
}
