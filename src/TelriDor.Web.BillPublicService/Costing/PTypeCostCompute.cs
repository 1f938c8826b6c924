/*
 * Is the ICostingMethod registered under the name "PTypeCost", which CostingCompute resolves for
 * Costing code 4. Compute runs an AVECompute pass and then a WeightedCompute pass over the same
 * CostingInput, built from this instance's dependencies. Between the two passes it assigns a new
 * GUID to the shared dealThread._newGUID. It returns only the AVE result.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using Castle.MicroKernel.Registration;

namespace TelriDor.Web.BillPublicService.Costing
{
    /// <summary>
    /// 成本计算
    /// </summary>
    [Galbenia.Dependency.IocServiceNamed("PTypeCost")]
    public class PTypeCostCompute : ICostingMethod, ITransientDependency
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private ILogger Logger { get; set; }
        private readonly ICostingConfig _config;

        /// <summary>
        /// 构造函数
        /// </summary>   
        public PTypeCostCompute(IIocManager iocManager, ICostingConfig config, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            Logger =TelriDor.NullLogger.Instance;

            _config = config;
        }

        public List<BillDetailEntity> Compute(CostingInput costingInput)
        {
            string _connectionString = costingInput.connectionString;
            // Both calculators are created directly here rather than resolved from the container,
            // and they share this object's config, identity and factory.
            AVECompute aveCal = new AVECompute(this._iocManager,this._config, this._userIdentifier, this._dbfactory);
            List<BillDetailEntity> aveList = aveCal.Compute(costingInput);

            // Readers of the static dealThread._newGUID see a new value once the AVE pass finishes
            // and before the weighted pass starts.
            dealThread._newGUID = Guid.NewGuid().ToString();


            WeightedCompute weightedCal = new WeightedCompute(this._iocManager, this._config, this._userIdentifier, this._dbfactory);
            // The weighted pass runs with the same costingInput object the AVE pass just used.
            List<BillDetailEntity> weightedList = weightedCal.Compute(costingInput);

            return aveList;
        }
    }
}
