/*
 * Contracts for the bill pass step. Settlement providers execute on a PassBillIndexEntity. A
 * factory registered per thread creates list-table managers on a given context. The pass manager
 * saves and passes mapped bill objects, or runs the core Pass on a caller-supplied context.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings.ListTable;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings.PassVch
{
    public interface IBillSettleProvider:IBillBaseServiceManager,ITransientDependency
    {
        bool Execute(PassBillIndexEntity entity);
    }


    public interface IPassVchFactory:IPerThreadDependency
    {
        ITelriDorSession Session { get; }

        /// <summary>
        /// TService must implement IListTableManager, and the manager is bound to the given
        /// context.
        /// </summary>
        IListTableManager CreateListTable<TService>(IDbContext db) where TService:IListTableManager;
    }

    public interface IPassVchManager
    {
        /// <summary>
        /// 保存但不弹出系统通知
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        BillResultOutput SavePass<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;

        BillResultOutput SavePassWithNull<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto;



        /// <summary>
        /// 单据过账的核心代码
        /// 此方法将会被其外的方法调用，只能在这里调用成功后再调用其它函数。
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj);
    }

    public interface ISaveValidator
    {
        bool Execute();
    }
}
