/*
 * Loads and saves price base data bills. LoadBill reads a bill's index row and then its detail
 * rows, and Save runs a sequence of checks before writing the index and then the details. Both
 * methods store a new context in the IDbContext property, build a PriceBaseDataRepository over it,
 * and work inside one transaction. That transaction is committed on success and rolled back on any
 * exception, which is rethrown as a plain Exception carrying only the original message.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using System;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo
{
    public class PriceBaseDataDomainService : IPriceBaseDataDomainService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        private IPriceBaseDataRepository _priceBaseDataRepository;
        public PriceBaseDataDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public PriceBillEntity LoadBill(LoadBillEntity inEntity)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this._priceBaseDataRepository = new PriceBaseDataRepository(this.IDbContext);
                    // A null index means no bill exists for this Promoruleid; the exception is
                    // caught below, the transaction is rolled back, and only the message reaches
                    // the caller.
                    var priceBillEntity = this._priceBaseDataRepository.GetPriceBaseBillIndex(inEntity.Promoruleid);
                    if (priceBillEntity == null)
                    {
                        throw new Exception("当前价格表已被删除");
                    }
                    // Details are read only after the index is found, so a missing bill never
                    // triggers a detail query.
                    priceBillEntity.Details = this._priceBaseDataRepository.GetPriceBaseBillData(inEntity);
                    this.IDbContext.Commit();
                    return priceBillEntity;
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }

        public BillHandleResult Save(PriceBillEntity entity)
        {

            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // The static checks below receive the same context as the repository, so they
                    // run against the connection on which this transaction was opened.
                    this._priceBaseDataRepository = new PriceBaseDataRepository(this.IDbContext);
                    //检查代码
                    PricePublicRepository.CheckAdvancedPriceBillCode(this.IDbContext, entity.Id, entity.Pricedatacode, "Bas_PriceBillIndex");
                    //检查类型
                    BasePublicRepository.CheckSType(this.IDbContext, entity.Sfullnames, entity.Sids); ;

                    //检查明细中是否有重复
                    _priceBaseDataRepository.CheckDetailRepate(entity.Details, entity.Id, Convert.ToBoolean(entity.IsUnitPrice));

                    //进行明细数据检查余的保存操作
                    _priceBaseDataRepository.CheckDetailIsNotExistOrInvald(entity.Details, entity.Id, Convert.ToBoolean(entity.IsUnitPrice));//检查明细信息是否已被删除
                    PricePublicRepository.CheckDetailsPTypeByPriceBaseData(this.IDbContext, entity.Details, "价格基本信息");

                    // Every check above runs first, and any of them throwing skips both writes;
                    // the index is saved before the details inside one transaction, so a failed
                    // detail save rolls the index back too.
                    _priceBaseDataRepository.SavePriceBillIndex(entity);
                    _priceBaseDataRepository.SavePriceBillDetails(entity);
                    this.IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            // Built after the using block, so it is reached only when Commit succeeded; Flag 1
            // selects the audit message, and any other value selects the save message.
            return new BillHandleResult()
            {
                Type = MsgType.WithOk,
                Message = entity.Flag == 1 ? "审核成功！" : "保存成功！"
            };
        }
    }
}
