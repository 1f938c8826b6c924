/*
 * Works out how many sets of each selected product can be built from material stock, taking
 * products in input order so that earlier products use up stock before later ones. For each
 * product, the stored procedure Get_StockDone_GetQty is called twice: the summed rows (@IsSumUp 1)
 * fix the product's count as the minimum over its materials, and the original rows (@IsSumUp 2)
 * then get apportioned counts and usage and become the output. Running stock for the whole Compute
 * call lives in one list of MaterialStock records. That list is keyed by PID and ItemID, plus
 * ProductBomID unless ComputeMode is 1. Unselected products get count 0 and use no stock.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing;

/// <summary>
/// The tenant from the user identifier chooses the database connection for every query this class
/// runs.
/// </summary>
public class StockDoneComputing(IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory) : IStockDoneComputing, ITransientDependency
{
    /// <summary>
    /// Defaults to the shared IocInstance.Log and can be replaced through the setter; both query
    /// helpers log through it.
    /// </summary>
    public ILogger Logger { get; set; } = IocInstance.Log;

    private readonly IUserIdentifier _userIdentifier = userIdentifier;
    private readonly IDbContextFactory _dbfactory = dbfactory;
    private readonly IIocManager _iocManager = iocManager;

    private List<StockDoneMaterial> GetMaterial(int level, int bomid)
    {
        var result = new List<StockDoneMaterial>();
        // The using block disposes the connection whether the query succeeds or throws.
        using (var conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId,
            ComponentInBasicComponents.Default))
        {
            try
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@bomid", bomid);
                parameter.Add("@bomlevel", level);
                parameter.Add("@IsSumUp", 1);
                result = conn.Query<StockDoneMaterial>("Get_StockDone_GetQty", parameter, null, false, null,
                    CommandType.StoredProcedure).ToList();
            }
            catch (Exception ex)
            {
                string errorDetailId = Logger.Error(ex);
                Logger.Error($"MRP计算异常！异常ID：{errorDetailId}");
            }
        }

        return result;
    }

    private List<StockDoneMaterial> GetOriginalMaterial(int level, int bomid)
    {
        var result = new List<StockDoneMaterial>();
        using (var conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId,
            ComponentInBasicComponents.Default))
        {
            try
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@bomid", bomid);
                parameter.Add("@bomlevel", level);
                parameter.Add("@IsSumUp", 2);
                result = conn.Query<StockDoneMaterial>("Get_StockDone_GetQty", parameter, null, false, null,
                    CommandType.StoredProcedure).ToList();
            }
            catch (Exception ex)
            {
                string errorDetailId = Logger.Error(ex);
                Logger.Error($"MRP计算异常！异常ID：{errorDetailId}");
            }
        }

        return result;
    }


    /// <summary>
    /// Returns a ResultOutput whose ResultData holds the product rows in input order with DoneQty
    /// set, together with the material rows to display. With rounding on, set counts are whole
    /// numbers; otherwise they are truncated to the quantity digits from DigitConfigSetting. The
    /// input product objects are changed in place and returned, and configInput.ExpandLevel may be
    /// rewritten.
    /// </summary>
    public ResultOutput Compute(StockDoneComputingConfig configInput, List<StockDoneProduct> inputs,
        bool rounding)
    {
        if (configInput == null)
        {
            throw new TelriDor.FatalException($"参数{nameof(configInput)}错误。");
        }

        if (inputs == null || inputs.Count == 0)
        {
            throw new TelriDor.FatalException($"参数{nameof(inputs)}错误。");
        }

        // An ExpandLevel of 0 is treated as unset and becomes 20, written back into the caller's
        // config object.
        if (configInput.ExpandLevel == 0)
        {
            configInput.ExpandLevel = 20;
        }

        // rowIndex counts every input row, selected or not, so each RowIndex matches the row's
        // position in inputs.
        int rowIndex = 0;
        StockDoneEntity se = new StockDoneEntity();
        se.StockDoneComputingConfig = configInput;
        se.StockDoneProduct = new List<StockDoneProduct>();
        se.StockDoneMaterial = new List<StockDoneMaterial>();

        //保存此次计算的物料库存记录
        List<StockDoneMaterial> matialClassTable = new List<StockDoneMaterial>();
        // materialStockTable holds the running stock per key for the whole call, and
        // matialClassTable above collects the summed rows of every selected product.
        List<MaterialStock> materialStockTable = new List<MaterialStock>();
        // Keeps every original row of the selected products, with a ShowOrder that rises across
        // the whole call, so later lookups can find the rows that came before.
        List<StockDoneMaterial> originalMaterialKeepTable = new List<StockDoneMaterial>();

        //进行四舍五入的折等系数
        int digit = DigitConfigSetting.GetRountDigit(DigitType.Qty);
        // Multiplying by this, flooring and dividing back truncates a value to the quantity
        // digits. With 2 digits, 3.3333 becomes 333.33, floors to 333 and gives 3.33.
        decimal multiple = (decimal)Math.Pow(10, digit);

        // Shared across products, so ShowOrder never restarts within one call.
        int ishowOrder = 0;


        foreach (var productrow in inputs)
        {
            // An unselected product builds nothing: its DoneQty is 0, and its original rows are
            // output without being kept for later lookups or taking any stock.
            if (!productrow.Selected)
            {
                productrow.RowIndex = rowIndex;
                productrow.DoneQty = 0;
                se.StockDoneProduct.Add(productrow);

                List<StockDoneMaterial> originalmaterials = GetOriginalMaterial(configInput.ExpandLevel,
                    productrow.BomID);
                foreach (StockDoneMaterial materialrow in originalmaterials)
                {
                    if (originalMaterialKeepTable != null)
                    {
                        // For display, the row's TotalQty becomes the stock left after the latest
                        // kept row with the same PID and ItemID and a lower ShowOrder, which is
                        // that row's TotalQty minus its UsedQty; with no such row, the queried
                        // TotalQty stays.
                        StockDoneMaterial material = originalMaterialKeepTable
                            .Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID &&
                                        s.ShowOrder < materialrow.ShowOrder).LastOrDefault();
                        if (material != null)
                        {
                            materialrow.TotalQty = material.TotalQty - material.UsedQty;
                        }
                    }

                    se.StockDoneMaterial.Add(materialrow);
                }

                rowIndex++;
                continue;
            }


            productrow.RowIndex = rowIndex;

            //展开该产品的物料
            List<StockDoneMaterial> materials = GetMaterial(configInput.ExpandLevel, productrow.BomID);
            List<StockDoneMaterial> originalmaterialrows = GetOriginalMaterial(configInput.ExpandLevel,
                productrow.BomID);

            // ShowOrder is given before any counting, so the kept rows, and eachMaterialRows taken
            // from them below, are in ShowOrder order.
            if (originalmaterialrows != null)
            {
                foreach (StockDoneMaterial dr in originalmaterialrows)
                {
                    dr.ShowOrder = ishowOrder;
                    originalMaterialKeepTable.Add(dr);
                    ishowOrder++;
                }
            }

            // -1 means no summed row has set the count yet; after the loop this holds the
            // product's set count.
            decimal doneQty = -1;
            bool reachzero = false;
            // Holds the previous row's ProductBomID so that a new BOM group can be detected.
            long lastproductbomid = -1;

            if (materials != null)
            {
                int productBomId = -1;

                foreach (StockDoneMaterial materialrow in materials)
                {
                    productBomId = materialrow.ProductBomID;
                    if (configInput.ComputeMode == 1)
                    {
                        // In ComputeMode 1, stock is keyed by PID and ItemID only, so every
                        // product in the call draws on one stock per item; the record stores
                        // ProductBomID 0.
                        MaterialStock materialStock = materialStockTable.Where(s =>
                            s.PID == materialrow.PID && s.ItemID == materialrow.ItemID).FirstOrDefault();
                        // The first row for a key seeds the record from its queried TotalQty.
                        // Later rows have their TotalQty replaced by what earlier products left,
                        // e.g. stock 15 after an earlier product used 14 shows 1.
                        if (materialStock == null)
                        {
                            materialStock = new MaterialStock();
                            materialStock.PID = materialrow.PID;
                            materialStock.ItemID = materialrow.ItemID;
                            materialStock.IniTotalQty = materialrow.TotalQty;
                            materialStock.TotalQty = materialrow.TotalQty;
                            materialStock.FirstCalculate = true;
                            materialStock.ProductBomID = 0;
                            materialStock.IniTotalQty = materialrow.TotalQty;
                            materialStock.InProgressTotalQty = materialrow.TotalQty;
                            materialStockTable.Add(materialStock);
                        }
                        else
                        {
                            materialrow.TotalQty = materialStock.TotalQty;
                        }
                    }
                    else
                    {
                        // Any other ComputeMode also keys by ProductBomID, so only rows of the
                        // same BOM share a stock record.
                        MaterialStock materialStock = materialStockTable.Where(s =>
                            s.PID == materialrow.PID && s.ItemID == materialrow.ItemID &&
                            s.ProductBomID == materialrow.ProductBomID).FirstOrDefault();
                        if (materialStock == null)
                        {
                            materialStock = new MaterialStock();
                            materialStock.PID = materialrow.PID;
                            materialStock.ItemID = materialrow.ItemID;
                            materialStock.IniTotalQty = materialrow.TotalQty;
                            materialStock.TotalQty = materialrow.TotalQty;
                            materialStock.FirstCalculate = true;
                            materialStock.ProductBomID = materialrow.ProductBomID;
                            materialStock.IniTotalQty = materialrow.TotalQty;
                            materialStock.InProgressTotalQty = materialrow.TotalQty;
                            materialStockTable.Add(materialStock);
                        }
                        else
                        {
                            materialrow.TotalQty = materialStock.TotalQty;
                        }
                    }


                    // A change of ProductBomID restarts the minimum, so the count is taken over
                    // each run of consecutive rows with one ProductBomID, and the value left after
                    // the loop comes from the last run.
                    if (lastproductbomid != productBomId)
                    {
                        doneQty = -1;
                        reachzero = false;
                    }

                    // A material with zero ProductQty or no stock left caps the product at 0 sets;
                    // checking ProductQty here also avoids dividing by zero in the next step.
                    if (materialrow.ProductQty == 0 || materialrow.TotalQty <= 0)
                    {
                        materialrow.DoneQty = 0;
                        doneQty = 0;
                        reachzero = true;
                    }
                    else
                    {
                        // coefficient is the amount needed per set. For example, RequiredQty 6 and
                        // ProductQty 3 give 2; with TotalQty 15 that is floor(7.5) = 7 sets when
                        // rounding, or 7.5 with two quantity digits.
                        decimal coefficient = (materialrow.RequiredQty / materialrow.ProductQty);
                        // A zero coefficient gives 0 sets, which also avoids dividing by zero
                        // below.
                        if (coefficient == 0)
                        {
                            materialrow.DoneQty = 0;
                        }
                        else if (rounding)
                        {
                            materialrow.DoneQty = (long)
                                Math.Floor(materialrow.TotalQty / coefficient);
                        }
                        else
                        {
                            materialrow.DoneQty = ((long)
                                        Math.Floor((materialrow.TotalQty / coefficient) * multiple) / multiple)
                                    .ToQty();
                        }
                    }

                    // The product's count is the smallest DoneQty among its rows, so rows able to
                    // build 7, 4 and 9 sets give 4.
                    if (doneQty == -1)
                    {
                        doneQty = materialrow.DoneQty;
                    }
                    else
                    {
                        if (doneQty > materialrow.DoneQty)
                        {
                            doneQty = materialrow.DoneQty;
                        }
                    }


                    if (doneQty >= 0 && !reachzero)
                    {
                        reachzero = true;
                    }

                    // Every summed row is collected so that the apportioning step below can find
                    // it by PID, ItemID and ProductBomID.
                    matialClassTable.Add(materialrow);
                    lastproductbomid = productBomId;
                }

                if (rounding)
                {
                    doneQty = (long)Math.Floor(doneQty);
                }

                // A product with no summed rows leaves doneQty at -1, which becomes 0 here.
                if (doneQty < 0)
                {
                    doneQty = 0;
                }

                if (doneQty >= 0)
                {
                    // Each summed row records the product's count and takes coefficient times that
                    // count from its stock record, so later products see less. For example,
                    // coefficient 2 and 7 sets use 14, leaving 1 of 15.
                    foreach (StockDoneMaterial materialrow in materials)
                    {
                        materialrow.ProductDoneQty = doneQty;
                        materialrow.UsedQty = materialrow.ProductQty == 0
                            ? 0
                            : (Convert.ToDecimal(materialrow.RequiredQty / materialrow.ProductQty * doneQty)).ToQty();
                        materialrow.RemainedQty = materialrow.TotalQty - materialrow.UsedQty;
                        if (configInput.ComputeMode == 1)
                        {
                            MaterialStock materialStock = materialStockTable.Where(s =>
                                s.PID == materialrow.PID && s.ItemID == materialrow.ItemID).FirstOrDefault();
                            if (materialStock != null)
                            {
                                materialStock.TotalQty = materialStock.TotalQty - materialrow.UsedQty;
                            }
                        }
                        else
                        {
                            MaterialStock materialStock = materialStockTable.Where(s =>
                                s.PID == materialrow.PID && s.ItemID == materialrow.ItemID &&
                                s.ProductBomID == materialrow.ProductBomID).FirstOrDefault();
                            if (materialStock != null)
                            {
                                materialStock.TotalQty = materialStock.TotalQty - materialrow.UsedQty;
                            }
                        }
                    }


                    // Apportioning runs over every kept original row, whether from this product or
                    // an earlier one, whose ProductBomID equals that of the last summed row.
                    var eachMaterialRows = originalMaterialKeepTable.Where(s => s.ProductBomID == productBomId)
                        .ToList();

                    foreach (var eachMaterialRow in eachMaterialRows)
                    {
                        // The first summed row with the same PID, ItemID and ProductBomID; an
                        // original row with none is skipped and not output.
                        StockDoneMaterial classRow = matialClassTable.Where(s =>
                            s.PID == eachMaterialRow.PID
                            && s.ItemID == eachMaterialRow.ItemID
                            && s.ProductBomID == eachMaterialRow.ProductBomID).FirstOrDefault();
                        if (classRow == null)
                        {
                            continue;
                        }

                        // An original row carrying the whole summed RequiredQty takes the summed
                        // row's count unchanged.
                        if (classRow.RequiredQty == eachMaterialRow.RequiredQty)
                        {
                            eachMaterialRow.DoneQty = classRow.DoneQty;
                            classRow.SumUpDoneQty = classRow.DoneQty;
                        }
                        else
                        {
                            // When the row's RequiredQty equals what is left of the summed
                            // RequiredQty after earlier shares, it takes the remaining count, so
                            // the shares add up to the summed count. For example, with summed
                            // RequiredQty 10 and count 7, and the sums starting at 0, a row of 4
                            // gets floor(2.8) = 2; a row of 6 then matches 10 - 4 and gets 7 - 2 =
                            // 5.
                            if (eachMaterialRow.RequiredQty == classRow.RequiredQty - classRow.SumUpRequiredQty)
                            {
                                eachMaterialRow.DoneQty = classRow.DoneQty - classRow.SumUpDoneQty;
                            }
                            else if (rounding)
                            {
                                // This floors the row's share of the summed row's count, in
                                // proportion to its RequiredQty.
                                eachMaterialRow.DoneQty = Math.Floor(classRow.DoneQty *
                                                                     (eachMaterialRow.RequiredQty / classRow.RequiredQty));
                            }
                            else
                            {
                                // Without rounding, the proportional share is truncated to the
                                // quantity digits in the same way as the counts above.
                                eachMaterialRow.DoneQty = ((long)
                                        Math.Floor(classRow.DoneQty *
                                                   (eachMaterialRow.RequiredQty / classRow.RequiredQty) *
                                                   multiple) / multiple)
                                    .ToQty();
                            }

                            // These running totals on the summed row feed the remainder test for
                            // the next original row.
                            classRow.SumUpRequiredQty += eachMaterialRow.RequiredQty;
                            classRow.SumUpDoneQty += eachMaterialRow.DoneQty;
                        }

                        decimal usedQty;
                        usedQty = 0;
                        // A row smaller than the summed row uses its own apportioned count. The
                        // full-size row uses the product's sets. A row with ProductQty 0 uses none.
                        if (eachMaterialRow.ProductQty == 0)
                        {
                            usedQty = 0;
                        }
                        else if (eachMaterialRow.RequiredQty < classRow.RequiredQty)
                        {
                            usedQty = (Convert.ToDecimal(eachMaterialRow.RequiredQty /
                                                         eachMaterialRow.ProductQty *
                                                         eachMaterialRow.DoneQty)).ToQty();
                        }
                        else
                        {
                            usedQty = (Convert.ToDecimal(eachMaterialRow.RequiredQty /
                                                         eachMaterialRow.ProductQty * doneQty)).ToQty();
                        }

                        // The stock record is looked up again by the mode's key; a row with no
                        // record gets no UsedQty and is not output.
                        if (configInput.ComputeMode == 1)
                        {
                            MaterialStock materialStock = materialStockTable.Where(s =>
                                s.PID == eachMaterialRow.PID
                                && s.ItemID == eachMaterialRow.ItemID).FirstOrDefault();
                            if (materialStock != null)
                            {
                                // While FirstCalculate is set, only the first row in
                                // eachMaterialRows with the same key clears it. That row keeps its
                                // queried TotalQty, stores its usage for the next row, and resets
                                // InProgressTotalQty to the initial stock as the base.
                                if (materialStock.FirstCalculate)
                                {
                                    StockDoneMaterial lastItemTable = eachMaterialRows.Where(s =>
                                        s.PID == eachMaterialRow.PID
                                        && s.ItemID == eachMaterialRow.ItemID
                                    ).FirstOrDefault();
                                    if (eachMaterialRow.ShowOrder == lastItemTable.ShowOrder)
                                    {
                                        materialStock.FirstCalculate = false;
                                        materialStock.LastRowQty = usedQty;
                                        materialStock.LastRowProductQty = eachMaterialRow.ProductQty;
                                        materialStock.LastSetsQty = doneQty;
                                        materialStock.InProgressTotalQty = materialStock.IniTotalQty;
                                    }
                                }
                                else
                                {
                                    // Every later row shows the stock left after the previous
                                    // row's usage. With initial stock 20 and a previous row using
                                    // 8, it shows 12; if that row uses 15, the next gets -3, shown
                                    // as 0 unless the initial stock was already negative, while
                                    // InProgressTotalQty keeps -3.
                                    decimal totalQty = materialStock.InProgressTotalQty;
                                    totalQty = totalQty - materialStock.LastRowQty;
                                    eachMaterialRow.TotalQty = (totalQty < 0 && materialStock.IniTotalQty >= 0)
                                        ? 0
                                        : totalQty;
                                    materialStock.InProgressTotalQty = totalQty;
                                    materialStock.LastRowQty = usedQty;
                                    materialStock.LastRowProductQty = eachMaterialRow.ProductQty;
                                    materialStock.LastSetsQty = doneQty;
                                }

                                eachMaterialRow.UsedQty = usedQty;
                                se.StockDoneMaterial.Add(eachMaterialRow);
                            }
                        }
                        else
                        {
                            // Same per-row stock bookkeeping as in mode 1, but keyed by PID,
                            // ItemID and ProductBomID.
                            MaterialStock materialStock = materialStockTable.Where(s =>
                                s.PID == eachMaterialRow.PID
                                && s.ItemID == eachMaterialRow.ItemID
                                && s.ProductBomID == eachMaterialRow.ProductBomID).FirstOrDefault();
                            if (materialStock != null)
                            {
                                if (materialStock.FirstCalculate)
                                {
                                    StockDoneMaterial lastItemTable = eachMaterialRows.Where(s =>
                                        s.PID == eachMaterialRow.PID
                                        && s.ItemID == eachMaterialRow.ItemID
                                        && s.ProductBomID == eachMaterialRow.ProductBomID
                                    ).FirstOrDefault();
                                    if (eachMaterialRow.ShowOrder == lastItemTable.ShowOrder)
                                    {
                                        materialStock.FirstCalculate = false;
                                        materialStock.LastRowQty = usedQty;
                                        materialStock.LastRowProductQty = eachMaterialRow.ProductQty;
                                        materialStock.LastSetsQty = doneQty;
                                        materialStock.InProgressTotalQty = materialStock.IniTotalQty;
                                    }
                                }
                                else
                                {
                                    decimal totalQty = materialStock.InProgressTotalQty;
                                    totalQty = totalQty - materialStock.LastRowQty;
                                    eachMaterialRow.TotalQty = (totalQty < 0 && materialStock.IniTotalQty >= 0)
                                        ? 0
                                        : totalQty;
                                    materialStock.InProgressTotalQty = totalQty;
                                    materialStock.LastRowQty = usedQty;
                                    materialStock.LastRowProductQty = eachMaterialRow.ProductQty;
                                    materialStock.LastSetsQty = doneQty;
                                }

                                eachMaterialRow.UsedQty = usedQty;
                                se.StockDoneMaterial.Add(eachMaterialRow);
                            }
                        }
                    }
                }
            }


            // The count is stored even when the product produced no material rows; RowIndex is set
            // again to the same value.
            productrow.DoneQty = doneQty;
            productrow.RowIndex = rowIndex;
            se.StockDoneProduct.Add(productrow);
            rowIndex++;
        }

        ResultOutput output = new ResultOutput();

        // The returned entity carries only the product and material lists; its config and
        // MaterialStock stay unset.
        StockDoneEntity stockDoneEntity = new StockDoneEntity();
        stockDoneEntity.StockDoneProduct = se.StockDoneProduct;
        stockDoneEntity.StockDoneMaterial = se.StockDoneMaterial;
        output.ResultData = stockDoneEntity;
        // The call is reported as failed when no material rows were produced at all, e.g. when
        // every query failed, yet the product rows are still returned.
        if (stockDoneEntity.StockDoneMaterial.Count == 0)
        {
            output.Failure(message: "库存配套计算失败，请确认后重试！");
        }
        else
        {
            output.Success(msg: "库存配套计算成功！");
        }


        return output;
    }
}
