using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// Contract for saving, loading, creating and passing bills through generic DTO mappers. Save
    /// and Pass take input DTOs derived from BillInputDto; NewBill and LoadBill return
    /// caller-chosen result types constrained to reference types implementing the stated
    /// interfaces.
    /// </summary>
    public interface ISubcontractBillManager
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="obj"></param>
        BillResultOutput Save<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        /// <summary>
        /// 保存SaveWithNull单据
        /// </summary>
        /// <param name="obj"></param>
        BillResultOutput SaveWithNull<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        /// <summary>
        /// 加载初始单据
        /// </summary>
        /// <param name="obj"></param>
        TResult NewBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj) where TResult : class, INewBillResponse where Tinput : LoadBillInputDto;

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="obj"></param>
        TResult LoadBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj) where TResult : class, IDto where Tinput : LoadBillInputDto;

        /// <summary>
        /// 保存审核
        /// </summary>
        /// <param name="obj"></param>
        BillResultOutput Pass<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;
    }
}
