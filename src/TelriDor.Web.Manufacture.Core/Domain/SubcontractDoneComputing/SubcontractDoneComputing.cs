/*
 * Works out, for a list of subcontract product rows, how many units of each selected row can be
 * completed from material stock, and fills in per-material display values along the way. Compute
 * packs the inputs into a table-valued parameter and calls the WEB_SubcontractDone_GetMaterial
 * stored procedure. DataTableToList maps the returned material rows onto entities by reflection.
 * Products are then walked in input order against one in-memory stock list per PID and ItemID,
 * which each selected product draws down, so the order of the inputs decides who gets scarce
 * material. The caller receives the updated inputs and material rows, with success or failure set
 * according to whether any material row was collected.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing
{
    /// <summary>
    /// Computes, for each selected product row, how many units can be finished from material stock,
    /// consuming stock in input order so earlier rows are served first.
    /// </summary>
    public class SubcontractDoneComputing : ISubcontractDoneComputing, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Defaults to the framework's shared log instance; the public setter lets it be replaced
        /// after construction.
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;
        private readonly IUserIdentifier _userIdentifier;

        private readonly IDbContextFactory _dbfactory;
        private readonly Galbenia.Dependency.IIocManager _iocManager;
        public SubcontractDoneComputing(Galbenia.Dependency.IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }
        /// <summary>
        /// Maps columns to same-named public properties; DBNull and unmatched columns leave
        /// defaults, and an empty or null table yields an empty list.
        /// </summary>
        public static List<T> DataTableToList<T>(DataTable dt) where T : new()
        {
            List<T> entityList = new List<T>();

            if (dt == null || dt.Rows.Count == 0)
            {
                return entityList;
            }

            // Properties are read once per call and reused for every row; a property with no
            // setter throws from SetValue if a same-named, non-null column is present.
            PropertyInfo[] properties = typeof(T).GetProperties();

            foreach (DataRow row in dt.Rows)
            {
                T entity = new T();

                foreach (PropertyInfo property in properties)
                {
                    if (dt.Columns.Contains(property.Name))
                    {
                        object value = row[property.Name];

                        if (value != DBNull.Value)
                        {
                            // Convert.ChangeType throws for nullable property types and for values
                            // it cannot convert, so column types must match property types.
                            property.SetValue(entity, Convert.ChangeType(value, property.PropertyType));
                        }
                    }
                }

                // An entity is added for every row, even when no column matched and it holds only
                // defaults.
                entityList.Add(entity);
            }

            return entityList;
        }
        /// <summary>
        /// Throws on a null config or an empty input list; the result always carries all inputs and
        /// all material rows, and fails only when no selected row produced material rows.
        /// </summary>
        public ResultOutput Compute(SubcontractDoneComputingConfig configInput, List<SubcontractDoneProduct> inputs, bool rounding)
        {
            if (configInput == null)
            {
                throw new FatalException(string.Format("参数{0}错误。", "configInput"));
            }

            if (inputs == null || inputs.Count == 0)
            {
                throw new FatalException(string.Format("参数{0}错误。", "inputs"));
            }

            // This entity only gathers the rows actually processed, and its material count decides
            // success or failure at the end; it is not what the caller receives.
            var entity = new SubcontractDoneEntity
            {
                SubcontractDoneComputingConfig = configInput,
                SubcontractDoneProduct = new List<SubcontractDoneProduct>(),
                SubcontractDoneMaterial = new List<SubcontractDoneMaterial>(),
            };

            // Shared by every product in this call, one entry per PID and ItemID, so consumption
            // by one product is visible to the next; it starts empty on each call.
            List<MaterialStock> materialStocks = new List<MaterialStock>();

            // Replaced by the stored procedure result below; every later lookup, for selected and
            // unselected rows alike, runs against this one list.
            List<SubcontractDoneMaterial> totals = new List<SubcontractDoneMaterial>();

            // Column names and types must match the table-valued parameter the stored procedure
            // expects; StartDate and EndDate are declared but never filled, so they stay DBNull.
            object[][] columInfoArray = { new object[] { "ShowOrder", typeof(int) }, new object[] { "RowIndex", typeof(int) }, new object[] { "Selected", typeof(bool) }, new object[] { "PID", typeof(int) }
                    , new object[] { "ProductFullName", typeof(string) }, new object[] { "ProductUserCode", typeof(string) }, new object[] { "BomID", typeof(int) }, new object[] { "ItemID", typeof(int) }
                    , new object[] { "Qty", typeof(decimal) }, new object[] { "TotalQty", typeof(decimal) }, new object[] { "AccountQty", typeof(decimal) }, new object[] { "WorkShopQty", typeof(decimal) }
                    , new object[] { "SubcontractQty", typeof(decimal) }, new object[] { "DoneQty", typeof(decimal) }, new object[] { "BillNumberID", typeof(long) }, new object[] { "BillType", typeof(int) }
            , new object[] { "ID", typeof(long) }, new object[] { "RelativeProductRowID", typeof(int) }, new object[] { "DealBID", typeof(int) }, new object[] { "ClientBID", typeof(int) }
            , new object[] { "StartDate", typeof(DateTime) }, new object[] { "EndDate", typeof(DateTime) }, new object[] { "TaskTime", typeof(decimal) }
            , new object[] { "Remarks", typeof(string) }, new object[] { "ReachQty", typeof(decimal) }, new object[] { "UnReachQty", typeof(decimal) }, new object[] { "UID", typeof(int) }, new object[] { "BomVersion", typeof(string) }
            };

            // The table is built from the column array in array order, so adding a column there
            // also needs a matching assignment in the row loop below.
            DataTable dt_product_in = new DataTable();

            foreach (var item in columInfoArray)
            {
                string name = (string)item[0];
                Type dt = (Type)item[1];
                dt_product_in.Columns.Add(name, dt);
            }

            if (null != inputs)
            {
                for (int n = 0; n < inputs.Count; n++)
                {
                    // Every input becomes a row, selected or not, so the procedure can return
                    // material rows for all of them.
                    var dr = dt_product_in.NewRow();
                    dr["ShowOrder"] = inputs[n].ShowOrder;
                    dr["RowIndex"] = inputs[n].RowIndex;
                    dr["Selected"] = inputs[n].Selected;
                    dr["PID"] = inputs[n].PID;
                    dr["ProductFullName"] = inputs[n].ProductFullName;
                    dr["ProductUserCode"] = inputs[n].ProductUserCode;
                    dr["BomID"] = inputs[n].BomID;
                    dr["ItemID"] = inputs[n].ItemID;
                    dr["Qty"] = inputs[n].Qty;
                    dr["TotalQty"] = inputs[n].TotalQty;
                    dr["AccountQty"] = inputs[n].AccountQty;
                    dr["WorkShopQty"] = inputs[n].WorkShopQty;
                    dr["SubcontractQty"] = inputs[n].SubcontractQty;
                    dr["DoneQty"] = inputs[n].DoneQty;
                    dr["BillNumberID"] = inputs[n].BillNumberID;
                    dr["BillType"] = inputs[n].BillType;
                    dr["ID"] = inputs[n].ID;
                    dr["RelativeProductRowID"] = inputs[n].RelativeProductRowID;
                    dr["DealBID"] = inputs[n].DealBID;
                    dr["UID"] = inputs[n].UID;
                    dr["ClientBID"] = inputs[n].ClientBID;
                    dr["TaskTime"] = inputs[n].TaskTime;
                    dr["Remarks"] = inputs[n].Remarks;
                    dr["ReachQty"] = inputs[n].ReachQty;
                    dr["UnReachQty"] = inputs[n].UnReachQty;
                    dr["BomVersion"] = inputs[n].BomVersion;

                    dt_product_in.Rows.Add(dr);

                }
            }



            var cps = new SqlDbParameters();
            // The session's EID is passed with the product table; the procedure decides which
            // material rows come back.
            cps.Add("@intOPID", SessionManager.EID);
            cps.Add("@SubcontractDoneProductResult", dt_product_in);

            // The connection is created and disposed around the single query, so everything after
            // this works on in-memory lists only.
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Each returned material row links to a product row by BillNumberID and
                // RelativeProductRowID and carries its own PID, ItemID, stock, need and ShowOrder.
                totals = DataTableToList<SubcontractDoneMaterial>(db.QueryDataTable("WEB_SubcontractDone_GetMaterial", cps, null, null, CommandType.StoredProcedure));
            }

            // Counts products as they are added to the result and renumbers their RowIndex in
            // processing order; a selected product that ends with no set count keeps its old
            // RowIndex and does not advance the counter.
            int index = 0;
            // The configured number of decimal places for quantities, used only by the
            // non-rounding division below.
            int round_digit = DigitConfigSetting.GetRountDigit(DigitType.Qty);

            // Scales by 10^digits so truncation keeps the configured quantity precision, e.g. 2
            // digits gives 100, and 3.456 becomes 3.45.
            decimal multi = (decimal)Math.Pow(10, round_digit);

            foreach (var row in inputs)
            {
                if (row.Selected)
                {

                    // The bill and product-row IDs of this row identify its material rows and feed
                    // the reset check inside the material loop.
                    var billNumerID = row.BillNumberID;
                    var subid = row.RelativeProductRowID;

                    // -1 marks "not yet computed"; any result of 0 or more replaces it.
                    decimal unsets = -1;
                    decimal setsQty = -1;

                    var materialrowes = totals.Where(s => s.BillNumberID == row.BillNumberID && s.BillType == row.BillType && s.RelativeProductRowID == row.RelativeProductRowID).ToList();
                    if (null != materialrowes)
                    {
                        var oldBillNumberID = -1L;
                        var oldSubID = -1L;

                        // Turns true once a set count has been fixed for this product; from then
                        // on each further material can only lower it, never raise it.
                        var fisrt = false;
                        // Holds the stock still available for the material being checked, either
                        // freshly loaded or what earlier products left.
                        decimal firstUnsets = 0;
                        // Rows for the same material are merged so each material limits the
                        // product once, with needs and quantities summed.
                        var groupsAccount = materialrowes.Where(s => s.BillNumberID == row.BillNumberID && s.RelativeProductRowID == row.RelativeProductRowID).GroupBy(s => new { s.PID, s.ItemID }, (key, g) => new
                        {
                            PID = key.PID,
                            ItemID = key.ItemID,
                            UnReachQty = g.Sum(s => s.UnReachQty),
                            Qty = g.Sum(s => s.Qty)
                        }).Select(g => new { PID = g.PID, ItemID = g.ItemID, UnReachQty = g.UnReachQty, Qty = g.Qty }).ToList();


                        if (null != groupsAccount)
                        {
                            foreach (var materialrow in groupsAccount)
                            {
                                var figureBool = true;

                                // Stock is created once per PID and ItemID and shared across
                                // products, so later rows only see what earlier rows left.
                                if (materialStocks.Count > 0)
                                {
                                    // An existing entry means an earlier product already touched
                                    // this material, so its reduced AccountQty is the available
                                    // stock.
                                    var startered = materialStocks.FirstOrDefault(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID);
                                    if (null != startered)
                                    {
                                        figureBool = false;
                                        firstUnsets = startered.AccountQty;
                                    }
                                }


                                if (figureBool)
                                {
                                    MaterialStock stock = new MaterialStock();
                                    stock.PID = materialrow.PID;
                                    stock.ItemID = materialrow.ItemID;
                                    var smaterial = totals.FirstOrDefault(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID);
                                    // Initial stock is taken from the first returned row for that
                                    // material; with no match it starts at 0.
                                    stock.AccountQty = null == smaterial ? 0 : smaterial.AccountQty;
                                    // IniAccountQty keeps the starting figure,
                                    // InProgressAccountQty is the running stock used for display
                                    // on material rows, and FirstCalculate marks that no product
                                    // has yet recorded a use of this material.
                                    stock.IniAccountQty = stock.AccountQty;
                                    stock.InProgressAccountQty = stock.AccountQty;
                                    stock.FirstCalculate = true;
                                    firstUnsets = stock.AccountQty;
                                    materialStocks.Add(stock);
                                }

                                // The product's own quantity is copied to ProductQty, reassigned
                                // once per material but always with the same value.
                                row.ProductQty = row.Qty;

                                // Both values are set from this row before the loop, so this reset
                                // only happens on the first material and sets them to -1 anyway.
                                if (billNumerID != oldBillNumberID || subid != oldSubID)
                                {
                                    unsets = -1;
                                    setsQty = -1;
                                    fisrt = false;
                                }

                                // A zero need on either side means this material does not limit
                                // the product, so the product's own outstanding quantity is the
                                // cap.
                                if (materialrow.UnReachQty == 0 || row.UnReachQty == 0)
                                {
                                    // If a cap is already fixed, unsets keeps the smaller value
                                    // from earlier materials, so this material leaves the result
                                    // unchanged.
                                    if (!fisrt)
                                    {
                                        if (rounding)
                                        {
                                            // With rounding the outstanding quantity is floored to
                                            // whole units, e.g. 4.7 becomes 4.
                                            unsets = (long)(Math.Floor(row.UnReachQty));

                                        }
                                        else
                                        {
                                            //这里是数量,需要用到小数位数
                                            unsets = row.UnReachQty;
                                        }
                                        fisrt = true;
                                        setsQty = unsets;
                                    }
                                }
                                else if ((materialrow.UnReachQty / row.UnReachQty) == 0)
                                {
                                    unsets = 0;
                                    fisrt = true;
                                    setsQty = unsets;
                                }
                                //没有可用,或者需求在0以下,标识需要更新状态,并且sets变量是0.
                                else if (firstUnsets <= 0)
                                {
                                    unsets = 0;
                                    fisrt = true;
                                    setsQty = unsets;
                                }
                                else if (firstUnsets > materialrow.UnReachQty)
                                {
                                    if (rounding)
                                    {
                                        unsets = (long)(Math.Floor(row.UnReachQty));
                                    }
                                    else
                                    {
                                        unsets = row.UnReachQty;
                                    }
                                }
                                else if ((row.UnReachQty != 0) && (materialrow.UnReachQty / row.UnReachQty) != 0)
                                {
                                    if (rounding)
                                    {
                                        // Sets equal stock divided by need per unit, e.g. stock 10
                                        // with need 30 for 6 units is 10 / 5 = 2.
                                        unsets = (long)(Math.Floor(firstUnsets / (materialrow.UnReachQty / row.UnReachQty)));
                                    }
                                    else
                                    {
                                        // Without rounding the ratio is truncated to the
                                        // configured decimals, e.g. stock 10, need 30 for 7 units:
                                        // per unit 4.2857…, ratio 2.333…, times 100 is 233, giving
                                        // 2.33.
                                        unsets = ((long)(Math.Floor(firstUnsets / (materialrow.UnReachQty / row.UnReachQty) * multi)) / multi).ToQty();
                                    }
                                }

                                //齐套计算,取最小值.
                                if (unsets >= 0 && !fisrt)
                                {
                                    setsQty = unsets;
                                    fisrt = true;
                                }

                                // Keeps the smallest set count across materials, since the
                                // scarcest material decides how many can be completed.
                                if (fisrt)
                                {
                                    if (unsets > setsQty)
                                    {
                                        unsets = setsQty;
                                    }
                                    else
                                    {
                                        setsQty = unsets;
                                    }
                                }

                                // These are always this row's own IDs, so on the next material of
                                // the same product the reset condition above is false.
                                oldBillNumberID = billNumerID;
                                oldSubID = subid;
                            }

                            // The result never exceeds what the product still needs to finish.
                            if (unsets > row.UnReachQty)
                            {
                                // Rounding floors the cap to whole units here too, e.g. 7.9
                                // outstanding becomes 7.
                                if (rounding)
                                {
                                    unsets = (long)(Math.Floor(row.UnReachQty));
                                }
                                else
                                {
                                    unsets = row.UnReachQty.ToQty();
                                }
                            }

                            // When the product has no material rows, unsets stays at -1, so the
                            // row is not added to the result, keeps its DoneQty and consumes no
                            // stock.
                            if (unsets >= 0)
                            {
                                row.DoneQty = unsets;

                                foreach (var materialrow in groupsAccount)
                                {

                                    var cs = materialStocks.Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID).Count();
                                    if (cs > 0)
                                    {
                                        var temp = materialStocks.Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID).First();
                                        decimal useqty = 0;
                                        // A material with no outstanding need consumes nothing
                                        // from stock.
                                        if (materialrow.UnReachQty > 0)
                                        {

                                            // A full completion consumes the whole need exactly,
                                            // which avoids rounding drift from the proportional
                                            // formula.
                                            if (unsets == row.UnReachQty)
                                            {
                                                useqty = materialrow.UnReachQty;
                                            }
                                            else
                                            {
                                                // Proportional use, e.g. 30 needed for 6 units with
                                                // 2 completed uses 30 / 6 * 2 = 10.
                                                useqty = (Convert.ToDecimal(materialrow.Qty / row.Qty * unsets)).ToQty();
                                            }

                                            // This reduced AccountQty is what the next product
                                            // reads as its available stock for the material.
                                            temp.AccountQty = temp.AccountQty - useqty;
                                            // Stock is clamped at zero so a rounding overshoot
                                            // cannot make later rows see negative availability.
                                            if (temp.AccountQty < 0)
                                            {
                                                temp.AccountQty = 0;
                                            }
                                        }
                                    }
                                }



                                // This pass works on the ungrouped rows, so each returned material
                                // row gets its own stock, use and done values for display.
                                foreach (var eachMaterialRow in materialrowes)
                                {
                                    var temp = materialStocks.FirstOrDefault(s => s.PID == eachMaterialRow.PID && s.ItemID == eachMaterialRow.ItemID);

                                    if (null == temp)
                                    {
                                        continue;
                                    }

                                    // True only until the first product that uses this material
                                    // records its consumption.
                                    var start = temp.FirstCalculate;

                                    eachMaterialRow.ProductDoneQty = unsets;

                                    // The first row touching a material only records its
                                    // consumption; later rows subtract the previous row's use from
                                    // the running stock.
                                    if (start)
                                    {
                                        // Despite the name, this is the first row of this product
                                        // for the material, since FirstOrDefault walks the list
                                        // from the start.
                                        var lastRow = materialrowes.FirstOrDefault(s => s.PID == eachMaterialRow.PID && s.ItemID == eachMaterialRow.ItemID);

                                        // Only the first row of this product for the material,
                                        // matched by bill and ID, closes the first-calculation
                                        // phase.
                                        if (eachMaterialRow.BillNumberID == lastRow.BillNumberID && eachMaterialRow.ID == lastRow.ID)
                                        {
                                            temp.FirstCalculate = false;

                                            if (eachMaterialRow.UnReachQty > 0)
                                            {
                                                if (unsets == row.UnReachQty)
                                                {
                                                    // A full completion records the row's whole need as
                                                    // its use, matching the stock consumption step
                                                    // above.
                                                    temp.LastRowQty = eachMaterialRow.UnReachQty;
                                                }
                                                else
                                                {
                                                    //温馨提示:本次计算(耗用数量)= （行.数量 / 物料.数量）*齐套数量.
                                                    temp.LastRowQty = (Convert.ToDecimal(eachMaterialRow.Qty / row.Qty * unsets)).ToQty();
                                                }

                                                //最后一行的用量
                                                temp.LastRowProductQty = row.Qty;
                                                temp.LastSetsQty = unsets;
                                                // The row's stock figure is left as the procedure
                                                // returned it; only its use is set.
                                                eachMaterialRow.UseQty = temp.LastRowQty;
                                            }
                                            else
                                            {
                                                temp.LastRowProductQty = row.Qty;
                                                temp.LastSetsQty = 0;
                                                // Rows with no outstanding need record zero use, so
                                                // the next row subtracts nothing for them.
                                                temp.LastRowQty = 0;
                                                eachMaterialRow.UseQty = 0;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The running stock is reduced by what the previous row
                                        // used, giving the stock this row sees.
                                        decimal acc = temp.InProgressAccountQty;

                                        // With a zero or negative product quantity nothing is
                                        // subtracted and the previous use is carried forward.
                                        if (row.Qty > 0)
                                        {
                                            acc -= temp.LastRowQty;
                                            eachMaterialRow.AccountQty = acc;
                                            temp.InProgressAccountQty = acc;


                                            if (eachMaterialRow.UnReachQty > 0)
                                            {

                                                if (unsets == row.UnReachQty)
                                                {
                                                    temp.LastRowQty = eachMaterialRow.UnReachQty;
                                                }
                                                else
                                                {
                                                    temp.LastRowQty = (Convert.ToDecimal(eachMaterialRow.Qty / row.Qty * unsets)).ToQty();
                                                }

                                                // The use is stored both on the row and in the
                                                // shared stock, where the next product's row
                                                // subtracts it.
                                                eachMaterialRow.UseQty = temp.LastRowQty;
                                                temp.LastRowProductQty = row.Qty;

                                                //当次所计算的套数
                                                temp.LastSetsQty = unsets;

                                            }
                                            else
                                            {
                                                temp.LastRowProductQty = row.Qty;
                                                temp.LastSetsQty = 0;
                                                temp.LastRowQty = 0;
                                                eachMaterialRow.UseQty = 0;
                                            }
                                        }
                                    }

                                    //最后齐套封装.
                                    eachMaterialRow.DoneQty = unsets;
                                    entity.SubcontractDoneMaterial.Add(eachMaterialRow);
                                }

                                row.RowIndex = index;
                                index++;
                                // The product is added only after all its material rows, keeping
                                // products and materials in processing order.
                                entity.SubcontractDoneProduct.Add(row);
                            }
                        }
                    }
                }
                else
                {

                    // Unselected rows get a position and a zero completed quantity and draw
                    // nothing from the shared stock.
                    row.RowIndex = index;
                    row.DoneQty = 0;
                    entity.SubcontractDoneProduct.Add(row);

                    // Material rows are matched by bill number, bill type and product-row ID, the
                    // same key used for selected rows.
                    foreach (var materialrow in totals.Where(s => s.BillNumberID == row.BillNumberID && s.BillType == row.BillType && s.RelativeProductRowID == row.RelativeProductRowID))
                    {
                        // Unselected rows display the stock the nearest earlier row of the same
                        // material by ShowOrder leaves after its usage, without consuming any.
                        var accountMaterial = totals.Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID && s.ShowOrder < materialrow.ShowOrder).LastOrDefault();

                        // LastOrDefault takes the last earlier row in returned list order; with no
                        // earlier row the procedure's stock value stays, e.g. an earlier row
                        // showing 70 with use 20 leaves this row showing 50.
                        if (null != accountMaterial)
                        {
                            materialrow.AccountQty = accountMaterial.AccountQty - accountMaterial.UseQty;
                        }

                        // Material rows of unselected products are collected too, so they count
                        // towards the success check below.
                        entity.SubcontractDoneMaterial.Add(materialrow);
                    }

                    index++;
                }
            }

            var or = new ResultOutput();

            var resultEntity = new SubcontractDoneEntity();

            // The caller gets the inputs and fetched rows, which the loop updated in place, not
            // the filtered entity lists.
            resultEntity.SubcontractDoneProduct = inputs;
            resultEntity.SubcontractDoneMaterial = totals;

            or.ResultData = resultEntity;

            // The count covers material rows of both selected and unselected products, so failure
            // means no processed product brought back any material row.
            if (entity.SubcontractDoneMaterial.Count == 0)
            {
                // Failure is reported on the result object rather than thrown, and the computed
                // data stays attached either way.
                or.Failure("委外库存齐套计算失败，请确认后重试！");
            }
            else
            {
                or.Success("委外库存齐套计算成功！");
            }

            // The returned object carries a new entity, not the working entity built above, which
            // is dropped after the success check.
            return or;
        }
    }
}
