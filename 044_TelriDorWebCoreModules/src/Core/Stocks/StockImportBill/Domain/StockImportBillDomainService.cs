using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository.Application;
using TelriDor.Repository.Domain.Bf_Repositories;
using TelriDor.Web.BillPublicService.PublicLogic.SelfWarehouseProcess;
using TelriDor.Web.BillPublicService.PublicLogic.InOutSetoffProcess;
using TelriDor.Web.BillPublicService.PublicLogic.OtherBillRelationProcess;
using TelriDor.Web.BillPublicService.PublicLogic.StockOutInProcess;
using TelriDor.Web.BillPublicService.PublicLogic.BillVaildateProcess;
using TelriDor.Web.BillPublicService.PublicLogic.StaticProcess;
using TelriDor.Web.BillPublicService.PublicLogic.SubDetailProcess;
using TelriDor.Web.CoreModules.Core.Costs.CostDocument.Application;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation;
using TelriDor.Web.Models.BillModels;
using System.Data.Common;
using TelriDor.Localization;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Costs;
using TelriDor.Web.Core.Billings.Biz;
using TelriDor.Web.Models.BaseModels;
using TelriDor.Web.BillPublicService.PublicLogic;
using TelriDor.Web.Core.Billings.Contracts.SerializeStatus;
using TelriDor.Web.CoreModules.Core.Stocks.StockCurrent.Application;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Data.StockBackFill;
using TelriDor.Web.CoreModules.Core.Basics.Batch.Validation;
using TelriDor.Web.Resources.DisplayMember;
using TelriDor.Web.CoreModules.Core.Stocks.StockCurrent.Domain;
using TelriDor.Web.Models.DbModels.VW;
using TelriDor.Localization;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Config;
using TelriDor.Messaging;
using System.Linq.Expressions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    /// <summary>
    /// "进货单据"领域服务   
    /// </summary>
    public class StockImportBillDomainService : IStockImportBillDomainService , ITransientDependency
    {


        #region 字段属性


        /// <summary>
        /// Filled from the global container at construction, so it is set even before the factory
        /// is used.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 数据上下文连接对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 状态机对象
        /// </summary>
        protected StockImportBillEntity StockImportBillEntity { get; set; }

        /// <summary>
        /// 数据访问服务
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 单据基础服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 业务验证器
        /// </summary>
        protected IStockImportBillDomainValidator Validator { get; set; }

        #endregion


        #region 构造函数

        /// <summary>
        /// Only the factory comes in through injection. IDbContext, BaseUtil and Validator stay
        /// null until a save or post sets them up inside a transaction.
        /// </summary>
        public StockImportBillDomainService(
            IDbContextFactory dbContextFacotry
           )
        {
            // Each call is expected to open its own context from this factory, so no connection is
            // held between calls.
            DbContextFacotry = dbContextFacotry;
        }

        #endregion
    }
}
