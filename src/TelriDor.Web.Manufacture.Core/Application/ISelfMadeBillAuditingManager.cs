using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 自制 单据服务审核 获取单据等接口
    /// </summary>
    public interface ISelfMadeBillAuditingManager
    {
        /// <summary>审核.</summary>
        /// <typeparam name="TDto">The type of the t dto.</typeparam>
        /// <param name="obj">单据缓存转化对象.</param>
        BillResultOutput Auditing<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        /// <summary>审核（无验证）.</summary>
        /// <typeparam name="TDto">The type of the t dto.</typeparam>
        /// <param name="obj">单据缓存转化对象.</param>
        BillResultOutput AuditingWithNull<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;
    }
}
