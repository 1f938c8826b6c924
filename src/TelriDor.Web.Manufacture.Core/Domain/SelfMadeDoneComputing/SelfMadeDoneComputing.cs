/*
 * Works out how many sets of each product row can be finished from current material stock. Compute
 * copies the input rows into a DataTable, sends it with the operator ID to the
 * WEB_SelfMadeDone_GetMaterial stored procedure, and maps the returned material rows through
 * DataTableToList. It then walks the inputs in list order and keeps one running stock entry per
 * PID and ItemID, so earlier selected rows use up stock before later ones. Unselected rows get a
 * done quantity of zero. Each selected row gets the smallest set count that any of its materials
 * allows, and its material rows are marked with their usage and the stock left for them.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Dependency;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing
{
    public class SelfMadeDoneComputing : ISelfMadeDoneComputing, Galbenia.Dependency.ITransientDependency
    {
        private readonly IIocManager _iocManager;
        public ILogger Logger { get; set; } = IocInstance.Log;
        private readonly IDbContextFactory _dbfactory;
        private readonly IUserIdentifier _userIdentifier;
        public SelfMadeDoneComputing(IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }
        /// <summary>
        /// Builds one new T per row by matching column names to public property names. Properties
        /// with no matching column, or whose value is DBNull, keep their defaults. Values go
        /// through Convert.ChangeType, so each mapped property type must be one that method can
        /// convert the column value to. A null or empty table gives an empty list.
        /// </summary>
        public static List<T> DataTableToList<T>(DataTable dt) where T : new()
        {
            List<T> result = new List<T>();

            // 检查 DataTable 是否为空
            if (dt == null || dt.Rows.Count == 0)
            {
                return result;
            }
            // 获取 T 类型的属性
            System.Reflection.PropertyInfo[] properties = typeof(T).GetProperties();
            // 遍历 DataTable 中的每一行
            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                // 遍历类型 T 的每个属性
                foreach (System.Reflection.PropertyInfo prop in properties)
                {
                    // 检查 DataTable 中是否存在与属性名相同的列
                    if (dt.Columns.Contains(prop.Name))
                    {
                        object value = row[prop.Name];
                        if (value != DBNull.Value)
                        {
                            prop.SetValue(item, Convert.ChangeType(value, prop.PropertyType), null);
                        }
                    }
                }
                result.Add(item);
            }
            return result;
        }
        /// <summary>
        /// Handles inputs strictly in list order, because stock taken by one selected row is no
        /// longer available to the rows after it. With rounding true, every set count is floored to
        /// a whole number. With false, fractional counts are kept but truncated to the configured
        /// quantity digits. The returned data holds the input and material lists, whose objects are
        /// changed in place.
        /// </summary>
        public ResultOutput Compute(SelfMadeDoneComputingConfig configInput, List<SelfMadeDoneProduct> inputs, bool rounding)
        {

            // A null config, or a null or empty input list, throws FatalException before any
            // database call is made.
            if (configInput == null)
            {
                throw new FatalException(string.Format("参数{0}错误。", "configInput"));
            }
            if (inputs == null || inputs.Count == 0)
            {
                throw new FatalException(string.Format("参数{0}错误。", "inputs"));
            }
            // 声明物料资源用于存储查询后的物料清单
            List<SelfMadeDoneMaterial> materialList = new List<SelfMadeDoneMaterial>();


            // Column names and types for the table passed to the stored procedure.
            object[][] tableSchema = new object[][]
            {
              new object[] { "RowIndex",typeof(int) },
              new object[] { "Selected", typeof(bool) },
              new object[] { "PID", typeof(int) },
              new object[] { "ProductFullName",typeof(string) },
              new object[] { "ProductUserCode",typeof(string) },
              new object[] { "BomID", typeof(int) },
              new object[] { "ItemID", typeof(int) },
              new object[] { "Qty", typeof(decimal) },
              new object[] { "TotalQty", typeof(decimal) },
              new object[] { "AccountQty", typeof(decimal) },
              new object[] { "WorkShopQty",typeof(decimal) },
              new object[] { "SubcontractQty",typeof(decimal) },
              new object[] { "DoneQty",typeof(decimal) },
              new object[] { "BillNumberID", typeof(long) },
              new object[] { "BillType", typeof(int) },
              new object[] { "ID", typeof(long) },
              new object[] { "RelativeProductRowID", typeof(int) },
              new object[] { "WID",typeof(int) },
              new object[] { "UID",typeof(int) },
              new object[] { "ClientBID",typeof(int) },
              new object[] { "StartDate",typeof(DateTime) },
              new object[] { "EndDate",typeof(DateTime) },
              new object[] { "TaskTime",typeof(decimal) },
              new object[] { "Remarks",typeof(string) },
              new object[] { "ReachQty",typeof(decimal) },
              new object[] { "UnReachQty",typeof(decimal) },
              new object[] { "BomVersion",typeof(string) }
            };
            DataTable rtnSelfMadeDoneProductTable = new DataTable();
            foreach (object[] fieldLine in tableSchema)
            {
                string fieldName = (string)fieldLine[0];
                Type fieldType = (Type)fieldLine[1];
                rtnSelfMadeDoneProductTable.Columns.Add(fieldName, fieldType);
            }
            if (inputs != null)
            {
                for (int i = 0; i < inputs.Count; i++)
                {
                    // Each input becomes one row. StartDate, EndDate and BomVersion are never
                    // assigned, so those columns stay DBNull in the table that is sent.
                    DataRow drRS = rtnSelfMadeDoneProductTable.NewRow();
                    drRS["RowIndex"] = inputs[i].RowIndex;
                    drRS["Selected"] = inputs[i].Selected;
                    drRS["PID"] = inputs[i].PID;
                    drRS["ProductFullName"] = inputs[i].ProductFullName;
                    drRS["ProductUserCode"] = inputs[i].ProductUserCode;
                    drRS["BomID"] = inputs[i].BomID;
                    drRS["ItemID"] = inputs[i].ItemID;
                    drRS["Qty"] = inputs[i].Qty;
                    drRS["TotalQty"] = inputs[i].TotalQty;
                    drRS["AccountQty"] = inputs[i].AccountQty;
                    drRS["WorkShopQty"] = inputs[i].WorkShopQty;
                    drRS["SubcontractQty"] = inputs[i].SubcontractQty;
                    drRS["DoneQty"] = inputs[i].DoneQty;
                    drRS["BillNumberID"] = inputs[i].BillNumberID;
                    drRS["BillType"] = inputs[i].BillType;
                    drRS["ID"] = inputs[i].ID;
                    drRS["RelativeProductRowID"] = inputs[i].RelativeProductRowID;
                    drRS["WID"] = inputs[i].WID;
                    drRS["UID"] = inputs[i].UID;
                    drRS["ClientBID"] = inputs[i].ClientBID;
                    drRS["TaskTime"] = inputs[i].TaskTime;
                    drRS["Remarks"] = inputs[i].Remarks;
                    drRS["ReachQty"] = inputs[i].ReachQty;
                    drRS["UnReachQty"] = inputs[i].UnReachQty;
                    drRS["BomID"] = inputs[i].BomID;
                    rtnSelfMadeDoneProductTable.Rows.Add(drRS);
                }

            }

            // The session's operator ID and the whole input table are sent as parameters. The
            // material rows that come back are matched to products by BillNumberID, BillType and
            // RelativeProductRowID.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@intOPID", SessionManager.EID);
            p.Add("@SelfMadeDoneProductResult", rtnSelfMadeDoneProductTable);
            // The context comes from the factory resolved through IocInstance. It is disposed once
            // the material table has been read and mapped.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dtSelfMadeDoneMaterial = db.QueryDataTable("WEB_SelfMadeDone_GetMaterial", p, commandType: System.Data.CommandType.StoredProcedure);
                materialList = DataTableToList<SelfMadeDoneMaterial >(dtSelfMadeDoneMaterial);
            }
   

            // rtnField collects product and material rows in output order. Below, only its
            // material count is used, to choose between success and failure.
            var rtnField = new SelfMadeDoneEntity();
            rtnField.SelfMadeDoneComputingConfig = configInput;
            rtnField.SelfMadeDoneProduct = new List<SelfMadeDoneProduct>();
            rtnField.SelfMadeDoneMaterial = new List<SelfMadeDoneMaterial>();
            // Running stock keyed by PID and ItemID, shared by all product rows in this call. Once
            // an entry is created, later rows read its reduced AccountQty instead of the database
            // value.
            var materialStock = new List<MaterialStock>();
            // Output position. It advances only for rows that are actually added to rtnField.
            int rowIndex = 0;
            // round is the configured number of decimal digits for quantities, and r is 10 to that
            // power; for example, 2 digits gives r = 100.
            int round = DigitConfigSetting.GetRountDigit(DigitType.Qty);
            decimal r = System.Convert.ToDecimal(Math.Pow(10, round));
            foreach (var row in inputs)
            {
                // An unselected row keeps its materials for display but does not take any stock
                // from materialStock.
                if (!row.Selected)
                {
                    row.RowIndex = rowIndex;
                    row.DoneQty = 0;
                    rtnField.SelfMadeDoneProduct.Add(row);
                    IEnumerator<SelfMadeDoneMaterial> materialListIt = materialList.Where(s => s.BillNumberID == row.BillNumberID && s.BillType == row.BillType && s.RelativeProductRowID == row.RelativeProductRowID).GetEnumerator();
                    while (materialListIt.MoveNext())
                    {
                        SelfMadeDoneMaterial materialrow = materialListIt.Current;
                        // Looks for an earlier row of the same material by ShowOrder; if one
                        // exists, the stock it leaves after its usage is shown on this material row.
                        SelfMadeDoneMaterial? lastMaterialRow = materialList.Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID && s.ShowOrder < materialrow.ShowOrder).LastOrDefault();
                        if (lastMaterialRow != null)
                        {
                            materialrow.AccountQty = lastMaterialRow.AccountQty - lastMaterialRow.UsedQty;
                        }
                        rtnField.SelfMadeDoneMaterial.Add(materialrow);
                    }
                    rowIndex++;
                    continue;
                }
                // These locals are compared against _BillNumberID and _RelativeProductRowID so the
                // per-row completion state can be reset.
                long BillNumberID = row.BillNumberID;
                var RelativeProductRowID = row.RelativeProductRowID;
                // -1 means no completion has been computed yet. A row that is still at -1 after
                // its materials are checked is left out of the output.
                decimal completion = -1;
                decimal completionTemp = -1;
                List<SelfMadeDoneMaterial>? selectedMaterial = materialList.Where(s => s.BillNumberID == row.BillNumberID && s.BillType == row.BillType && s.RelativeProductRowID == row.RelativeProductRowID).ToList();
                if (selectedMaterial == null)
                {
                    continue;
                }
                // Groups this row's materials by PID and ItemID and sums UnReachQty and Qty. A
                // material that appears on several BOM lines is therefore limited as a single
                // need.
                var accountListNew = materialList.Where(s => s.BillNumberID == row.BillNumberID && s.BillType == row.BillType && s.RelativeProductRowID == row.RelativeProductRowID).GroupBy(s => new { s.PID, s.ItemID }).Select(g => new { g.Key.PID, g.Key.ItemID, UnReachQty = g.Sum(s => s.UnReachQty), Qty = g.Sum(s => s.Qty) }).ToList();
                if (accountListNew == null)
                {
                    continue;
                }
                // Both start at -1 and are set to this row's keys after the first material. In
                // practice the reset below runs only on the first material of each row.
                System.Int64 _BillNumberID = -1;
                System.Int64 _RelativeProductRowID = -1;
                // True once completionTemp holds a baseline to take the minimum against.
                var backupRound = false;
                decimal curAccountQty = 0;
                foreach (var materialrow in accountListNew)
                {
                    bool isnew = true;
                    if (materialStock.Count > 0)
                    {
                        // An existing entry means an earlier row has already counted this
                        // material, so its reduced stock is used.
                        MaterialStock? afterStock = materialStock.Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID).FirstOrDefault();
                        if (afterStock != null)
                        {
                            isnew = false;
                            curAccountQty = afterStock.AccountQty;
                        }

                    }
                    if (isnew)
                    {
                        // A new entry is seeded from the first matching row anywhere in
                        // materialList, not only from this order. Its current, initial and
                        // in-progress stock all start equal, and FirstCalculate is set so the
                        // display pass knows to start fresh.
                        MaterialStock neweMaterTemp = new MaterialStock();
                        neweMaterTemp.PID = materialrow.PID;
                        neweMaterTemp.ItemID = materialrow.ItemID;
                        SelfMadeDoneMaterial? selMaterial = materialList.Where(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID).FirstOrDefault();
                        neweMaterTemp.AccountQty = selMaterial == null ? 0 : selMaterial.AccountQty;
                        neweMaterTemp.IniAccountQty = neweMaterTemp.AccountQty;
                        neweMaterTemp.InProgressAccountQty = neweMaterTemp.AccountQty;
                        neweMaterTemp.FirstCalculate = true;
                        curAccountQty = neweMaterTemp.AccountQty;
                        materialStock.Add(neweMaterTemp);
                    }
                    row.ProductQty = row.Qty;
                    if (BillNumberID != _BillNumberID || RelativeProductRowID != _RelativeProductRowID)
                    {
                        completion = -1;
                        completionTemp = -1;
                        backupRound = false;
                    }
                    //基数为0情况
                    if ((materialrow.UnReachQty == 0) || (row.UnReachQty == 0))
                    {
                        // If nothing is outstanding on either side, this material sets no limit.
                        // The first such material sets the baseline to the row's full unreached
                        // quantity; later ones leave completion unchanged.
                        if (!backupRound)
                        {
                            if (rounding)
                            {
                                completion = Math.Floor(row.UnReachQty);
                            }
                            else
                            {
                                completion = row.UnReachQty;
                            }
                            backupRound = true;
                            completionTemp = completion;
                        }
                    }
                    else if (((materialrow.UnReachQty) / (row.UnReachQty)) == 0)
                    {
                        // A per-set ratio that divides out to zero forces zero sets for this row.
                        completion = 0;
                        backupRound = true;
                        completionTemp = completion;
                    }
                    else if (curAccountQty <= 0)
                    {
                        // If stock is already used up, or there was none to begin with, the row
                        // can complete zero sets.
                        completion = 0;
                        backupRound = true;
                        completionTemp = completion;
                    }
                    else if (curAccountQty > materialrow.UnReachQty)
                    {
                        // Stock above this material's outstanding need is enough to cover the
                        // product's whole remaining quantity.
                        if (rounding)
                        {
                            completion = Math.Floor(row.UnReachQty);
                        }
                        else
                        {
                            completion = row.UnReachQty;
                        }
                    }
                    else if (row.UnReachQty != 0 && (materialrow.UnReachQty / row.UnReachQty) != 0)
                    {
                        if (rounding)
                        {
                            // Completion is the stock divided by the per-set need,
                            // materialrow.UnReachQty / row.UnReachQty. Example: a need of 9 for 4
                            // unreached sets is 2.25 per set, and stock of 7 gives 7 / 2.25 =
                            // 3.11…, floored to 3.
                            completion = Math.Floor((curAccountQty / (materialrow.UnReachQty / row.UnReachQty)));
                        }
                        else
                        {
                            // The quotient is truncated, not rounded, to round decimals. With
                            // round = 2, 3.111… × 100 floors to 311, and 311 / 100 = 3.11 before
                            // ToQty.
                            var tmp = (long)Math.Floor(curAccountQty / (materialrow.UnReachQty / row.UnReachQty) * r) / r;
                            completion = tmp.ToQty();
                        }
                    }
                    // The first non-negative completion becomes the baseline. After that,
                    // completionTemp keeps the minimum across materials, so the scarcest material
                    // limits the row. Example: if material A allows 5 sets and B allows 3,
                    // completion ends at 3.
                    if (completion >= 0 && backupRound == false)
                    {
                        completionTemp = completion;
                        backupRound = true;
                    }
                    if (backupRound == true)
                    {
                        if (completion > completionTemp)
                        {
                            completion = completionTemp;
                        }
                        else
                        {
                            completionTemp = completion;
                        }
                    }

                    _BillNumberID = BillNumberID;
                    _RelativeProductRowID = RelativeProductRowID;
                }
                // A row can never complete more than its own unreached quantity, whatever its
                // materials allow.
                if (completion > row.UnReachQty)
                {
                    if (rounding)
                    {
                        completion = Math.Floor(row.UnReachQty);
                    }
                    else
                    {
                        completion = row.UnReachQty;
                    }
                }
                // A row with no material rows stays at -1. It is not renumbered and is not added
                // to rtnField.
                if (completion >= 0)
                {
                    row.DoneQty = completion;
                    // Takes this row's usage out of the shared stock so that later product rows
                    // see only what is left.
                    var selectedMaterialIt = accountListNew.GetEnumerator();
                    while (selectedMaterialIt.MoveNext())
                    {
                        var materialrow = selectedMaterialIt.Current;
                        if (materialStock.Count(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID) > 0)
                        {
                            var stockKey = materialStock.First(s => s.PID == materialrow.PID && s.ItemID == materialrow.ItemID);
                            decimal used = 0;
                            if (materialrow.UnReachQty > 0)
                            {
                                // Finishing every outstanding set uses the material's whole
                                // outstanding quantity. Otherwise usage is the summed BOM quantity
                                // per product unit times the sets done; for example, Qty 20
                                // against a row Qty of 10 with completion 3 gives 6.
                                if (completion == row.UnReachQty)
                                {
                                    used = materialrow.UnReachQty;
                                }
                                else
                                {
                                    used = Convert.ToDecimal(materialrow.Qty / row.Qty * completion).ToQty();
                                }
                                stockKey.AccountQty -= used;
                                // Stock is kept at zero or above, so later rows fall into the
                                // curAccountQty <= 0 case.
                                if (stockKey.AccountQty < 0)
                                {
                                    stockKey.AccountQty = 0;
                                }
                            }
                        }
                    }

                    // Second pass over the ungrouped material rows. It records each row's usage
                    // and the stock that remains visible to it.
                    IEnumerator<SelfMadeDoneMaterial> materialListIt = selectedMaterial.GetEnumerator();
                    while (materialListIt.MoveNext())
                    {
                        var eachMaterialRow = materialListIt.Current;
                        eachMaterialRow.ProductDoneQty = completion;
                        MaterialStock? materialStockRow = materialStock.Where(s => s.PID == eachMaterialRow.PID && s.ItemID == eachMaterialRow.ItemID).FirstOrDefault();
                        if (materialStockRow != null)
                        {
                            if (materialStockRow.FirstCalculate)
                            {
                                // Only this order's first row for a material starts the
                                // running display. Later rows subtract the previous row's usage
                                // from InProgressAccountQty, so the values shown reflect
                                // allocation order.
                                SelfMadeDoneMaterial? lastmaterialRow = selectedMaterial.Where(s => s.PID == eachMaterialRow.PID && s.ItemID == eachMaterialRow.ItemID).FirstOrDefault();
                                // When FirstCalculate is set, only the first of this order's rows
                                // for the material records usage. Any other matching row is added
                                // without usage.
                                if (eachMaterialRow.BillNumberID == lastmaterialRow.BillNumberID && eachMaterialRow.ID == lastmaterialRow.ID)
                                {
                                    materialStockRow.FirstCalculate = false;
                                    if (eachMaterialRow.UnReachQty > 0)
                                    {
                                        if (completion == row.UnReachQty)
                                        {
                                            materialStockRow.LastRowQty = eachMaterialRow.UnReachQty;
                                        }
                                        else
                                        {
                                            materialStockRow.LastRowQty = Convert.ToDecimal(eachMaterialRow.Qty / row.Qty * completion).ToQty();
                                        }
                                        // LastRowQty holds the usage of the latest recorded row,
                                        // which the next row for the same material subtracts.
                                        materialStockRow.LastRowProductQty = row.Qty;
                                        materialStockRow.LastSetsQty = completion;
                                        eachMaterialRow.UsedQty = materialStockRow.LastRowQty;

                                    }
                                    else
                                    {
                                        materialStockRow.LastRowProductQty = row.Qty;
                                        materialStockRow.LastSetsQty = 0;
                                        materialStockRow.LastRowQty = 0;
                                        eachMaterialRow.UsedQty = 0;
                                    }
                                }

                            }
                            else
                            {
                                // A later row shows InProgressAccountQty minus the previous row's
                                // usage as its available stock, then records its own usage. If
                                // row.Qty is zero, this is skipped and the row keeps its returned
                                // AccountQty.
                                var tmpAccountQty = materialStockRow.InProgressAccountQty;
                                if (row.Qty > 0)
                                {
                                    tmpAccountQty = tmpAccountQty - materialStockRow.LastRowQty;
                                    eachMaterialRow.AccountQty = tmpAccountQty;
                                    materialStockRow.InProgressAccountQty = tmpAccountQty;

                                    if (eachMaterialRow.UnReachQty > 0)
                                    {
                                        if (completion == row.UnReachQty)
                                        {
                                            materialStockRow.LastRowQty = eachMaterialRow.UnReachQty;
                                        }
                                        else
                                        {
                                            materialStockRow.LastRowQty = Convert.ToDecimal(eachMaterialRow.Qty / row.Qty * completion).ToQty();
                                        }
                                        materialStockRow.LastRowProductQty = row.Qty;
                                        materialStockRow.LastSetsQty = completion;
                                        eachMaterialRow.UsedQty = materialStockRow.LastRowQty;

                                    }
                                    else
                                    {
                                        materialStockRow.LastRowProductQty = row.Qty;
                                        materialStockRow.LastSetsQty = 0;
                                        materialStockRow.LastRowQty = 0;
                                        eachMaterialRow.UsedQty = 0;
                                    }
                                }
                            }
                            // Only material rows that have a stock entry for their PID and ItemID
                            // are added to the output. Each one carries the row's completion as
                            // its DoneQty.
                            eachMaterialRow.DoneQty = completion;
                            rtnField.SelfMadeDoneMaterial.Add(eachMaterialRow);
                        }
                    }
                    // Selected rows are numbered only after their materials are processed, in the
                    // same sequence as unselected rows.
                    row.RowIndex = rowIndex;
                    rowIndex++;
                    rtnField.SelfMadeDoneProduct.Add(row);


                }

            }

            // The caller receives the input and material lists themselves, carrying every change
            // made above.
            ResultOutput rtn = new ResultOutput();
            SelfMadeDoneEntity rtnData = new SelfMadeDoneEntity();
            rtnData.SelfMadeDoneProduct = inputs;
            rtnData.SelfMadeDoneMaterial = materialList;
            rtn.ResultData = rtnData;
            // Reports failure when no material row was collected for display, whether from
            // selected or unselected rows.
            if (rtnField.SelfMadeDoneMaterial.Count == 0)
            {
                rtn.Failure("生产库存齐套计算失败，请确认后重试！");
            }
            else
            {
                rtn.Success("生产库存齐套计算成功！");
            }
            return rtn;
        }
    }
}
