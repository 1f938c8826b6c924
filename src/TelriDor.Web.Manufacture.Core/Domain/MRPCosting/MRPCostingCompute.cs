using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using Galbenia.Dependency;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting
{
    /// <summary>
    /// 需求计算: the source bills' rows become the level 0 requirement, their available stock is
    /// taken off, the BOM is expanded (MaterialCompute) and the suggestions are built from the
    /// result (GenerateSuggestions); the answer's data is the run bill (MRPIndexEntity)
    /// </summary>
    public class MRPCostingCompute : IMRPCostingCompute, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;

        public MRPCostingCompute(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }

        public ResultOutput Compute(MRPCostingConfig configInput, List<MRPComputeBillEntity> bills)
        {
            int detailid = 1;
            // 提前天数: the material is wanted that many days before the source bill's date
            var rows = (bills ?? new List<MRPComputeBillEntity>()).Select(b => new MRPReportBillEntity
            {
                FromBillnumberID = b.FromBillnumberID, FromBillType = b.FromBillType, FromBillID = b.FromBillID, FromBillCode = b.FromBillCode,
                PID = b.PID, UserCode = b.UserCode, FullName = b.FullName, ItemID = b.ItemID, ItemName = b.ItemName, UID = b.UID, Unit = b.Unit,
                BOMType = b.BOMType, Level = 0, ParDetailID = 0, DetailID = detailid++, Qty = b.RequireQty,
                RequireDate = b.RequireDate.AddDays(-configInput.AheadDay), ComputeBillRequireDate = b.RequireDate
            }).ToList();
            rows = Require(configInput, rows);
            rows = new MaterialCompute(_userIdentifier, _dbfactory).GenerateMaterial(configInput, rows);
            var mrpdto = new MRPIndexEntity
            {
                MRPConfig = configInput,
                ComputeBill = bills,
                ReportBill = rows,
                AdjustBill = rows.Select(r => JsonConvert.DeserializeObject<MRPAdjustBOMEntity>(JsonConvert.SerializeObject(r))).ToList()
            };
            new GenerateSuggestions(_userIdentifier, _dbfactory) { Logger = Logger }.CombineSuggestions(false, configInput, ref mrpdto);
            return new ResultOutput("SUCCESS", string.Empty, mrpdto);
        }

        public ResultOutput ReCompute(MRPCostingConfig configInput, List<AdjustBOMEntity> bills)
        {
            var rows = Require(configInput, (bills ?? new List<AdjustBOMEntity>()).Cast<MRPReportBillEntity>().ToList());
            var mrpdto = new MRPIndexEntity
            {
                MRPConfig = configInput,
                ReportBill = rows,
                AdjustBill = rows.Cast<MRPAdjustBOMEntity>().ToList()
            };
            new GenerateSuggestions(_userIdentifier, _dbfactory) { Logger = Logger }.CombineSuggestions(true, configInput, ref mrpdto);
            return new ResultOutput("SUCCESS", string.Empty, mrpdto);
        }

        /// <summary>
        /// The rows' available stock, shared among the rows of one material, and their net requirement
        /// (gross less available, not below zero), as MaterialCompute works out each BOM level's
        /// </summary>
        private List<MRPReportBillEntity> Require(MRPCostingConfig configInput, List<MRPReportBillEntity> rows)
        {
            var availablecompute = new AvailableStockCompute(_userIdentifier, _dbfactory);
            rows = availablecompute.ComputeAvailableStock(configInput, rows);
            rows = availablecompute.ReComputeAvailableStock(configInput, rows);
            foreach (var p in rows)
            {
                p.RequireQty = p.Qty - p.AvailableQty <= decimal.Zero ? decimal.Zero : p.Qty - p.AvailableQty;
            }
            return rows;
        }
    }
}
