/*
 * Reads and writes product master data in Bas_PType and its side tables, through stored procedures
 * and parameterized SQL on the context supplied to the base repository. Insert gets the new id
 * back from Gp_InsertP and stores it on the entity. The later savers read entity.Id or take a pid
 * argument, so they reach the right rows only once that id is set. CheckUnitDetailsMatch,
 * CheckEntryCodesRepeated and CheckStock issue no writes and report problems by throwing
 * MessageException, so running them before the savers stops a bad save before anything is written.
 * Several savers replace a product's rows by deleting them and then inserting the new set, and the
 * base-unit methods act only when OldBasUnitId differs from BaseUnitId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype
{
    /// <summary>
    /// Methods here take their key from either entity.Id or an explicit pid argument, and both must
    /// name the same PID when a caller runs several of them for one save. Apart from GetAll, every
    /// call made here on _dbContext passes _dbContext.Transaction, so those statements run inside
    /// whatever transaction the context currently holds. CheckStock's cross-product lookup is the
    /// exception, because it uses a context of its own.
    /// </summary>
    public class PtypeRepository : RepositoryBase<TB_Bas_Ptype>, IPtypeRepository, ITransientDependency
    {
        /// <summary>
        /// The injected context is handed to RepositoryBase. The _dbContext used throughout this
        /// class comes from there, since the class declares no field of its own.
        /// </summary>
        public PtypeRepository(IDbContext dbContext)
            : base(dbContext)
        {
        }

        /// <summary>
        /// Only DeleteEntity instances are handled; anything else is ignored without error. The
        /// table name is forced to Bas_PType.
        /// </summary>
        public override void Delete(IEntity entity)
        {
            var entry = entity as DeleteEntity;
            if (entry != null)
            {
                // Assigned just before base.Delete, so the base works on Bas_PType whatever Table
                // value the caller put on the entity.
                entry.Table = "Bas_PType";
                base.Delete(entry);
            }
        }

        /// <summary>
        /// Products without a row in Bas_PType_Assist are excluded by the inner join. Both tables
        /// supply a DataVersion column.
        /// </summary>
        public override IQueryable<TB_Bas_Ptype> GetAll()
        {
            // PID comes back under the alias Id, so it fills the entity's Id, which is the value
            // Update later sends as @ID. No transaction is passed here, unlike the other queries
            // in this class. p.deleted is selected but not filtered on, so rows come back whatever
            // their deleted value.
            return _dbContext.Query<TB_Bas_Ptype>(@"SELECT   p.PID as Id ,
            p.typeId,
            p.ParId,
            p.Level,
            p.sonnum,
            p.soncount,
            p.UserCode,
            p.FullName,
            p.Name,
            p.Standard,
            p.Type,
            p.UsefulLifeDay,
            p.deleted,
            p.EntryCode,
            p.IsMultipleEntryCode,
            p.IfSerial,
            p.SerialCount,
            p.PyCode,
            p.ValidDays,
            p.ShowOrder,
            p.BuyTax,
            p.SaleTax,
            p.PCID,
            p.ITID,
            p.BID,
            p.ItemTypeid,
            p.FloatUID,
            p.SaleUnitId,
            p.BuyUnitId,
            p.StockUnitId,
            p.BaseUnitId,
            p.IfUseEntryCode,
            p.IfUseGoodsNum,
            p.StopBuy,
            p.IsService,
            p.Iscombinationproduct,
            p.IsScaleWeight,
            p.ScaleWeightType,
            p.WithPic,
            p.CostingMethod,
            p.CreateDate,
            p.DataVersion,
            p.TurnoverDays,
            pa.ProducingArea,
            pa.Comment,
            pa.Weight,
            pa.Volume,
            pa.Integral,
            P.BrandID,
            P.IsOutBuy,
            P.IsSelfMade,
            P.IsSubcontract,
            P.BuyPeriod,
            P.ProductionPeriod,
            P.SubcontractPeriod,
            P.SubcontractTax,
            P.WorkBID,
            P.FixedCostPrice,
            pa.DataVersion
                FROM     dbo.Bas_PType p
            INNER JOIN dbo.Bas_PType_Assist pa ON pa.PID = p.PID; ").AsQueryable();
        }

        public override int Insert(TB_Bas_Ptype entity)
        {
            // A fresh parameter set is built for each call. The @ID output entry added at the end
            // is read back from this same object after Execute.
            var parameter = new SqlDbParameters();
            parameter.Add("@ItemTypeID", entity.ItemTypeId);
            // True only when the product-level entry under key "-1" holds more than one barcode; a
            // missing dictionary, key or value gives false.
            parameter.Add("@IsMultipleEntryCode", (entity.EntryCodes != null
                                                   && entity.EntryCodes.ContainsKey("-1")
                                                   && entity.EntryCodes["-1"] != null
                                                   && entity.EntryCodes["-1"].Codes.Count > 1));
            // @ParId is sent on insert only. Update passes no @ParId, so a later Update does not
            // send a parent value.
            parameter.Add("@ParId", entity.Parid);
            parameter.Add("@UserCode", entity.UserCode);
            parameter.Add("@FullName", entity.FullName);
            // Text columns are sent as empty strings rather than null.
            parameter.Add("@PyCode", entity.PyCode.AsEmptyIfNull());
            parameter.Add("@Name", entity.Name.AsEmptyIfNull());//Name
            parameter.Add("@Standard", entity.Standard.AsEmptyIfNull());//Standard
            parameter.Add("@Type", entity.Type.AsEmptyIfNull());//Type
            parameter.Add("@Area", entity.ProducingArea.AsEmptyIfNull());//Area
            parameter.Add("@UsefulLifeDay", entity.Usefullifeday);//UsefulLifeDay
            parameter.Add("@Comment", entity.Comment.AsEmptyIfNull());//Comment
            parameter.Add("@IfSerial", entity.IfSerial);//IfSerial
            parameter.Add("@SerialCount", entity.Serialcount);//SerialCount
            parameter.Add("@ValidDays", entity.Validdays);//ValidDays;
            // @Bid is filled from entity.Bid, and @BrandID further down from entity.BrandID. They
            // are two separate properties and both are sent, so setting one does not fill the
            // other.
            parameter.Add("@Bid", entity.Bid);//BrandID;
            parameter.Add("@integral", entity.Integral);//Integral;
            parameter.Add("@baseUnitid", entity.BaseUnitId);//BaseUnitID
            parameter.Add("@StockUnitId", entity.StockUnitId);//StockUnitId
            parameter.Add("@BuyUnitId", entity.BuyUnitId);//BuyUnitId
            parameter.Add("@SaleUnitId", entity.SaleUnitId);//SaleUnitId
            // ProduceUnitId is always sent as an empty string.
            parameter.Add("@ProduceUnitId", string.Empty);//ProduceUnitId
            parameter.Add("@IfUseEntryCode", entity.IfUseEntryCode);//IfUseEntryCode;
            parameter.Add("@isservice", entity.IsService);//isservice;
            // @ShowOrder, @ImportType and @Maker are sent on insert only; Update passes none of
            // them.
            parameter.Add("@ShowOrder", entity.ShowOrder);//ShowOrder
            parameter.Add("@BuyTax", entity.buytax);//buytax
            parameter.Add("@SaleTax", entity.saletax);//saletax
            parameter.Add("@PCID", entity.PCID);//PCID
            parameter.Add("@ITID", entity.ITID);//ITID
            parameter.Add("@iscombinationproduct", entity.IsCombinationProduct);//iscombinationproduct
            parameter.Add("@IsScaleWeight", entity.IsScaleweight);//IsScaleWeight
            parameter.Add("@ScaleWeightType", entity.ScaleWeightType);//ScaleWeightType
            parameter.Add("@Weight", entity.Weight);//Weight
            parameter.Add("@volume", entity.Volume);//volume
            parameter.Add("@WithPic", entity.WithPic);//withpic
            // EntryCode null is sent as "" on insert; Update passes it through unchanged.
            parameter.Add("@EntryCode", (entity.EntryCode == null) ? "" : entity.EntryCode);//EntryCode
            parameter.Add("@FloatUID", entity.FloatUID);//FloatUID
            parameter.Add("@IfUseGoodsNum", entity.IfUseGoodsNum);//IfUseGoodsNum
            parameter.Add("@ImportType", entity.ImportType);//importType
            parameter.Add("@TurnoverDays", entity.TurnoverDays);
            parameter.Add("@BrandID", entity.BrandID);
            parameter.Add("@CostingMethod", entity.CostingMethod);
            parameter.Add("@IsOutBuy", entity.IsOutBuy);
            parameter.Add("@IsSelfMade", entity.IsSelfMade);
            parameter.Add("@IsSubcontract", entity.IsSubcontract);
            parameter.Add("@BuyPeriod", entity.BuyPeriod);
            parameter.Add("@ProductionPeriod", entity.ProductionPeriod);
            parameter.Add("@SubcontractPeriod", entity.SubcontractPeriod);
            parameter.Add("@SubcontractTax", entity.SubcontractTax);
            parameter.Add("@WorkBID", entity.WorkBID);
            parameter.Add("@FixedCostPrice", entity.FixedCostPrice);
            parameter.Add("@SubcontractPrice", entity.SubcontractPrice);
            parameter.Add("@WID", entity.WID);
            parameter.Add("@StockTypeid", entity.StockTypeid);
            parameter.Add("@GainItemid", entity.GainItemid);
            parameter.Add("@CostItemid", entity.CostItemid);
            parameter.Add("@PQType", entity.PQType);
            parameter.Add("@PQRatio", entity.PQRatio);
            parameter.Add("@Maker", entity.Maker);
            // The stored procedure returns the new product id through this output parameter; it is
            // copied onto the entity and returned so later saves can key off it.
            parameter.Add("@ID", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            // When the context holds a transaction, the new row becomes part of it. A later
            // failure that rolls that transaction back also removes the product this call created.
            _dbContext.Execute("Gp_InsertP", parameter, _dbContext.Transaction, null, CommandType.StoredProcedure);

            // Read after Execute has run, which is when the procedure's output value has been
            // filled in.
            entity.Id = parameter.Get<int>("@ID");

            // The same value is now on entity.Id, which SaveDefaultStock, SaveEntryCodes,
            // SaveImanges and the other dto-based savers read as the product key.
            return entity.Id;
        }

        /// <summary>
        /// Sends all units in one table-valued parameter; column names and order here must match
        /// the table type expected by Gp_InsertUnitConvertSet.
        /// </summary>
        public void SaveUnit(List<PTypeUnitEntity> units, int pid, TB_Bas_Ptype entity)
        {
            var parameters = new SqlDbParameters();
            // Columns are added by name only, so each one has the DataTable default type, string,
            // and the values set below are stored in that type.
            var dt = new DataTable();
            dt.Columns.Add("UnitId");
            dt.Columns.Add("IsMultipleEntryCode");
            dt.Columns.Add("oldunitid");
            dt.Columns.Add("RateType");

            dt.Columns.Add("UnitRate");
            dt.Columns.Add("IsBaseUnitId");
            dt.Columns.Add("EntryCode");
            dt.Columns.Add("IsUse");
            dt.Columns.Add("MinBuyQty");
            dt.Columns.Add("PreBuyPrice1");
            dt.Columns.Add("PreBuyPrice2");
            dt.Columns.Add("PreBuyPrice3");
            dt.Columns.Add("PreBuyPrice4");
            dt.Columns.Add("PreBuyPrice5");
            dt.Columns.Add("PreSalePrice1");
            dt.Columns.Add("PreSalePrice2");
            dt.Columns.Add("PreSalePrice3");
            dt.Columns.Add("PreSalePrice4");
            dt.Columns.Add("PreSalePrice5");
            dt.Columns.Add("PreSalePrice6");
            dt.Columns.Add("PreSalePrice7");
            dt.Columns.Add("PreSalePrice8");
            dt.Columns.Add("PreSalePrice9");
            dt.Columns.Add("PreSalePrice10");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("TopSalePrice");
            dt.Columns.Add("LowSalePrice");
            dt.Columns.Add("ReferCostPrice");
            dt.Columns.Add("TopBuyPrice");

            // Adds one row per unit, in list order. An empty list still calls the procedure, with
            // an empty table. A null list throws at the foreach, before any parameter is added.
            foreach (var unit in units)
            {
                // NewRow only gives a row shaped like this table. The row joins the table when
                // Rows.Add is called at the end of the loop body.
                var unitRow = dt.NewRow();
                unitRow["UnitId"] = unit.UId;
                // Per-unit barcode lists are keyed by the unit id as text; more than one barcode
                // for that unit marks the row as multi-barcode.
                unitRow["IsMultipleEntryCode"] = (entity.EntryCodes != null &&
                                                  entity.EntryCodes.ContainsKey(unit.UId.ToString()) &&
                                                  entity.EntryCodes[unit.UId.ToString()] != null &&
                                                  entity.EntryCodes[unit.UId.ToString()].Codes.Count > 1);
                // Units without a previous id are sent as -1.
                unitRow["oldunitid"] = unit.OldUnitid ?? -1;
                unitRow["RateType"] = unit.RateType;

                unitRow["UnitRate"] = unit.UnitRate;
                // IsBaseUnitId and IsUse are written as 1 or 0, while IsMultipleEntryCode above is
                // assigned as a bool value.
                unitRow["IsBaseUnitId"] = unit.IsBaseUnitId ? 1 : 0;
                unitRow["EntryCode"] = unit.EntryCode.AsEmptyIfNull();
                unitRow["IsUse"] = unit.IsUse ? 1 : 0;

                unitRow["MinBuyQty"] = unit.MinBuyQty;
                unitRow["PreBuyPrice1"] = unit.PreBuyPrice1;
                unitRow["PreBuyPrice2"] = unit.PreBuyPrice2;
                unitRow["PreBuyPrice3"] = unit.PreBuyPrice3;
                unitRow["PreBuyPrice4"] = unit.PreBuyPrice4;
                unitRow["PreBuyPrice5"] = unit.PreBuyPrice5;

                unitRow["PreSalePrice1"] = unit.PreSalePrice1;
                unitRow["PreSalePrice2"] = unit.PreSalePrice2;
                unitRow["PreSalePrice3"] = unit.PreSalePrice3;
                unitRow["PreSalePrice4"] = unit.PreSalePrice4;
                unitRow["PreSalePrice5"] = unit.PreSalePrice5;

                unitRow["PreSalePrice6"] = unit.PreSalePrice6;
                unitRow["PreSalePrice7"] = unit.PreSalePrice7;
                unitRow["PreSalePrice8"] = unit.PreSalePrice8;
                unitRow["PreSalePrice9"] = unit.PreSalePrice9;
                unitRow["PreSalePrice10"] = unit.PreSalePrice10;

                unitRow["RetailPrice"] = unit.RetailPrice;

                unitRow["TopSalePrice"] = unit.TopSalePrice;
                unitRow["LowSalePrice"] = unit.LowSalePrice;
                unitRow["ReferCostPrice"] = unit.ReferCostPrice;
                unitRow["TopBuyPrice"] = unit.TopBuyPrice;

                dt.Rows.Add(unitRow);
            }
            try
            {
                // The pid argument, not entity.Id, keys the unit rows. It must therefore be the id
                // of the product being saved, for a new product the value Insert returned.
                parameters.Add("@PID", pid);
                parameters.Add("@items", dt);
                _dbContext.Execute("Gp_InsertUnitConvertSet", parameters, _dbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // Wraps any failure with a unit-conversion message and the original text; the
                // original exception and its stack are not kept.
                throw new Exception("保存多单位换算失败！" + ex.Message);
            }
        }

        public override void Update(TB_Bas_Ptype entity)
        {
            SqlDbParameters parameter = new SqlDbParameters();

            // @ID is an input here and holds the PID of the row to change, whereas Insert declares
            // @ID as an output.
            parameter.Add("@ID", entity.Id);
            parameter.Add("@ItemTypeID", entity.ItemTypeId);
            // As in Insert, a missing dictionary, key or value under "-1" gives false.
            parameter.Add("@IsMultipleEntryCode", (entity.EntryCodes != null
                                                   && entity.EntryCodes.ContainsKey("-1")
                                                   && entity.EntryCodes["-1"] != null
                                                   && entity.EntryCodes["-1"].Codes.Count > 1));
            parameter.Add("@UserCode", entity.UserCode);
            parameter.Add("@FullName", entity.FullName);
            parameter.Add("@PyCode", entity.PyCode.AsEmptyIfNull());
            parameter.Add("@Name", entity.Name.AsEmptyIfNull());//Name
            parameter.Add("@Standard", entity.Standard.AsEmptyIfNull());//Standard
            parameter.Add("@Type", entity.Type.AsEmptyIfNull());//Type
            parameter.Add("@Area", entity.ProducingArea.AsEmptyIfNull());//Area
            parameter.Add("@UsefulLifeDay", entity.Usefullifeday);//UsefulLifeDay
            parameter.Add("@Comment", entity.Comment.AsEmptyIfNull());//Comment
            parameter.Add("@IfSerial", entity.IfSerial);//IfSerial
            parameter.Add("@SerialCount", entity.Serialcount);//SerialCount
            parameter.Add("@ValidDays", entity.Validdays);//ValidDays;
            parameter.Add("@Bid", entity.Bid);//BrandID;
            parameter.Add("@integral", entity.Integral);//Integral;
            parameter.Add("@baseUnitid", entity.BaseUnitId);//BaseUnitID
            parameter.Add("@StockUnitId", entity.StockUnitId);//StockUnitId
            parameter.Add("@BuyUnitId", entity.BuyUnitId);//BuyUnitId
            parameter.Add("@SaleUnitId", entity.SaleUnitId);//SaleUnitId
            parameter.Add("@ProduceUnitId", string.Empty);//ProduceUnitId
            parameter.Add("@IfUseEntryCode", entity.IfUseEntryCode);//IfUseEntryCode;
            parameter.Add("@isservice", entity.IsService);//isservice;
            parameter.Add("@BuyTax", entity.buytax);//buytax
            parameter.Add("@SaleTax", entity.saletax);//saletax
            parameter.Add("@PCID", entity.PCID);//PCID
            parameter.Add("@ITID", entity.ITID);//ITID
            parameter.Add("@iscombinationproduct", entity.IsCombinationProduct);//iscombinationproduct
            parameter.Add("@IsScaleWeight", entity.IsScaleweight);
            parameter.Add("@ScaleWeightType", entity.ScaleWeightType);
            parameter.Add("@Weight", entity.Weight);//Weight
            parameter.Add("@volume", entity.Volume);//volume
            parameter.Add("@WithPic", entity.WithPic);//withpic
            parameter.Add("@EntryCode", entity.EntryCode);//EntryCode
            parameter.Add("@FloatUID", entity.FloatUID);//FloatUID
            parameter.Add("@IfUseGoodsNum", entity.IfUseGoodsNum);//IfUseGoodsNum
            parameter.Add("@CostingMethod", entity.CostingMethod);
            parameter.Add("@TurnoverDays", entity.TurnoverDays);
            parameter.Add("@BrandID", entity.BrandID);
            parameter.Add("@IsOutBuy", entity.IsOutBuy);
            parameter.Add("@IsSelfMade", entity.IsSelfMade);
            parameter.Add("@IsSubcontract", entity.IsSubcontract);
            parameter.Add("@BuyPeriod", entity.BuyPeriod);
            parameter.Add("@ProductionPeriod", entity.ProductionPeriod);
            parameter.Add("@SubcontractPeriod", entity.SubcontractPeriod);
            parameter.Add("@SubcontractTax", entity.SubcontractTax);
            parameter.Add("@WorkBID", entity.WorkBID);
            parameter.Add("@FixedCostPrice", entity.FixedCostPrice);
            parameter.Add("@SubcontractPrice", entity.SubcontractPrice);
            parameter.Add("@WID", entity.WID);
            parameter.Add("@StockTypeid", entity.StockTypeid);
            parameter.Add("@GainItemid", entity.GainItemid);
            parameter.Add("@CostItemid", entity.CostItemid);
            parameter.Add("@PQType", entity.PQType);
            parameter.Add("@PQRatio", entity.PQRatio);
            // Update also records the logged-in operator, the reviser and the client IP for the
            // stored procedure.
            parameter.Add("@operatoreid", SessionManager.EID);
            parameter.Add("@Reviser", entity.Reviser);
            parameter.Add("@ip", GetIP());

            _dbContext.Execute("Gp_UpdateP", parameter, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Validates the unit set locally first, then lets Web_UnitIdIsExists check the ids in the
        /// database; any failure from either propagates unchanged.
        /// </summary>
        public void CheckUnitExists(TB_Bas_Ptype dto)
        {
            try
            {
                // Runs first so a malformed unit list fails on the local rules without a database
                // call. Once it returns, dto.Units is known to be non-null and non-empty, so
                // reading its Count below cannot fail.
                CheckUnitDetailsMatch(dto);

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BaseUnitId", dto.BaseUnitId);
                parameters.Add("@BuyUnitId", dto.BuyUnitId);
                parameters.Add("@SaleUnitId", dto.SaleUnitId);
                parameters.Add("@StockUnitId", dto.StockUnitId);
                // Tells the procedure whether the product has a single unit (1) or several (0).
                parameters.Add("@One", (dto.Units.Count == 1 ? 1 : 0));

                // The return value of Execute is not read, so this procedure can only signal a
                // problem by raising an error.
                _dbContext.Execute("Web_UnitIdIsExists", parameters, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rules: the list must be non-empty; base, purchase, sale and stock units must each appear
        /// with RateType 0. The float unit is required only when some RateType 1 unit with a
        /// positive id exists.
        /// </summary>
        private void CheckUnitDetailsMatch(TB_Bas_Ptype entity)
        {
            // The ids are copied into locals that the predicates below close over.
            int baseUnitId = entity.BaseUnitId;
            int floatUnitID = entity.FloatUID;
            int buyUnitId = entity.BuyUnitId;
            int saleUnitId = entity.SaleUnitId;
            int stockUnitId = entity.StockUnitId;

            // Null and empty lists share one message. Count cannot be negative, so <= 0 behaves
            // the same as == 0.
            if (entity.Units == null || entity.Units.Count <= 0)
            {
                throw new MessageException("商品单位列表不能为空");
            }

            // Checks run in the order base, float, purchase, sale, stock, and the first that fails
            // decides the message the caller sees. Worked case: units {3 type 0, 5 type 1} with
            // BaseUnitId 5 fail here, because unit 5 is present but not with RateType 0.
            if (!entity.Units.Exists(match => match.UId == baseUnitId && match.RateType == 0))
            {
                throw new MessageException("商品单位保存时异常，商品基本计量单位在列表中不存在!");
            }

            // Example: units {3 type 0, 7 type 1} with FloatUID 9 fails; FloatUID 7 passes. With
            // no positive-id RateType 1 unit, FloatUID is ignored.
            if (entity.Units.Exists(ext => ext.RateType == 1 && ext.UId > 0) && !entity.Units.Exists(match => match.UId == floatUnitID && match.RateType == 1))
            {
                throw new MessageException("商品单位保存时异常，商品浮动计量单位在列表中不存在!");
            }

            // Example: with units {3 type 0, 5 type 1}, BuyUnitId 3 passes and BuyUnitId 5 fails,
            // by the same rule as the base unit.
            if (!entity.Units.Exists(match => match.UId == buyUnitId && match.RateType == 0))
            {
                throw new MessageException("商品单位保存时异常，商品采购默认单位在列表中不存在!");
            }

            // SaleUnitId follows the same rule. A value of 0 fails unless a unit with UId 0 and
            // RateType 0 is in the list.
            if (!entity.Units.Exists(match => match.UId == saleUnitId && match.RateType == 0))
            {
                throw new MessageException("商品单位保存时异常，商品销售默认单位在列表中不存在!");
            }

            // Passing this last check means all four RateType 0 ids were found, and the float id
            // too wherever it is required.
            if (!entity.Units.Exists(match => match.UId == stockUnitId && match.RateType == 0))
            {
                throw new MessageException("商品单位保存时异常，商品存货默认单位在列表中不存在!");
            }
        }

        /// <summary>
        /// Each non-empty barcode is checked against every other product; the first hit aborts the
        /// save. The message names the other product and mentions units when its hit row's UId is
        /// not -1 (-1 marks a product-level barcode).
        /// </summary>
        public void CheckEntryCodesRepeated(int pid, Dictionary<string, MultCodeEntity> entryCodes)
        {
            // A.PID <> @PID leaves out this product's own rows, so re-saving its existing barcodes
            // does not match itself. TOP 1 means only the first other product found is reported.
            var sql = @"SELECT TOP 1 B.FullName as pfullname,A.UId as UnitId FROM dbo.Bas_PType_EntryCode A
                                         INNER JOIN dbo.Bas_PType B ON A.PID=B.PID WHERE A.EntryCode=@entrycode AND A.PID <>@PID";
            // The dictionary itself must not be null, since Where is called on it directly.
            // Entries whose value or code list is null or empty are skipped before any query runs.
            foreach (var item in entryCodes.Where(item => item.Value != null && item.Value.Codes != null && item.Value.Codes.Count != 0))
            {
                // Runs one query per barcode. Two entries with three codes each cost up to six
                // round trips, and fewer if one matches early and throws.
                foreach (string entyCode in item.Value.Codes)
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@entrycode", entyCode);
                    parameters.Add("@PID", pid);
                    // FirstOrDefault yields null when no other product holds the code, and the
                    // loop moves on to the next one.
                    var result = _dbContext.Query<PTypeEntryCodeEntity>(sql, parameters, _dbContext.Transaction).FirstOrDefault();
                    if (result != null)
                    {
                        throw new MessageException(string.Format("您所录入的多条码【{0}】与商品【{1}】{2}多条码重复，不能保存，请确认后再试！", entyCode, result.PfullName, result.UnitId != -1 ? "多单位处的" : ""));
                    }
                }
            }
        }

        /// <summary>
        /// Checks only apply when barcodes are enabled for the product: first pairwise within this
        /// product's units (case-insensitive, blanks ignored), then against other products.
        /// </summary>
        public void CheckStock(TB_Bas_Ptype dto)
        {
            // With IfUseEntryCode false nothing is checked at all, including the cross-product
            // lookup below.
            if (dto.IfUseEntryCode)
            {
                // Compares every unordered pair once. Because j starts after i, 4 units give 6
                // comparisons and no unit is compared with itself. dto.Units must not be null when
                // barcodes are enabled.
                for (int i = 0; i < dto.Units.Count; i++)
                {
                    for (int j = i + 1; j < dto.Units.Count; j++)
                    {
                        // A pair where either unit has no barcode is skipped.
                        if (dto.Units[i].EntryCode == null || dto.Units[j].EntryCode == null)
                        {
                            continue;
                        }
                        // Only unit i's code is tested for empty. That is enough, because a
                        // non-empty code cannot equal an empty one. Example: "ab12" and "AB12"
                        // collide after ToUpper and abort the save, while "" and "" are passed
                        // over.
                        if (!(dto.Units[i].EntryCode.ToUpper().Equals("")) && dto.Units[i].EntryCode.ToUpper().Equals(dto.Units[j].EntryCode.ToUpper()))
                        {
                            throw new MessageException(string.Format("您所录入的多条码重复，请确认后保存"));
                        }
                    }
                }

                // The cross-product lookup runs on a fresh context from the factory, outside the
                // current transaction.
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // With EqualEntryCode set, barcodes shared with other products are allowed and
                    // this lookup is skipped.
                    if (!UserConfigSetting.EqualEntryCode)
                    {
                        // Matching here is case-insensitive via LOWER on both sides, unlike
                        // CheckEntryCodesRepeated which compares as stored.
                        string sql =
                            "SELECT TOP 1 B.FullName,A.UId FROM dbo.Bas_PType_EntryCode A INNER JOIN dbo.Bas_PType B ON A.PID=B.PID WHERE Lower(A.EntryCode)=LOWER(@entrycode) AND A.PID <> @PID ";
                        // Runs one lookup per unit, in list order. The first hit throws and ends
                        // the check, so later units are not looked up.
                        foreach (var row in dto.Units)
                        {
                            SqlDbParameters parameter = new SqlDbParameters();

                            parameter.Add("@entrycode", row.EntryCode);
                            // As in CheckEntryCodesRepeated, the product's own rows are left out
                            // through dto.Id.
                            parameter.Add("@PID", dto.Id);//PID
                            // The null check below is what tells "no other product holds this
                            // code" apart from a match.
                            IHashObject result = context.SelectFirstRow(sql, parameter);
                            if (result != null)
                            {
                                throw new MessageException(string.Format("您所录入的多条码【{0}】与商品【{1}】{2}多条码重复，不能保存，请确认后再试！",
                                                                         row.EntryCode,
                                                                         result.GetValue<string>("fullname"),
                                                                         result.GetValue<int>("uid") != -1 ? "多单位处的" : ""));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is written when the entity is null or every field is empty; UD1-10 and UD31-50
        /// count as empty only when null, UD11-30 also when "".
        /// </summary>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int pid)
        {
            // A null entity writes nothing and leaves any existing row for the pid as it is.
            if (customValueEntity == null)
            {
                return;
            }
            #region 判断是否有一步录入的值

            // Worked case: UD11 = "" with everything else null counts as empty, and nothing is
            // inserted. UD1 = "" with everything else null counts as filled, so a row is inserted
            // with UD1 empty.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null &&
                customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null &&
                customValueEntity.UD9 == null && customValueEntity.UD10 == null && (customValueEntity.UD11 == null || customValueEntity.UD11 == "") &&
                (customValueEntity.UD12 == null || customValueEntity.UD12 == "") &&
                (customValueEntity.UD13 == null || customValueEntity.UD13 == "") && (customValueEntity.UD14 == null || customValueEntity.UD14 == "") &&
                (customValueEntity.UD15 == null || customValueEntity.UD15 == "") && (customValueEntity.UD16 == null || customValueEntity.UD16 == "") &&
                (customValueEntity.UD17 == null || customValueEntity.UD17 == "") && (customValueEntity.UD18 == null || customValueEntity.UD18 == "") &&
                (customValueEntity.UD19 == null || customValueEntity.UD19 == "") && (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
                (customValueEntity.UD21 == null || customValueEntity.UD21 == "") && (customValueEntity.UD22 == null || customValueEntity.UD22 == "") &&
                (customValueEntity.UD23 == null || customValueEntity.UD23 == "") && (customValueEntity.UD24 == null || customValueEntity.UD24 == "") &&
                (customValueEntity.UD25 == null || customValueEntity.UD25 == "") && (customValueEntity.UD26 == null || customValueEntity.UD26 == "") &&
                (customValueEntity.UD27 == null || customValueEntity.UD27 == "") && (customValueEntity.UD28 == null || customValueEntity.UD28 == "") &&
                (customValueEntity.UD29 == null || customValueEntity.UD29 == "") && (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&

                customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null &&
                customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null &&
                customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null &&
                customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null &&
                customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null &&
                customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null &&
                customValueEntity.UD49 == null && customValueEntity.UD50 == null)
            {
                return;
            }

            #endregion

            SqlDbParameters parameters = new SqlDbParameters();
            // UD1-30 are sent as "" when null; UD31-50 are passed as they are, null included.
            parameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            parameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            parameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            parameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            parameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            parameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            parameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            parameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            parameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            parameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);

            parameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            parameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            parameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            parameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            parameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            parameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            parameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            parameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            parameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            parameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);

            parameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            parameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            parameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            parameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            parameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            parameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            parameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            parameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            parameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            parameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            parameters.Add("@ud31", customValueEntity.UD31);
            parameters.Add("@ud32", customValueEntity.UD32);
            parameters.Add("@ud33", customValueEntity.UD33);
            parameters.Add("@ud34", customValueEntity.UD34);
            parameters.Add("@ud35", customValueEntity.UD35);
            parameters.Add("@ud36", customValueEntity.UD36);
            parameters.Add("@ud37", customValueEntity.UD37);
            parameters.Add("@ud38", customValueEntity.UD38);
            parameters.Add("@ud39", customValueEntity.UD39);
            parameters.Add("@ud40", customValueEntity.UD40);
            parameters.Add("@ud41", customValueEntity.UD41);
            parameters.Add("@ud42", customValueEntity.UD42);
            parameters.Add("@ud43", customValueEntity.UD43);
            parameters.Add("@ud44", customValueEntity.UD44);
            parameters.Add("@ud45", customValueEntity.UD45);
            parameters.Add("@ud46", customValueEntity.UD46);
            parameters.Add("@ud47", customValueEntity.UD47);
            parameters.Add("@ud48", customValueEntity.UD48);
            parameters.Add("@ud49", customValueEntity.UD49);
            parameters.Add("@ud50", customValueEntity.UD50);

            // @id carries the pid argument and fills the PID column of the new row.
            parameters.Add("@id", pid);
            // Plain insert with no existence check, so calling it for a PID that already has a row
            // adds a second one or fails on a key; UpdateCustomValue handles existing rows.
            _dbContext.Execute(@"  insert into Bas_Ptype_UserDefine(PID,UD1 ,
               UD2 ,
               UD3 ,
               UD4 ,
               UD5 ,
               UD6 ,
               UD7 ,
               UD8 ,
               UD9 ,
               UD10 ,
               UD11 ,
               UD12 ,
               UD13 ,
               UD14 ,
               UD15 ,
               UD16 ,
               UD17 ,
               UD18 ,
               UD19 ,
               UD20 ,
               UD21 ,
               UD22 ,
               UD23 ,
               UD24 ,
               UD25 ,
               UD26 ,
               UD27 ,
               UD28 ,
               UD29 ,
               UD30 ,
               UD31 ,
               UD32 ,
               UD33 ,
               UD34 ,
               UD35 ,
               UD36 ,
               UD37 ,
               UD38 ,
               UD39 ,
               UD40 ,
               UD41 ,
               UD42 ,
               UD43 ,
               UD44 ,
               UD45 ,
               UD46 ,
               UD47 ,
               UD48 ,
               UD49 ,
               UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,
            @ud17,
            @ud18,
            @ud19,
            @ud20,
            @ud21,
            @ud22,
            @ud23,
            @ud24,
            @ud25,
            @ud26,
            @ud27,
            @ud28,
            @ud29,
            @ud30,
            @ud31,
            @ud32,
            @ud33,
            @ud34,
            @ud35,
            @ud36,
            @ud37,
            @ud38,
            @ud39,
            @ud40,
            @ud41,
            @ud42,
            @ud43,
            @ud44,
            @ud45,
            @ud46,
            @ud47,
            @ud48,
            @ud49,
            @ud50)", parameters, _dbContext.Transaction);
        }

        /// <summary>
        /// Replace-all: the product's auxiliary units are deleted first, so an empty list clears
        /// them; a null list throws after the delete.
        /// </summary>
        public void SaveAssistUnit(List<PTypeAssistUnitEntity> assistUnit, int pid)
        {
            // The delete and the inserts below both use the name @PID, but each statement gets its
            // own parameter object.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PID", pid);
            _dbContext.Execute("DELETE FROM Bas_PType_AuxiliaryUnits WHERE PID=@PID", parameters, _dbContext.Transaction);
            if (assistUnit.Count == 0)
            {
                return;
            }
            // Runs one INSERT per item, in list order. The list is not de-duplicated, so two items
            // with the same UId are both sent.
            foreach (PTypeAssistUnitEntity item in assistUnit)
            {
                SqlDbParameters parm = new SqlDbParameters();
                parm.Add("@PID", pid);
                parm.Add("@UnitId", item.UId);
                parm.Add("@UnitRate", item.UnitRate);
                _dbContext.Execute("INSERT INTO Bas_PType_AuxiliaryUnits(PID,Uid,UnitRate) VALUES(@PID,@UnitId,@UnitRate)", parm, _dbContext.Transaction);
            }
        }

        /// <summary>
        /// Replace-all for default warehouses; entries with no or non-positive Kid are dropped
        /// silently.
        /// </summary>
        public void SaveDefaultStock(TB_Bas_Ptype dto)
        {
            // Keyed by dto.Id, so the product must already have its id; for a new product that is
            // the one Insert set.
            SqlDbParameters Upparam = new SqlDbParameters();
            Upparam.Add("@PID", dto.Id);
            _dbContext.Execute(@"DELETE FROM Bas_PType_DefaultStock WHERE PID=@PID", Upparam, _dbContext.Transaction);
            if (dto.Stocks == null || dto.Stocks.Count == 0)
            {
                return;
            }
            // Worked case: Kid values null, 0 and 4 give one insert, for the entry with Kid 4.
            foreach (var item in dto.Stocks.Where(item => item.Kid != null && item.Kid > 0))
            {
                // A cargo id of -1 or null is stored as an empty value instead.
                if (item.CargoId == -1 || item.CargoId == null)
                {
                    SqlDbParameters parm1 = new SqlDbParameters();
                    parm1.Add("@PID", dto.Id);
                    parm1.Add("@SID", item.Sid);
                    parm1.Add("@KID", item.Kid);
                    parm1.Add("@CargoId", "");
                    _dbContext.Execute(
                        "INSERT INTO Bas_PType_DefaultStock(PID,SID,KID,CargoID) VALUES(@PID,@SID,@KID,@CargoID)",
                        parm1, _dbContext.Transaction);
                    // continue skips the general insert below, so this entry is not written a
                    // second time.
                    continue;
                }
                // Reached only for entries whose CargoId is neither -1 nor null. This branch sends
                // the same INSERT text, with the real CargoId value.
                SqlDbParameters parm = new SqlDbParameters();
                parm.Add("@PID", dto.Id);
                parm.Add("@SID", item.Sid);
                parm.Add("@KID", item.Kid);
                parm.Add("@CargoId", item.CargoId);
                _dbContext.Execute("INSERT INTO Bas_PType_DefaultStock(PID,SID,KID,CargoID) VALUES(@PID,@SID,@KID,@CargoID)", parm, _dbContext.Transaction);
            }
        }

        /// <summary>
        /// Replace-all: existing barcodes are deleted even when barcodes are disabled or none are
        /// supplied, so turning the feature off clears them.
        /// </summary>
        public void SaveEntryCodes(TB_Bas_Ptype dto)
        {
            // Parameters are passed as an anonymous object here rather than SqlDbParameters, and
            // its PID property supplies @PID.
            _dbContext.Execute(@"DELETE FROM Bas_PType_EntryCode WHERE PID=@PID", new { PID = dto.Id }, _dbContext.Transaction);
            if (!dto.IfUseEntryCode
                || dto.EntryCodes == null
                || dto.EntryCodes.Count == 0)
            {
                return;
            }
            // Entries with a null or empty code list are skipped. After the delete above, such a
            // key therefore leaves no barcode rows behind for its unit.
            foreach (var item in dto.EntryCodes.Where(item => item.Value != null && item.Value.Codes != null && item.Value.Codes.Count != 0))
            {
                // A key that matches no unit id (such as "-1") stores the barcode at product level
                // with UId -1 and not as base unit.
                PTypeUnitEntity unit = dto.Units.FirstOrDefault(x => x.UId.ToString() == item.Key);
                // Cannot be true here because the filter above already excludes null lists.
                if (item.Value.Codes == null)
                {
                    return;
                }
                foreach (string entryCode in item.Value.Codes)
                {
                    // Null codes are skipped. An empty string is not null, so it is stored like
                    // any other code.
                    if (entryCode != null)
                    {
                        SqlDbParameters parm = new SqlDbParameters();
                        parm.Add("@PID", dto.Id);
                        parm.Add("@EntryCode", entryCode);
                        // Worked case: key "5" matching unit 5, which is the base unit, stores UId
                        // 5 and IsBaseUnitID true.
                        parm.Add("@UnitId", (unit != null ? unit.UId : -1));
                        parm.Add("@IsBaseUnitID", (unit != null ? unit.IsBaseUnitId : false));
                        // A barcode is marked default only when it equals the entry's DefaultCode
                        // exactly.
                        parm.Add("@IsDefaultEntryCode", (entryCode == item.Value.DefaultCode));

                        _dbContext.Execute(@"INSERT INTO
                        Bas_PType_EntryCode(PID,EntryCode,UId,IsBaseUnitID,IsDefaultEntryCode)
                        VALUES(@PID,@EntryCode,@UnitId,@IsBaseUnitID,@IsDefaultEntryCode)", parm, _dbContext.Transaction);
                    }
                }
            }
        }

        /// <summary>
        ///     保存图片设置
        /// </summary>
        /// <param name="entity"></param>
        public void SaveImanges(TB_Bas_Ptype entity)
        {
            // Picture rows whose PID equals the Imgrandom value are moved to entity.Id. WithPic is
            // set to 1 only when at least one row moved, and is not reset when none did.
            if (_dbContext.Execute(
                "UPDATE dbo.Bas_PType_Picture SET PID = @pid WHERE  PID = @Imgrandom", new
                {
                    pid = entity.Id,
                    Imgrandom = entity.Imgrandom
                }, _dbContext.Transaction) > 0)
            {

                _dbContext.Execute(
                        "UPDATE Bas_PType SET WithPic=1 WHERE PID=@PID", new { PID = entity.Id }, _dbContext.Transaction);
            }

            var sql = "SELECT COUNT(*) FROM Bas_PType_Picture WHERE PID=@PID AND  IsDefault=1 ";
            // Counted after the re-keying above so freshly attached pictures are included; a
            // product with no pictures at all gets 0 here and the update below touches no row.
            int defaultCount = _dbContext.ExecuteScalar<int>(sql, new { PID = entity.Id }, _dbContext.Transaction);
            if (defaultCount == 0)
            {
                // Picks the picture with the lowest _ID for this PID and marks it as default, so
                // at most one row changes.
                _dbContext.Execute(
                        @"UPDATE Bas_PType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_PType_Picture WHERE PID = @PID  ORDER BY _ID)",
                        new
                        {
                            PID = entity.Id
                        }, _dbContext.Transaction);    //没有默认图的情况下,取第一个
            }
        }

        /// <summary>
        /// The pid argument keys all three statements. The withfile recompute runs last, so it sees
        /// the attachments just re-keyed in the same transaction.
        /// </summary>
        public void SaveFiles(string guid, int pid)
        {
            // Attachments are matched by baseguid but their log rows by fileguid, both with the
            // same guid value; withfile is then recomputed from Bas_AttachFiles with basetype 1,
            // so it becomes 0 when none remain.
            _dbContext.Execute(@"UPDATE Bas_AttachFiles SET baseid=@pid WHERE baseguid=@guid", new { pid = pid, guid = guid }, _dbContext.Transaction);
            _dbContext.Execute(@"UPDATE Bas_AttachFiles_LOG SET baseid=@pid WHERE fileguid=@guid", new { pid = pid, guid = guid }, _dbContext.Transaction);
            _dbContext.Execute(@"update Bas_PType Set withfile=isnull((select top 1 1 from Bas_AttachFiles where baseid=Bas_PType.pid and basetype=1),0) where pid=@pid", new { pid = pid }, _dbContext.Transaction);
        }

        /// <summary>
        /// Same emptiness rule as InsertCustomValue, but all-empty input deletes the product's row
        /// instead of leaving it.
        /// </summary>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int pid)
        {
            // A null entity writes nothing, and unlike all-empty input it does not delete the
            // stored row.
            if (customValueEntity == null)
            {
                return;
            }
            #region 判断是否有一步录入的值

            // Worked case: UD5 = "x" with everything else null keeps and upserts the row. All UD
            // fields null, or only UD11 to UD30 set to "", deletes the row for this pid.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null &&
                customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null &&
                customValueEntity.UD9 == null && customValueEntity.UD10 == null && (customValueEntity.UD11 == null || customValueEntity.UD11 == "") &&
                (customValueEntity.UD12 == null || customValueEntity.UD12 == "") &&
                (customValueEntity.UD13 == null || customValueEntity.UD13 == "") && (customValueEntity.UD14 == null || customValueEntity.UD14 == "") &&
                (customValueEntity.UD15 == null || customValueEntity.UD15 == "") && (customValueEntity.UD16 == null || customValueEntity.UD16 == "") &&
                (customValueEntity.UD17 == null || customValueEntity.UD17 == "") && (customValueEntity.UD18 == null || customValueEntity.UD18 == "") &&
                (customValueEntity.UD19 == null || customValueEntity.UD19 == "") && (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
                (customValueEntity.UD21 == null || customValueEntity.UD21 == "") && (customValueEntity.UD22 == null || customValueEntity.UD22 == "") &&
                (customValueEntity.UD23 == null || customValueEntity.UD23 == "") && (customValueEntity.UD24 == null || customValueEntity.UD24 == "") &&
                (customValueEntity.UD25 == null || customValueEntity.UD25 == "") && (customValueEntity.UD26 == null || customValueEntity.UD26 == "") &&
                (customValueEntity.UD27 == null || customValueEntity.UD27 == "") && (customValueEntity.UD28 == null || customValueEntity.UD28 == "") &&
                (customValueEntity.UD29 == null || customValueEntity.UD29 == "") && (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&

                customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null &&
                customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null &&
                customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null &&
                customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null &&
                customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null &&
                customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null &&
                customValueEntity.UD49 == null && customValueEntity.UD50 == null)
            {
                SqlDbParameters parametersdel = new SqlDbParameters();
                parametersdel.Add("@pid", pid);
                _dbContext.Execute("delete Bas_Ptype_UserDefine where PID=@pid", parametersdel, _dbContext.Transaction);
                return;
            }

            #endregion

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            parameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            parameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            parameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            parameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            parameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            parameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            parameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            parameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            parameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);

            parameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            parameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            parameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            parameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            parameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            parameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            parameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            parameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            parameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            parameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);

            parameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            parameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            parameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            parameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            parameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            parameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            parameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            parameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            parameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            parameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            parameters.Add("@ud31", customValueEntity.UD31);
            parameters.Add("@ud32", customValueEntity.UD32);
            parameters.Add("@ud33", customValueEntity.UD33);
            parameters.Add("@ud34", customValueEntity.UD34);
            parameters.Add("@ud35", customValueEntity.UD35);
            parameters.Add("@ud36", customValueEntity.UD36);
            parameters.Add("@ud37", customValueEntity.UD37);
            parameters.Add("@ud38", customValueEntity.UD38);
            parameters.Add("@ud39", customValueEntity.UD39);
            parameters.Add("@ud40", customValueEntity.UD40);
            parameters.Add("@ud41", customValueEntity.UD41);
            parameters.Add("@ud42", customValueEntity.UD42);
            parameters.Add("@ud43", customValueEntity.UD43);
            parameters.Add("@ud44", customValueEntity.UD44);
            parameters.Add("@ud45", customValueEntity.UD45);
            parameters.Add("@ud46", customValueEntity.UD46);
            parameters.Add("@ud47", customValueEntity.UD47);
            parameters.Add("@ud48", customValueEntity.UD48);
            parameters.Add("@ud49", customValueEntity.UD49);
            parameters.Add("@ud50", customValueEntity.UD50);

            // Same @id convention as InsertCustomValue: the pid argument keys both the update's
            // WHERE and the insert's PID.
            parameters.Add("@id", pid);
            // Upserts in one batch: updates the row for this PID if one exists, otherwise inserts
            // it.
            _dbContext.Execute(@"if exists(select 1 from Bas_Ptype_UserDefine where pid=@id)
                   begin
                        update Bas_Ptype_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18, ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,
                        ud23=@ud23,ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33, ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,
                        ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43,ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,ud48=@ud48, ud49=@ud49,ud50=@ud50 where Pid=@id
                   end
                   else begin
                   insert into Bas_Ptype_UserDefine(PID,UD1 ,
               UD2 ,
               UD3 ,
               UD4 ,
               UD5 ,
               UD6 ,
               UD7 ,
               UD8 ,
               UD9 ,
               UD10 ,
               UD11 ,
               UD12 ,
               UD13 ,
               UD14 ,
               UD15 ,
               UD16 ,
               UD17 ,
               UD18 ,
               UD19 ,
               UD20 ,
               UD21 ,
               UD22 ,
               UD23 ,
               UD24 ,
               UD25 ,
               UD26 ,
               UD27 ,
               UD28 ,
               UD29 ,
               UD30 ,
               UD31 ,
               UD32 ,
               UD33 ,
               UD34 ,
               UD35 ,
               UD36 ,
               UD37 ,
               UD38 ,
               UD39 ,
               UD40 ,
               UD41 ,
               UD42 ,
               UD43 ,
               UD44 ,
               UD45 ,
               UD46 ,
               UD47 ,
               UD48 ,
               UD49 ,
               UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,
            @ud17,
            @ud18,
            @ud19,
            @ud20,
            @ud21,
            @ud22,
            @ud23,
            @ud24,
            @ud25,
            @ud26,
            @ud27,
            @ud28,
            @ud29,
            @ud30,
            @ud31,
            @ud32,
            @ud33,
            @ud34,
            @ud35,
            @ud36,
            @ud37,
            @ud38,
            @ud39,
            @ud40,
            @ud41,
            @ud42,
            @ud43,
            @ud44,
            @ud45,
            @ud46,
            @ud47,
            @ud48,
            @ud49,
            @ud50) end", parameters, _dbContext.Transaction);
        }


        /// <summary>
        /// Writes one Bas_PType_GrossProfitRate row per RateType 0 unit, with one column per entry
        /// of PresetpriceTable. entry.PresetpriceTable and entry.Units are both enumerated without
        /// a null check, so both must be set.
        /// </summary>
        public void SavePresetPrice(TB_Bas_Ptype entry, bool isAdd = true)
        {
            if (!isAdd)
            {
                // On edit the existing rows are removed first so the insert below replaces them;
                // on add nothing is deleted and duplicates are not checked.
                _dbContext.Execute(@"delete Bas_PType_GrossProfitRate where pid=@pid", new { pid = entry.Id }, _dbContext.Transaction);
            }
            // Builds one multi-row INSERT: columns are PID, UID and every preset field; one VALUES
            // tuple per unit with RateType 0. Example: fields A,B and units 3,5 give
            // "(@pid,@3UID,@3A,@3B),(@pid,@5UID,@5A,@5B)".
            string sql = @"insert into Bas_PType_GrossProfitRate(PID,UID,";
            SqlDbParameters parameters;
            // An empty PresetpriceTable leaves the column list ending in "UID,", which Trim(',')
            // below removes, giving just PID and UID.
            foreach (var item in entry.PresetpriceTable)
            {
                // Field names are concatenated straight into the SQL text, so each one must
                // consist of word characters only; anything else aborts before any SQL is built.
                if (!Regex.IsMatch(Convert.ToString(item["field"]), @"^\w*$"))
                {
                    throw new MessageException("预设价格字段名无效");
                }
                // Field names are appended in PresetpriceTable order. The VALUES tuples below
                // repeat that order, which keeps each value under its column.
                sql += item["field"] + ",";
            }
            // Example: fields A and B give "insert into Bas_PType_GrossProfitRate(PID,UID,A,B)
            // values".
            sql = sql.Trim(',') + ") values";
            parameters = new SqlDbParameters();
            // @pid is added once and shared by every tuple.
            parameters.Add("@pid", entry.Id);
            // Units with any other RateType get no row.
            foreach (var detail in entry.Units.Where(t => t.RateType == 0))
            {
                // Parameter names are prefixed with the unit id so the same field for different
                // units gets distinct names.
                sql += "(@pid,@" + detail.UId + "UID";
                // Example: unit 3 adds @3UID holding the value 3.
                parameters.Add("@" + detail.UId + "UID", detail.UId);
                foreach (var preset in entry.PresetpriceTable)
                {
                    // Worked case: unit 3, field A and a preset entry whose "3profit" key is 0.25
                    // append ",@3A" here and bind @3A to 0.25. Each preset entry must be a
                    // Dictionary<string, object> at run time, or the cast below throws.
                    sql += ",@" + detail.UId + preset["field"];
                    // The value for a unit comes from the preset entry's "<uid>profit" key; when
                    // that key is absent the parameter is bound as null.
                    parameters.Add("@" + detail.UId + preset["field"],
                                   ((Dictionary<string, object>)preset).Keys.Contains(detail.UId + "profit") ? preset[detail.UId + "profit"] : null);
                }
                // The comma left after the last tuple is removed by the Trim further down.
                sql += "),";
            }
            // If no unit has RateType 0 the statement ends in "values" with no tuples and the
            // execute fails.
            sql = sql.Trim(',');
            _dbContext.Execute(sql, parameters, _dbContext.Transaction);
        }

        /// <summary>
        /// 修改基本计量单位
        /// </summary>
        public void SaveBasUnitChange(TB_Bas_Ptype dto)
        {
            SqlDbParameters parms = new SqlDbParameters();
            // No change of base unit means nothing to log and no price history to move.
            if (dto.OldBasUnitId == dto.BaseUnitId)
            {
                return;
            }
            int olduid = dto.OldBasUnitId;
            // Repeats the guard just above, so it never returns on its own; changing one without
            // the other has no effect on behaviour.
            if(olduid == dto.BaseUnitId){
                return;
            }
            // The log row pairs the new base unit @UID with @OldUid for this PID.
            parms.Add("@PID", dto.Id);
            parms.Add("@UID", dto.BaseUnitId);
            parms.Add("@OldUid", olduid);
            // The time comes from the server's local clock, formatted as text. SaveBasicUnitData
            // and SaveUnitTranslateRates use the same format.
            parms.Add("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            parms.Add("@UpdateEid", SessionManager.EID);
            // Logs the change together with the old unit's name taken from Bas_PType_Unit; if no
            // unit row has UId @OldUid the select yields nothing and no log row is written.
            _dbContext.Execute(@"      INSERT INTO dbo.Bas_PType_BasUnitChange
                                                       (
                                                            PID,
                                                            UID,
                                                            OldUid,
                                                            OldUname,
                                                            UpdateDate,
                                                            UpdateEid
                                                        )
                                                  select @PID,@UID,@OldUid,fullname,@UpdateDate,@UpdateEid from Bas_PType_Unit where UId=@OldUid",
                                parms, _dbContext.Transaction, commandType: CommandType.Text);
            // A separate parameter set serves the eight price-track statements and the final flag
            // update, which use the names @OldUID and @NewUID rather than the log's names.
            SqlDbParameters sqlparams = new SqlDbParameters();
            sqlparams.Add("@PID", dto.Id);
            sqlparams.Add("@OldUID", olduid);
            sqlparams.Add("@NewUID", dto.BaseUnitId);
            // Re-points every sale/buy/order price-track table from the old base unit to the new
            // one for this product; each table is handled separately with the same parameters.
            var sql = @"if exists (select * from Bas_PriceTrack_All_Sale where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_All_Sale set UID=@NewUID where PID=@PID and UID=@OldUID";
            // Worked case: OldBasUnitId 3 and BaseUnitId 5 turn this PID's rows with UID 3 into
            // UID 5. Rows for other products or other units are untouched.
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);
            sql = @"if exists (select * from Bas_PriceTrack_Sale where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_Sale set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);

            sql = @"if exists (select * from Bas_PriceTrack_All_Buy where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_All_Buy set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);
            sql = @"if exists (select * from Bas_PriceTrack_buy where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_buy set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);

            sql = @"if exists (select * from Bas_PriceTrack_All_SaleOrder where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_All_SaleOrder set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);
            sql = @"if exists (select * from Bas_PriceTrack_SaleOrder where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_SaleOrder set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);
            sql = @"if exists (select * from Bas_PriceTrack_All_buyOrder where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_All_buyOrder set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);
            sql = @"if exists (select * from Bas_PriceTrack_buyOrder where PID=@PID and UID=@OldUID)
	update Bas_PriceTrack_buyOrder set UID=@NewUID where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);

            // Only clears the base-unit flag on the old unit's price rows; no row is flagged for
            // the new unit here.
            sql = @"if exists (select * from Bas_PType_STypePrice where PID=@PID and UID=@OldUID and IsBaseUnitID=1)
	update Bas_PType_STypePrice set IsBaseUnitID=0 where PID=@PID and UID=@OldUID";
            _dbContext.Execute(sql, sqlparams, _dbContext.Transaction);
        }

        /// <summary>
        /// Unlike SaveBasUnitChange, the work here is left to GP_ModifyBaseUnit, which gets the
        /// same old and new unit pair.
        /// </summary>
        public void UpdAllTBaseUnit(TB_Bas_Ptype dto)
        {
            // The stored procedure is called only when the base unit actually changed; it receives
            // the operator and client IP for its own records.
            if (dto.OldBasUnitId != dto.BaseUnitId)
            {
                SqlDbParameters parm = new SqlDbParameters();
                parm.Add("@pid", dto.Id);
                parm.Add("@olduid", dto.OldBasUnitId);
                parm.Add("@uid", dto.BaseUnitId);
                parm.Add("@operatorid", SessionManager.EID);
                parm.Add("@ip", GetIP());
                _dbContext.ExecuteNonQueryProcedure("GP_ModifyBaseUnit", parm, _dbContext.Transaction);
            }
        }

        /// <summary>
        /// Used by Update, UpdAllTBaseUnit and BatchModify to pass a client address to their
        /// procedures.
        /// </summary>
        private string GetIP()
        {
            // Outside a web request (e.g. background work) there is no client address, so an empty
            // string is passed on.
            if (HttpContext.Current == null)
                return string.Empty;
            var request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;
            // Forwarded header first, then REMOTE_ADDR, then UserHostAddress; the first non-empty
            // one is used.
            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
                result = request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(result))
                result = request.UserHostAddress;
            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";//任意IP地址的匹配模式
            if (!string.IsNullOrEmpty(result) && Regex.IsMatch(result, pattern))
                return result;
            // Any value that is empty or fails the pattern falls back to loopback. Callers
            // therefore always get either a dotted IPv4 string or, from the early returns, an
            // empty string.
            return "127.0.0.1";
        }

        /// <summary>
        /// Writes a Bas_PType_BasUnitChange row for dto.Id with its current base unit. Nothing is
        /// checked or deleted first, so each call adds another row.
        /// </summary>
        public void SaveBasicUnitData(TB_Bas_Ptype dto)
        {
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@PID", dto.Id);
            parms.Add("@UID", dto.BaseUnitId);
            // Records the initial base unit of a product with old unit 0 and an empty old name,
            // unlike SaveBasUnitChange which looks up the old name.
            parms.Add("@OldUid", 0);
            parms.Add("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            parms.Add("@UpdateEid", SessionManager.EID);
            // A SELECT with no FROM yields exactly one row, so this inserts one log row per call.
            _dbContext.Execute(@"      INSERT INTO dbo.Bas_PType_BasUnitChange
                                                       (
                                                            PID,
                                                            UID,
                                                            OldUid,
                                                            OldUname,
                                                            UpdateDate,
                                                            UpdateEid
                                                        )
                                                  select @PID,@UID,@OldUid,'',@UpdateDate,@UpdateEid ",
                                parms, _dbContext.Transaction, commandType: CommandType.Text);
        }

        /// <summary>
        /// Worked case: stored UId 5 with rate 12 and incoming unit 5 with rate 10 write one row,
        /// with UnitRateFirst 12 and UnitRateSecond 10. The comparison uses whatever
        /// Bas_PType_Price holds when this is called, so the result depends on whether new rates
        /// were already written there.
        /// </summary>
        public void SaveUnitTranslateRates(TB_Bas_Ptype dto)
        {
            // Compares stored rates against the incoming units and writes one Bas_PType_ChangeRate
            // row per unit whose rate differs; a stored null rate counts as 0.
            DataTable dt = _dbContext.QueryDataTable(@"SELECT UId,isnull(UnitRate,0) as UnitRate FROM Bas_PType_Price WHERE PID=@PID ", new { PID = dto.Id }, _dbContext.Transaction, commandType: CommandType.Text);
            // Stops when the query yields no table. An empty table just runs the loop zero times.
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // UId and UnitRate come back as objects and are converted inside each comparison.
                var UId = dt.Rows[i]["UId"];
                var UnitRate = dt.Rows[i]["UnitRate"];
                // Units with no stored row are never logged, and an unchanged rate yields no row.
                var unit = dto.Units.FirstOrDefault(n => n.UId == Convert.ToInt32(UId) &&
                    n.UnitRate != Convert.ToDecimal(UnitRate));
                if (unit != null)
                {
                    SqlDbParameters parms = new SqlDbParameters();
                   // Same lookup as just above, so omodel is the same unit and is never null here.
                   var omodel = dto.Units.FirstOrDefault(n => n.UId == Convert.ToInt32(UId) &&
                                  n.UnitRate != Convert.ToDecimal(UnitRate));
                    parms.Add("@UnitId", UId);
                    parms.Add("@PID", dto.Id);
                    parms.Add("@UnitRateFirst", UnitRate);
                    parms.Add("@UnitRateSecond", omodel.UnitRate);
                    parms.Add("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    parms.Add("@UpdateEid", SessionManager.EID);
                    _dbContext.Execute(@"      INSERT INTO dbo.Bas_PType_ChangeRate
                                                       (
                                                            PID,
                                                            UId,
                                                            UnitRateFirst,
                                                            UnitRateSecond,
                                                            UpdateDate,
                                                            UpdateEid
                                                        )
                                                  VALUES (@PID,@UnitId,@UnitRateFirst,@UnitRateSecond,@UpdateDate,@UpdateEid) ",
                                       parms, _dbContext.Transaction, commandType: CommandType.Text);
                }
            }
        }

        public bool IsUsedUnitId(int id, object unitid)
        {
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@strPTypeId", id);
            parm.Add("@intIfUsed", 0, DbType.Int32, ParameterDirection.Output);
            _dbContext.Execute("Gp_IsUsedProduct", parm, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            // Any output other than exactly 1 counts as not used; the unitid argument plays no
            // part in the check.
            if (parm.Get<int>("@intIfUsed") != 1)
            {
                return false;
            }
            return true;
        }

        public override void StopOrStart(IEntity entity)
        {
            // Same pattern as Delete: other entity types are ignored, and the table is forced to
            // Bas_PType.
            var entry = entity as StartOrStopEntity;
            if (entry != null)
            {
                entry.Table = "Bas_PType";
                base.StopOrStart(entry);
            }
        }

        /// <summary>
        /// The three batch starters share one shape: the procedure works on the category given by
        /// Typeid and reports the candidate count and the changed count through output parameters.
        /// </summary>
        public IDictionary<string, int> BatchStartGoodsNumber(TB_Bas_Ptype entity)
        {
            SqlDbParameters parms = new SqlDbParameters();
            var resultDic = new Dictionary<string, int>();
            // entity.Typeid is the only field read from the entity; the operator comes from the
            // session.
            parms.Add("@parid", entity.Typeid);
            parms.Add("@OperatorID", SessionManager.EID);
            parms.Add("@allcount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parms.Add("@resultcount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            _dbContext.Execute("GP_BatchSetGoodsNumBer", parms, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            // The dictionary keys drop the @ prefix, so callers read "allcount" and "resultcount".
            resultDic.Add("allcount", parms.Get<int>("@allcount"));
            resultDic.Add("resultcount", parms.Get<int>("@resultcount"));
            return resultDic;
        }

        public IDictionary<string, int> BatchStartEntryCode(TB_Bas_Ptype entity)
        {
            SqlDbParameters parms = new SqlDbParameters();
            IDictionary<string, int> resutDict = new Dictionary<string, int>();
            parms.Add("@parid", entity.Typeid);
            parms.Add("@OperatorID", SessionManager.EID);
            parms.Add("@allcount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parms.Add("@resultcount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            try
            {
                _dbContext.Execute("GP_BatchSetEntryCode", parms, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // Rethrowing this way resets the stack trace to this line.
                throw ex;
            }
            resutDict.Add("allcount", parms.Get<int>("@allcount"));
            resutDict.Add("resultcount", parms.Get<int>("@resultcount"));
            return resutDict;
        }

        /// <summary>
        /// Same shape as BatchStartGoodsNumber; only the procedure name, GP_BatchSetSetSerial,
        /// differs.
        /// </summary>
        public IDictionary<string, int> BatchStartForceSerial(TB_Bas_Ptype entity)
        {
            SqlDbParameters parms = new SqlDbParameters();
            var resultDic = new Dictionary<string, int>();
            parms.Add("@parid", entity.Typeid);
            parms.Add("@OperatorID", SessionManager.EID);
            parms.Add("@allcount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            parms.Add("@resultcount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            _dbContext.Execute("GP_BatchSetSetSerial", parms, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            resultDic.Add("allcount", parms.Get<int>("@allcount"));
            resultDic.Add("resultcount", parms.Get<int>("@resultcount"));
            return resultDic;
        }

        //批量基本单位业务单据修改
        public void BatchModifyBillBaseUnit(int eid, string ip)
        {
            // The operator and address come from the arguments here, not from SessionManager.EID
            // and GetIP as in UpdAllTBaseUnit.
            SqlDbParameters parms = new SqlDbParameters();

            parms.Add("@operatorid", eid);
            parms.Add("@ip", ip);
            _dbContext.ExecuteNonQueryProcedure("GP_BatchModifyBaseUnit", parms, _dbContext.Transaction);
        }

        /// <summary>
        /// Unit rows are built with the same columns as SaveUnit, but with fixed values: not
        /// multi-barcode, old id -1, not base unit, in use.
        /// </summary>
        public void BatchModify(BatchModifyEntity batchModifyEntity)
        {
            // Null text settings are sent as empty strings through AsEmptyIfNull, while numeric
            // and flag settings pass as they are.
            SqlDbParameters parms = new SqlDbParameters();
            var dt = new DataTable();
            dt.Columns.Add("UnitId");
            dt.Columns.Add("IsMultipleEntryCode");
            dt.Columns.Add("oldunitid");
            dt.Columns.Add("RateType");
            dt.Columns.Add("UnitRate");
            dt.Columns.Add("IsBaseUnitId");
            dt.Columns.Add("EntryCode");
            dt.Columns.Add("IsUse");
            dt.Columns.Add("MinBuyQty");
            dt.Columns.Add("PreBuyPrice1");
            dt.Columns.Add("PreBuyPrice2");
            dt.Columns.Add("PreBuyPrice3");
            dt.Columns.Add("PreBuyPrice4");
            dt.Columns.Add("PreBuyPrice5");
            dt.Columns.Add("PreSalePrice1");
            dt.Columns.Add("PreSalePrice2");
            dt.Columns.Add("PreSalePrice3");
            dt.Columns.Add("PreSalePrice4");
            dt.Columns.Add("PreSalePrice5");
            dt.Columns.Add("PreSalePrice6");
            dt.Columns.Add("PreSalePrice7");
            dt.Columns.Add("PreSalePrice8");
            dt.Columns.Add("PreSalePrice9");
            dt.Columns.Add("PreSalePrice10");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("TopSalePrice");
            dt.Columns.Add("LowSalePrice");
            dt.Columns.Add("ReferCostPrice");
            dt.Columns.Add("TopBuyPrice");
            // Adds one row per unit, so batchModifyEntity.Units must not be null.
            foreach (var unit in batchModifyEntity.Units)
            {
                var unitRow = dt.NewRow();
                unitRow["UnitId"] = unit.UId;
                unitRow["IsMultipleEntryCode"] = false;
                unitRow["oldunitid"] = -1;
                unitRow["RateType"] = unit.RateType;
                unitRow["UnitRate"] = unit.UnitRate;
                unitRow["IsBaseUnitId"] = 0;
                unitRow["EntryCode"] = unit.EntryCode.AsEmptyIfNull();
                unitRow["IsUse"] = 1;

                unitRow["MinBuyQty"] = unit.MinBuyQty;
                unitRow["PreBuyPrice1"] = unit.PreBuyPrice1;
                unitRow["PreBuyPrice2"] = unit.PreBuyPrice2;
                unitRow["PreBuyPrice3"] = unit.PreBuyPrice3;
                unitRow["PreBuyPrice4"] = unit.PreBuyPrice4;
                unitRow["PreBuyPrice5"] = unit.PreBuyPrice5;

                unitRow["PreSalePrice1"] = unit.PreSalePrice1;
                unitRow["PreSalePrice2"] = unit.PreSalePrice2;
                unitRow["PreSalePrice3"] = unit.PreSalePrice3;
                unitRow["PreSalePrice4"] = unit.PreSalePrice4;
                unitRow["PreSalePrice5"] = unit.PreSalePrice5;

                unitRow["PreSalePrice6"] = unit.PreSalePrice6;
                unitRow["PreSalePrice7"] = unit.PreSalePrice7;
                unitRow["PreSalePrice8"] = unit.PreSalePrice8;
                unitRow["PreSalePrice9"] = unit.PreSalePrice9;
                unitRow["PreSalePrice10"] = unit.PreSalePrice10;

                unitRow["RetailPrice"] = unit.RetailPrice;

                unitRow["TopSalePrice"] = unit.TopSalePrice;
                unitRow["LowSalePrice"] = unit.LowSalePrice;
                unitRow["ReferCostPrice"] = unit.ReferCostPrice;
                unitRow["TopBuyPrice"] = unit.TopBuyPrice;

                dt.Rows.Add(unitRow);
            }
            parms.Add("@FieldName", batchModifyEntity.FieldName);
            parms.Add("@FieldValue", batchModifyEntity.FieldValue);
            parms.Add("@FieldText", batchModifyEntity.FieldText);
            // A missing Sid is sent as 2.
            parms.Add("@SID", batchModifyEntity.Sid ?? 2);
            // IsPrefix and ShowPath are sent as 1 or 0, while StopBuy, StopUse, IsEncode, IsBrand
            // and IsCategory pass through unchanged.
            parms.Add("@IsPrefix", (batchModifyEntity.IsPrefix ? 1 : 0));
            parms.Add("@OperateID", SessionManager.EID);
            parms.Add("@UserCode", batchModifyEntity.UserCode.AsEmptyIfNull());
            parms.Add("@FullName", batchModifyEntity.FullName.AsEmptyIfNull());
            parms.Add("@parentname", batchModifyEntity.ParentName.AsEmptyIfNull());
            parms.Add("@entrycode", batchModifyEntity.EntryCode.AsEmptyIfNull());
            parms.Add("@ParID", batchModifyEntity.ParId.AsEmptyIfNull());
            parms.Add("@standard", batchModifyEntity.Standard.AsEmptyIfNull());
            parms.Add("@type", batchModifyEntity.Type.AsEmptyIfNull());
            parms.Add("@name", batchModifyEntity.Name.AsEmptyIfNull());
            parms.Add("@pycode", batchModifyEntity.PyCode.AsEmptyIfNull());
            parms.Add("@VpathVisible", (batchModifyEntity.ShowPath ? 1 : 0));
            parms.Add("@StopBuy", batchModifyEntity.StopBuy);
            parms.Add("@StopUse", batchModifyEntity.StopUse);
            parms.Add("@Area", batchModifyEntity.Area.AsEmptyIfNull());
            parms.Add("@strModi", batchModifyEntity.strModi);
            parms.Add("@typeid", batchModifyEntity.Typeid);
            parms.Add("@BrandTypeidS", batchModifyEntity.BrandTypeid.AsEmptyIfNull());
            parms.Add("@BtypeIDs", batchModifyEntity.Btypeid.AsEmptyIfNull());
            parms.Add("@CategoryTypes", batchModifyEntity.PcTypeid.AsEmptyIfNull());
            parms.Add("@IsEncode", batchModifyEntity.IsEncode);
            parms.Add("@IsBrand", batchModifyEntity.IsBrand);
            parms.Add("@IsCategory", batchModifyEntity.IsCategory);
            parms.Add("@CustomCondition", batchModifyEntity.CustomCondition.AsEmptyIfNull());
            parms.Add("@Pids", batchModifyEntity.Pids.AsEmptyIfNull());
            parms.Add("@IP", GetIP());
            parms.Add("@Stocktypeid", batchModifyEntity.Stocktypeid);
            parms.Add("@Gainitemid", batchModifyEntity.Gainitemid);
            parms.Add("@Costitemid", batchModifyEntity.Costitemid);
            parms.Add("@PQTypes", batchModifyEntity.PQTypes);
            parms.Add("@PQType", batchModifyEntity.PQType);
            parms.Add("@PQRatio", batchModifyEntity.PQRatio);
            // The make/buy/subcontract parameters are sent only when this setting is "1";
            // otherwise the procedure receives none of them.
            if (SysDataSetting.ProdcutClassify == "1")
            {
                parms.Add("@IsOutBuy", batchModifyEntity.IsOutBuy);
                parms.Add("@IsSelfMade", batchModifyEntity.IsSelfMade);
                parms.Add("@IsSubcontract", batchModifyEntity.IsSubcontract);
                // Missing set-flags are sent as 0 rather than null.
                parms.Add("@IsOutBuySet", batchModifyEntity.IsOutBuySet ?? 0);
                parms.Add("@IsSelfMadeSet", batchModifyEntity.IsSelfMadeSet ?? 0);
                parms.Add("@IsSubcontractSet", batchModifyEntity.IsSubcontractSet ?? 0);
                parms.Add("@ProductionPeriod", batchModifyEntity.ProductionPeriod);
                parms.Add("@BuyPeriod", batchModifyEntity.BuyPeriod);
                parms.Add("@SubcontractPeriod", batchModifyEntity.SubcontractPeriod);
                parms.Add("@WID", batchModifyEntity.WID);
                parms.Add("@WorkBID", batchModifyEntity.WorkBID);
            }
            parms.Add("@Units", dt);
            try
            {
                _dbContext.Execute("GP_PtypeBatchRevise", parms, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
                // Cached master settings are invalidated only after the procedure succeeds; on
                // failure the cache is left as it was.
                MasterConfigSettings.InvalidateCache();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
