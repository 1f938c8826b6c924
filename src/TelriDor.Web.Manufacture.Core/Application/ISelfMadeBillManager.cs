using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>自制 单据服务 获取单据接口</summary>
    public interface ISelfMadeBillManager
    {
        /// <summary>保存.</summary>
        /// <typeparam name="TDto">The type of the t dto.</typeparam>
        /// <param name="obj">单据缓存转化对象.</param>
        BillResultOutput Save<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        /// <summary>保存.</summary>
        /// <typeparam name="TDto">The type of the t dto.</typeparam>
        /// <param name="obj">单据缓存转化对象.</param>
        BillResultOutput SaveWithNoValidate<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        /// <summary>保存.</summary>
        /// <typeparam name="TDto">The type of the t dto.</typeparam>
        /// <param name="obj">单据缓存转化对象.</param>
        BillResultOutput SaveWithNull<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        /// <summary>获取单据初始化信息.</summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <typeparam name="Tinput">The type of the input.</typeparam>
        /// <param name="obj">单据初始化参数.</param>
        /// <returns>单据输出TResult.</returns>
        TResult NewBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj) where TResult : class, INewBillResponse where Tinput : LoadBillInputDto;

        /// <summary>加载bill.</summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <typeparam name="Tinput">The type of the input.</typeparam>
        /// <param name="obj">初始化参数.</param>
        /// <returns>单据输出TResult.</returns>
        TResult LoadBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj)
        where TResult : class, TelriDor.IDto
        where Tinput : LoadBillInputDto;
    }
}
