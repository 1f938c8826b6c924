/*
 * Turns query rows into one of three views, picked by the display mode: the rows as loaded
 * (detail), one total row per product (master), or one row per product color with a quantity
 * column for each size (standard). The rows must already be sorted so that each product's rows are
 * adjacent, each color's rows are adjacent within its product, and each size's rows are adjacent
 * within its color. AfterLoad checks the columns first. _ProcessDataTable then scans the rows into
 * three index tables that record the row range of each group, and the return-table builders sum
 * those ranges. A standard load needs the per-product size lists from GetSizeInfoList and the
 * width from GetMaxSizeCount, because these fix the size columns. SetState switches the mode.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using Galbenia.Web.Script;
using Galbenia.Web.DataSources;

namespace Galbenia.Dress
{
    /// <summary>
    /// Serializable, but the three index tables are NonSerialized. After deserialization they are
    /// null until the next non-detail AfterLoad rebuilds them. The settings, the mode, the size
    /// cache and the other-field list are kept.
    /// </summary>
    [Serializable]
    public abstract class Dress2DbPagerDataSourceBase : DbPagerDataSourceBase, IPagerDataState
        , IPagerDataAfterLoad
        , IPagerDataCalcSummary
        , IDressGrid2PagerData
    {
        private const string STR_QtyExpandColumnName = "qtyExpand";
        /// <summary>
        /// Every index table carries four int columns: the first source row and the source row
        /// count of a group, and the first row and the row count of its child groups in the next
        /// index table down.
        /// </summary>
        private const string STR_DetailRowIndexField = "_detailRowIndex";
        private const string STR_DetailRowCountField = "_detailRowCount";
        private const string STR_SubRowIndexField = "_subRowIndex";
        private const string STR_SubRowCountField = "_subRowCount";

        /// <summary>
        /// Starts as Detail, so AfterLoad passes the loaded rows through unchanged. Only SetState
        /// with the UpdateMode command changes it.
        /// </summary>
        private Dress2DisplayMode displayMode;
        /// <summary>
        /// Must be set before loading. While it is null, AfterLoad returns an empty table and
        /// GetSizeInfoList returns the cache without filling it.
        /// </summary>
        private DressGrid2Settings gridSetting;
        /// <summary>
        /// Maps a product id string to the list of its size names, in first-seen order.
        /// GetSizeInfoList fills it once and the standard view reads it.
        /// </summary>
        private IHashObject sizeInfoCache;
        /// <summary>
        /// Zero means not yet computed. GetMaxSizeCount fills it, and _CreateDataTable adds that
        /// many size quantity columns to the standard view.
        /// </summary>
        private int maxSizeCount;
        /// <summary>
        /// Names of the source columns that are not in the must, discount or tax lists. The list is
        /// rebuilt on each non-detail AfterLoad, and these values are copied from each group's
        /// first row into the result.
        /// </summary>
        private readonly IList<string> otherFields;

        /// <summary>
        /// Index tables for master (one row per product), standard (one row per product color) and
        /// detail (one row per size run). _ProcessDataTable rebuilds them on every non-detail load.
        /// </summary>
        [NonSerialized]
        private DataTable _DtStandard;

        [NonSerialized]
        private DataTable _DtMaster;

        [NonSerialized]
        private DataTable _DtDetail;

        /// <summary>
        /// 对指定数据库的指定SQL语句进行分页获取
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public Dress2DbPagerDataSourceBase(string connectionString)
            : base(connectionString)
        {
            this.gridSetting = null;
            this.maxSizeCount = 0;
            this.otherFields = new List<string>();
            this.sizeInfoCache = new HashObject();
            displayMode = Dress2DisplayMode.Detail;
        }

        public DressGrid2Settings GridSetting
        {
            get { return this.gridSetting; }
            set { this.gridSetting = value; }
        }


        /// <summary>
        /// 查询数据是否显示折扣列
        /// </summary>
        /// <returns>是否显示</returns>
        private bool IsShowDiscount()
        {
            // Returns false as soon as any discount column name is null or empty, so blanking one
            // name hides all discount columns and skips the discount math. With the four default
            // names it returns true.
            IList<string> discountFileds = this.gridSetting.DiscountFields;
            for (int i = 0; i < discountFileds.Count; i++)
            {
                if (string.IsNullOrEmpty(discountFileds[i]))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 查询数据是否显示税金列
        /// </summary>
        /// <returns>是否显示</returns>
        private bool IsShowTax()
        {
            // Same rule as IsShowDiscount, applied to the four tax names.
            IList<string> taxFieleds = this.gridSetting.TaxFields;
            for (int i = 0; i < taxFieleds.Count; i++)
            {
                if (string.IsNullOrEmpty(taxFieleds[i]))
                {
                    return false;
                }
            }
            return true;
        }


        public override object GetItemList(int first, int count)
        {
            return base.GetItemList(first, count);
        }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            return new DataTable();
        }

        #region 数量行展开相关方法

        /// <summary>
        /// Builds a size quantity column name from the size's position in its product's size list;
        /// for example, index 2 gives qtyExpand_2. The standard view creates and fills columns with
        /// these names.
        /// </summary>
        private static string _GetExpandFieldName(int index)
        {
            return _GetExpandFieldName(STR_QtyExpandColumnName, index);
        }


        private static string _GetExpandFieldName(string expandName, int index)
        {
            return string.Format("{0}_{1}", expandName, index);
        }

        #endregion

        /// <summary>
        /// 校验数据集中是否存在必须存在的基本字段,如果不存在抛出异常
        /// </summary>
        /// <param name="table">数据源</param>
        private bool CheckColumn(DataTable table)
        {
            // A null table yields false, which AfterLoad turns into an empty result. A must-field
            // name that is null or empty, or that the table lacks, throws instead.
            if (table == null)
            {
                return false;
            }

            // With default settings the unit quantity and unit rate names are null, so this throws
            // unless both have been assigned.
            IList<string> mustFields = this.gridSetting.MustFields;
            foreach (string mustField in mustFields)
            {
                if (string.IsNullOrEmpty(mustField) || !table.Columns.Contains(mustField))
                {
                    throw new Exception(string.Format("二次开发错误，数据源中不存在列名为{0}的列，请确认。", mustField));
                }
            }
            return true;
        }


        /// <summary>
        /// 把字段集中除了必须字段、折扣字段、税金字段的列存入变量中备用
        /// </summary>
        /// <param name="table">字段全集</param>
        private void _GetOtherFields(DataTable table)
        {
            // Cleared first because the list lives across loads. List.Contains compares names
            // exactly, so a column that differs from a configured name only in letter case counts
            // as an other field.
            otherFields.Clear();
            foreach (DataColumn dc in table.Columns)
            {
                if (!this.gridSetting.MustFields.Contains(dc.ColumnName)
                    && !this.gridSetting.DiscountFields.Contains(dc.ColumnName)
                    && !this.gridSetting.TaxFields.Contains(dc.ColumnName))
                {
                    otherFields.Add(dc.ColumnName);
                }
            }
        }


        #region 构造第一次分析表
        /// <summary>
        /// The master layout holds only the product id. Standard adds the color id, and detail adds
        /// the color id, size id and size name. Each layout ends with the four int range columns
        /// that _SetIndexTableRowData fills.
        /// </summary>
        private DataTable _GetIndexDataTable(Dress2DisplayMode ddm)
        {
            DataTable dtMaster = new DataTable();
            dtMaster.Columns.Add(this.gridSetting.PtypeIdField, typeof(string));
            if (ddm == Dress2DisplayMode.Standard)
            {
                dtMaster.Columns.Add(this.gridSetting.ColorIdField, typeof(string));
            }
            else if (ddm == Dress2DisplayMode.Detail)
            {
                dtMaster.Columns.Add(this.gridSetting.ColorIdField, typeof(string));
                dtMaster.Columns.Add(this.gridSetting.SizeIdField, typeof(string));
                dtMaster.Columns.Add(this.gridSetting.SizeNameField, typeof(string));
            }

            dtMaster.Columns.Add(STR_DetailRowIndexField, typeof(int));
            dtMaster.Columns.Add(STR_DetailRowCountField, typeof(int));
            dtMaster.Columns.Add(STR_SubRowIndexField, typeof(int));
            dtMaster.Columns.Add(STR_SubRowCountField, typeof(int));
            return dtMaster;

        }
        #endregion

        /// <summary>
        /// 数据加载后汇总数据
        /// </summary>
        /// <param name="table">数据表</param>
        /// <returns>服务器分页完成后的数据表</returns>
        /// <remarks>继承类实现本方法，以引发数据获取后汇总，默认不汇总</remarks>
        protected virtual DataTable DoAfterLoad(DataTable table)
        {
            return table;
        }


        DataTable IPagerDataAfterLoad.AfterLoad(DbHelper dbHelper, DataTable table)
        {
            // Missing settings or a null table give an empty table with no columns rather than an
            // error. A table that lacks a must field throws from CheckColumn.
            if (this.gridSetting == null || !this.CheckColumn(table))
            {
                return new DataTable();
            }
            // Detail mode needs no grouping, so the loaded rows go straight to the hook. Master
            // and standard need the index tables first, because the return builders read them.
            if (Dress2DisplayMode.Detail == displayMode)
            {
                return this.DoAfterLoad(table);
            }

            // Fills the three index fields through out parameters. _GetReturnDataTable reads those
            // fields, so this call must come first.
            this._ProcessDataTable(table, out _DtMaster, out _DtStandard, out _DtDetail);
            DataTable dtReturn = this._GetReturnDataTable(table);
            return this.DoAfterLoad(dtReturn);
        }



        /// <summary>
        /// 构造款号、色号、明细三级索引表
        /// </summary>
        /// <param name="table">数据源</param>
        private void _ProcessDataTable(DataTable table,
            out DataTable dtMaster, out DataTable dtStandard, out DataTable dtDetail)
        {
            // Refreshed here because _CreateDataTable and the row builders read otherFields later
            // in the same load.
            this._GetOtherFields(table);
            dtMaster = this._GetIndexDataTable(Dress2DisplayMode.Master);
            dtStandard = this._GetIndexDataTable(Dress2DisplayMode.Standard);
            dtDetail = this._GetIndexDataTable(Dress2DisplayMode.Detail);

            // These are the running row counts of the standard and detail index tables. A parent
            // records its child range as the count before its children were added and the count
            // after.
            int countStandard = 0;
            int countDetail = 0;

            int productIndex = 0;
            int bigIndex, toIndex;//行的索引

            // Each pass handles one product run, and productIndex then jumps to the first row of
            // the next product. The loop ends when that index runs past the table. Runs are found
            // only among adjacent rows.
            while (this.GetProductIndex(table, productIndex, out bigIndex, out toIndex))
            {
                productIndex = toIndex + 1;

                var subRowFromIndex = countStandard;
                #region style表行数据

                DataRow drMaster = dtMaster.NewRow();
                var midIndex = bigIndex;

                int fromIndex, colorToIndex;
                // _GetProductColorIndex returns true for any in-range start, even one in the next
                // product. The break below, not the loop test, ends the colors of this product.
                while (this._GetProductColorIndex(table, midIndex, out fromIndex, out colorToIndex))
                {
                    var subRowFromIndexDetail = countDetail;

                    #region color表行数据

                    DataRow drStandard = dtStandard.NewRow();
                    var smallIndex = fromIndex;
                    int smallFromIndex, smallToIndex;
                    // Same pattern one level down: each size run inside the color run becomes a
                    // detail index row, and the break stops the scan from crossing into the next
                    // color.
                    while (this._GetProductSizeIndex(table, smallIndex, out smallFromIndex, out smallToIndex))
                    {
                        #region detail数据
                        DataRow drDetail = dtDetail.NewRow();

                        // Only the source range of detail index rows is read later, by
                        // _SetStandardReturnTableRowDetail.
                        this._SetIndexTableRowData(drDetail, table, smallFromIndex, smallToIndex, smallFromIndex, smallToIndex);
                        

                        dtDetail.Rows.Add(drDetail);
                        #endregion
                        countDetail++;

                        smallIndex = smallToIndex + 1;
                        if (smallIndex > colorToIndex)
                            break;
                    }
                    

                    // The standard row spans the whole color run in the source and the detail rows
                    // added for it. Example: for rows P1/red/S, P1/red/M, P1/blue/S, P2/red/S, red
                    // covers source 0..1 (count 2) and detail rows 0..1, and blue covers source 2
                    // and detail row 2. P1's master row covers source 0..2 and standard rows 0..1,
                    // and P2's covers source 3 and standard row 2.
                    this._SetIndexTableRowData(drStandard, table, fromIndex, colorToIndex, subRowFromIndexDetail, countDetail);

                    dtStandard.Rows.Add(drStandard);
                    #endregion
                    countStandard++;

                    midIndex = colorToIndex + 1;
                    if (midIndex > toIndex)
                        break;
                }

                

                // Written only after its colors, because the end of its standard range,
                // countStandard, is known only then.
                this._SetIndexTableRowData(drMaster, table, bigIndex, toIndex, subRowFromIndex, countStandard);

                dtMaster.Rows.Add(drMaster);
                #endregion
            }
        }



        private void _SetIndexTableRowData(DataRow dr
            , DataTable dtSource
            , int fromIndex
            , int toIndex
            , int subRowFromIndex
            , int subRowCount)
        {
            // Key fields come from the group's first source row. Columns that the index table
            // lacks are skipped, which lets one method serve all three layouts.
            DataRow row = dtSource.Rows[fromIndex];
            dr[this.gridSetting.PtypeIdField] = row[this.gridSetting.PtypeIdField];
            var drColumns = dr.Table.Columns;
            if (drColumns.Contains(this.gridSetting.ColorIdField))
            {
                dr[this.gridSetting.ColorIdField] = row[this.gridSetting.ColorIdField];
            }
            if (drColumns.Contains(this.gridSetting.SizeIdField))
            {
                dr[this.gridSetting.SizeIdField] = row[this.gridSetting.SizeIdField];
            }
            if (drColumns.Contains(this.gridSetting.SizeNameField))
            {
                dr[this.gridSetting.SizeNameField] = row[this.gridSetting.SizeNameField];
            }
            // The source range is inclusive, so 0..2 gives a count of 3. subRowCount is an
            // exclusive end, so a start of 0 and an end of 2 give a count of 2.
            dr[STR_DetailRowIndexField] = fromIndex;
            dr[STR_DetailRowCountField] = toIndex - fromIndex + 1;
            dr[STR_SubRowIndexField] = subRowFromIndex;
            dr[STR_SubRowCountField] = subRowCount - subRowFromIndex;
        }



        /// <summary>
        /// 取得款号从属行索引
        /// </summary>
        /// <param name="dt">第一个分析表</param>
        /// <param name="nowIndex">输入行索引</param>
        /// <param name="fromIndex">上界索引</param>
        /// <param name="toIndex">下届索引</param>
        /// <returns>当前行是否正确</returns>
        private bool GetProductIndex(DataTable dt, int nowIndex, out int fromIndex, out int toIndex)
        {
            // Widens nowIndex both ways over rows whose product id text matches, and returns the
            // inclusive bounds. It returns false only when nowIndex is outside the table, which
            // ends the caller's loop. The caller always passes the row after the previous
            // product's run, so fromIndex comes back equal to nowIndex.
            fromIndex=nowIndex;
            toIndex = nowIndex;
            if(!CheckDataTableBoundary(dt, nowIndex))
                return false;

            DataRow row = dt.Rows[nowIndex];

            fromIndex--;
            while (fromIndex>0)
            {
                bool bsame = CheckSame(row, dt.Rows[fromIndex], this.gridSetting.PtypeIdField);
                if(!bsame)
                    break;

                fromIndex--;
            }
            fromIndex++;
            //---------------------------
            toIndex++;
            // Stops at the first different product or at the table end. toIndex is then one past
            // the run and is stepped back, so a lone row gives from equal to to.
            while (toIndex < dt.Rows.Count)
            {
                bool bsame = CheckSame(row, dt.Rows[toIndex], this.gridSetting.PtypeIdField);
                if(!bsame)
                    break;
                
                toIndex++;
            }
            toIndex--;
            return true;
        }

        /// <summary>
        /// 取得尺码从属行索引
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="nowIndex">输入行索引</param>
        /// <param name="fromIndex">上界索引</param>
        /// <param name="toIndex">下界索引</param>
        /// <returns>当前行索引是否正确</returns>
        private bool _GetProductSizeIndex(DataTable dt, int nowIndex, out int fromIndex, out int toIndex)
        {
            // Same bounds search as GetProductIndex, but rows must match on product, color and
            // size id. Neighbours outside the table count as different, so the scans stop at -1
            // and at the row count.
            fromIndex=nowIndex;
            toIndex=nowIndex;
            if(!CheckDataTableBoundary(dt, nowIndex))
                return false;

            fromIndex--;
            while (this._CheckProductAndSizeSame(dt, nowIndex, fromIndex))
            {
                fromIndex--;
            }
            fromIndex++;
            //--------------------------
            toIndex++;
            while (this._CheckProductAndSizeSame(dt, nowIndex, toIndex))
            {
                toIndex++;
            }
            toIndex--;
            return true;
        }

        private bool _CheckProductAndSizeSame(DataTable dt, int indexA, int indexB)
        {
            // Product and color must match before size, so equal size ids under another color
            // don't join the run.
            if(!this._CheckProductAndColorSame(dt, indexA, indexB))
                return false;
            if(!this._CheckSame(dt, indexA, indexB, this.gridSetting.SizeIdField))
                return false;
            return true;
        }

        /// <summary>
        /// Finds the run of adjacent rows that share product and color with nowIndex, in the same
        /// way as _GetProductSizeIndex.
        /// </summary>
        private bool _GetProductColorIndex(DataTable dt, int nowIndex, out int fromIndex, out int toIndex)
        {
            fromIndex = nowIndex;
            toIndex = nowIndex;
            if(!CheckDataTableBoundary(dt, nowIndex))
                return false;
            fromIndex--;
            while (this._CheckProductAndColorSame(dt, nowIndex, fromIndex))
            {
                fromIndex--;
            }
            fromIndex++;
            //--------------------
            toIndex++;
            while(this._CheckProductAndColorSame(dt, nowIndex, toIndex))
            {
                toIndex++;
            }
            toIndex--;
            return true;
        }

        private bool _CheckProductAndColorSame(DataTable dt, int indexA,int indexB)
        {
            if (!this._CheckSame(dt, indexA, indexB, this.gridSetting.PtypeIdField))
                return false;
            if (!this._CheckSame(dt, indexA, indexB, this.gridSetting.ColorIdField))
                return false;
            return true;
        }

        private bool _CheckSame(DataTable dt, int indexA, int indexB, string fieldName)
        {
            // Any index outside the table counts as different, which is what ends the bound scans
            // at the table edges.
            if (!CheckDataTableBoundary(dt, indexA))
                return false;
            if (!CheckDataTableBoundary(dt, indexB))
                return false;
            DataRow rowA = dt.Rows[indexA];
            DataRow rowB = dt.Rows[indexB];
            return CheckSame(rowA, rowB, fieldName);
        }

        /// <summary>
        /// Compares the two values as text with ordinal, case-sensitive equality. A DBNull
        /// therefore matches an empty string, and the number 1 matches the string "1".
        /// </summary>
        private static bool CheckSame(DataRow drA, DataRow drB, string fieldName)
        {
            string fieldA = drA[fieldName].ToString();
            string fieldB = drB[fieldName].ToString();
            return fieldA.Equals(fieldB);
        }

        private static bool CheckDataTableBoundary(DataTable dt, int index)
        {
            if (index < 0)
                return false;
            if (index >= dt.Rows.Count)
                return false;

            return true;
        }

        private DataTable _GetReturnDataTable(DataTable table)
        {
            DataTable dtReturn=new DataTable();
            // AfterLoad never reaches this switch in detail mode. Any mode without a case falls
            // back to a table with no columns.
            switch (displayMode)
            {
                case Dress2DisplayMode.Master:
                    dtReturn = this._GetMasterReturnTable(table);
                    break;
                case Dress2DisplayMode.Standard:
                    dtReturn = this._GetStandardReturnTable(table);
                    break;
            }
            return dtReturn;
        }

        /// <summary>
        /// Column order is ids and names, then the size columns (standard only), then quantity,
        /// price and total. The discount and tax blocks follow when all their names are set, then
        /// the other fields. In standard mode maxSizeCount decides how many qtyExpand columns
        /// exist, so GetMaxSizeCount must run before the load; otherwise filling the size
        /// quantities hits a missing column.
        /// </summary>
        private DataTable _CreateDataTable(Dress2DisplayMode ddm)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(this.gridSetting.PtypeIdField, typeof(string));
            dt.Columns.Add(this.gridSetting.PfullnameField, typeof(string));
            if (ddm == Dress2DisplayMode.Standard)
            {
                dt.Columns.Add(this.gridSetting.ColorIdField, typeof(string));
                dt.Columns.Add(this.gridSetting.ColorNameField, typeof(string));
                for (int i = 0; i < this.maxSizeCount; i++)
                {
                    dt.Columns.Add(_GetExpandFieldName(i), typeof(decimal));
                }
            }
            //合计部分
            dt.Columns.Add(this.gridSetting.QtyField, typeof(decimal));
            dt.Columns.Add(this.gridSetting.PriceField, typeof(decimal));
            dt.Columns.Add(this.gridSetting.TotalField, typeof(decimal));
            //折扣
            if (IsShowDiscount())
            {
                dt.Columns.Add(this.gridSetting.DiscountField, typeof(decimal));
                dt.Columns.Add(this.gridSetting.DiscountPriceField, typeof(decimal));
                dt.Columns.Add(this.gridSetting.DiscountTaxPriceField, typeof(decimal));
                dt.Columns.Add(this.gridSetting.DiscountTotalField, typeof(decimal));
            }
            //税金
            if (IsShowTax())
            {
                dt.Columns.Add(this.gridSetting.TaxField, typeof(decimal));
                dt.Columns.Add(this.gridSetting.TaxPriceField, typeof(decimal));
                dt.Columns.Add(this.gridSetting.TaxTotalField, typeof(decimal));
                dt.Columns.Add(this.gridSetting.LastTotalField, typeof(decimal));
            }
            // Other fields are copied raw from the first source row of each group, into columns
            // typed as string whatever their source type.
            int len = this.otherFields.Count;
            for (int i = 0; i < len; i++)
            {
                dt.Columns.Add(this.otherFields[i], typeof(string));
            }
            return dt;
        }

        /// <summary>
        /// 获取款号行返回集
        /// </summary>
        /// <param name="dtSource">表类型对象</param>
        /// <returns>返回汇总处理而获得的表类型</returns>
        private DataTable _GetMasterReturnTable(DataTable dtSource)
        {
            // One output row per product. Each master index row supplies an inclusive source
            // range: the first row through the first row plus the count minus one.
            DataTable dt = _CreateDataTable(Dress2DisplayMode.Master);
            for (int i = 0; i < this._DtMaster.Rows.Count; i++)
            {
                int fromIndex = (int)this._DtMaster.Rows[i][STR_DetailRowIndexField];
                int rowCount = (int)this._DtMaster.Rows[i][STR_DetailRowCountField];
                this._AppendTotalRow(dtSource, fromIndex, fromIndex + rowCount - 1, dt);
            }
            return dt;
        }

        /// <summary>
        /// 合计一行数据，并且合计后添加到目标对象
        /// </summary>
        /// <param name="dtSource">原始对象</param>
        /// <param name="fromIndex">开始位置</param>
        /// <param name="toIndex">结束位置</param>
        /// <param name="dtTarget">目标对象</param>
        private void _AppendTotalRow(DataTable dtSource, int fromIndex, int toIndex, DataTable dtTarget)
        {
            DataRow drNew = dtTarget.NewRow();

            // DataTable.Compute can't limit an aggregate to a row range, so the range is first
            // copied into a clone of the source schema.
            DataTable dtComputeTable = _GetComputeTable(dtSource, fromIndex, toIndex);
            decimal total = Convert.ToDecimal(dtComputeTable.Compute(string.Format("SUM({0})", this.gridSetting.TotalField), ""));
            decimal qty = Convert.ToDecimal(dtComputeTable.Compute(string.Format("SUM({0})", this.gridSetting.QtyField), ""));
            // Price is the group's weighted average, total divided by quantity, or 0 when the
            // quantity is 0. Example: totals 100 and 50 with quantities 4 and 2 give total 150,
            // qty 6 and price 25.
            decimal price = Convert.ToDecimal(0).Equals(qty) ? 0 : total / qty;

            // Ids, names, discount and tax rates and the other fields all come from the group's
            // first row; only qty and total are summed over the group.
            DataRow drSource = dtSource.Rows[fromIndex];
            drNew[this.gridSetting.PtypeIdField] = drSource[this.gridSetting.PtypeIdField];
            drNew[this.gridSetting.PfullnameField] = drSource[this.gridSetting.PfullnameField];
            drNew[this.gridSetting.QtyField] = qty;
            drNew[this.gridSetting.TotalField] = total;
            // Price and total must be set before UpdateDiscount and UpdateTax run, because both
            // read them back from the new row, and UpdateTax reads the discounted values that
            // UpdateDiscount writes.
            drNew[this.gridSetting.PriceField] = price;

            //折扣和税金等需要特殊处理一下
            this.UpdateDiscount(drNew, drSource);
            //税金
            this.UpdateTax(drNew, drSource);

            for (int i = 0; i < this.otherFields.Count; i++)
            {
                drNew[otherFields[i]] = drSource[otherFields[i]];           
            }
            dtTarget.Rows.Add(drNew);
        }

        /// <summary>
        /// 更新折扣相关的数据
        /// </summary>
        /// <param name="row">目标行</param>
        /// <param name="dataRow">源数据行</param>
        private void UpdateDiscount(DataRow row, DataRow dataRow)
        {
            // When discount is hidden, its columns don't exist in the result, so this returns
            // before writing to them.
            if (!IsShowDiscount())
            {
                return;
            }
            // The rate is a percentage taken from the group's first row, and a DBNull there makes
            // Convert.ToDecimal throw. Example: discount 80 with price 25 and total 150 gives
            // factor 0.8, discounted price 20 and discounted total 120.
            decimal discount = Convert.ToDecimal(dataRow[gridSetting.DiscountField]);
            decimal price = Convert.ToDecimal(row[this.gridSetting.PriceField]);
            decimal total = Convert.ToDecimal(row[this.gridSetting.TotalField]);

            decimal gateway = discount / 100;
            row[gridSetting.DiscountField] = discount;
            row[gridSetting.DiscountPriceField] = gateway * price;// 折扣单价
            row[gridSetting.DiscountTotalField] = gateway * total;//折扣金额
        }

        /// <summary>
        /// 更新税金相关的值
        /// </summary>
        /// <param name="row">目标行</param>
        /// <param name="dataRow">源数据行</param>
        private void UpdateTax(DataRow row, DataRow dataRow)
        {
            if (!IsShowTax())
            {
                return;
            }
            decimal tax = Convert.ToDecimal(dataRow[gridSetting.TaxField]);//税金百分比
            decimal taxprice = 0;
            decimal tasktotal = 0;
            // Tax is a percentage added on top, so 13 gives factor 1.13. In the discount example,
            // the discounted total of 120 becomes a tax total of 135.6, and lastTotal holds 15.6,
            // the tax amount alone.
            decimal gateway = (tax + 100) / 100;
            // Tax applies to the discounted price and total when discount is shown, and to the
            // plain ones otherwise.
            if (IsShowDiscount())
            {
                taxprice = Convert.ToDecimal(row[gridSetting.DiscountPriceField]);//折扣单价
                tasktotal = Convert.ToDecimal(row[gridSetting.DiscountTotalField]);//折扣金额
            }
            else
            {
                taxprice = Convert.ToDecimal(row[gridSetting.PriceField]);
                tasktotal = Convert.ToDecimal(row[gridSetting.TotalField]);
            }
            row[gridSetting.TaxField] = tax;
            row[gridSetting.TaxPriceField] = gateway * taxprice;
            row[gridSetting.TaxTotalField] = gateway * tasktotal;
            row[gridSetting.LastTotalField] = (gateway * tasktotal) - tasktotal;
        }

        private DataTable _GetComputeTable(DataTable dtSource, int fromIndex, int toIndex)
        {
            // Clone copies only the schema, so Compute on the result sees just rows fromIndex
            // through toIndex, inclusive.
            DataTable dt = dtSource.Clone();
            for (int i = fromIndex; i <= toIndex; i++)
            {
                dt.ImportRow(dtSource.Rows[i]);
            }
            return dt;
        }

        private DataTable _GetStandardReturnTable(DataTable dtSource)
        {
            DataTable dtReturn = _CreateDataTable(Dress2DisplayMode.Standard);
            // For each product, its size list is looked up once, and each of its standard index
            // rows becomes one output row. A product missing from the size cache gets null, and
            // its rows get no size quantities.
            for (int i = 0; i < this._DtMaster.Rows.Count; i++)
            {
                DataRow drM = this._DtMaster.Rows[i];
                int subRowFromIndex = (int)drM[STR_SubRowIndexField];
                int subRowCount = (int)drM[STR_SubRowCountField];
                IList<string> sizeInfoList = GetSizeCacheById(drM[this.gridSetting.PtypeIdField].ToString());
                for (int j = subRowFromIndex; j < subRowFromIndex + subRowCount; j++)
                {
                    DataRow drNew = dtReturn.NewRow();
                    this._SetStandardReturnTableRow(drNew, dtSource, i, j, sizeInfoList);
                    dtReturn.Rows.Add(drNew);
                }
            }
            return dtReturn;
        }

        private void _SetStandardReturnTableRow(DataRow drNew,DataTable dtSource,int i,int j, IList<string> sizeInfoList)
        {
            DataRow drM = this._DtMaster.Rows[i];
            DataRow drS = this._DtStandard.Rows[j];
            int subRowFromIndex = (int)drM[STR_SubRowIndexField];
            int fromIndex = (int)drS[STR_DetailRowIndexField];
            int rowCount = (int)drS[STR_DetailRowCountField];
            // Sums the color run's source range the same way _AppendTotalRow sums a product. Price
            // is total over quantity, or 0 for zero quantity.
            DataTable dtComputeTable = this._GetComputeTable(dtSource, fromIndex, fromIndex + rowCount - 1);
            decimal total = Convert.ToDecimal(dtComputeTable.Compute(string.Format("SUM({0})", this.gridSetting.TotalField), ""));
            decimal qty = Convert.ToDecimal(dtComputeTable.Compute(string.Format("SUM({0})", this.gridSetting.QtyField), ""));

            DataRow drSource = dtSource.Rows[fromIndex];
            drNew[this.gridSetting.PtypeIdField] = drSource[this.gridSetting.PtypeIdField];
            drNew[this.gridSetting.PfullnameField] = drSource[this.gridSetting.PfullnameField];
            drNew[this.gridSetting.ColorIdField] = drSource[this.gridSetting.ColorIdField];
            drNew[this.gridSetting.ColorNameField] = drSource[this.gridSetting.ColorNameField];
            drNew[this.gridSetting.QtyField] = qty;
            drNew[this.gridSetting.TotalField] = total;
            if (Convert.ToDecimal(0).Equals(qty))
            {
                drNew[this.gridSetting.PriceField] = 0;
            }
            else
            {
                drNew[this.gridSetting.PriceField] = total / qty;
            }

            //折扣和税金等需要特殊处理一下
            this.UpdateDiscount(drNew, drSource);
            //税金
            this.UpdateTax(drNew, drSource);

            for (int i2 = 0; i2 < this.otherFields.Count; i2++)
            {
                drNew[otherFields[i2]] = drSource[otherFields[i2]];
            }

            // The size columns are filled last, from the detail index rows under standard row j.
            this._SetStandardReturnTableRowDetail(dtSource, sizeInfoList, j, drNew);
        }

        private void _SetStandardReturnTableRowDetail(DataTable dtSource, IList<string> sizeInfoList, int j, DataRow drNew)
        {
            DataRow drS = this._DtStandard.Rows[j];
            int subRowFromIndex = (int)drS[STR_SubRowIndexField];
            int subRowCount = (int)drS[STR_SubRowCountField];
            // With no cached sizes for the product, the size columns stay DBNull, not 0.
            if (sizeInfoList == null)
            {
                return;
            }

            // Each detail index row under this color is one size run, and the position of its size
            // name in the product's size list picks the column. Example: with sizes [S, M, L] and
            // red rows S qty 3 and M qty 2, qtyExpand_0 becomes 3 and qtyExpand_1 becomes 2.
            for (int i = subRowFromIndex; i < subRowFromIndex + subRowCount; i++)
            {
                DataRow drD = this._DtDetail.Rows[i];
                int fromIndex = (int)drD[STR_DetailRowIndexField];
                int rowCount = (int)drD[STR_DetailRowCountField];
                // The cast throws if the size name cell is DBNull.
                string sizeName = (string)drD[this.gridSetting.SizeNameField];
                // Returns −1 for a size not in the cached list, and such a size has no column.
                int sizeExpandIndex = sizeInfoList.IndexOf(sizeName);
                if (sizeExpandIndex < 0)
                {
                    continue;
                }
                decimal qtyExpandValue = this._GetTotalQty(dtSource, fromIndex, rowCount);
                string qtyExpandKey = _GetExpandFieldName(sizeExpandIndex);
                drNew[qtyExpandKey] = qtyExpandValue;
            }

            // Sizes that the product has but this color lacks get 0, so L above becomes
            // qtyExpand_2 = 0. Columns past the product's size count, up to maxSizeCount, stay
            // DBNull.
            for (int i = 0; i < sizeInfoList.Count; i++)
            {
                string qtyExpandKey = _GetExpandFieldName(i);
                object qtyExpandValue = drNew[qtyExpandKey];
                if (qtyExpandValue is DBNull)
                {
                    drNew[qtyExpandKey] = 0;
                }
            }
        }

        /// <summary>
        /// 计算指定数据集中指定索引的行的数量
        /// </summary>
        /// <param name="table">数据集</param>
        /// <param name="fromIndex">开始索引</param>
        /// <param name="rowCount">行数</param>
        /// <returns>行的数量之和</returns>
        private decimal _GetTotalQty(DataTable table, int fromIndex, int rowCount)
        {
            DataTable dtSubTable = _GetSubTable(table, fromIndex, rowCount);
            // Sums qty over the clipped range. A range with no rows makes Compute return DBNull,
            // which Convert.ToDecimal rejects.
            return Convert.ToDecimal(dtSubTable.Compute(string.Format("SUM({0})", this.gridSetting.QtyField), ""));
        }

        private static DataTable _GetSubTable(DataTable table, int fromIndex, int rowCount)
        {
            // A null table gives a table with no columns, a start past the end gives an empty
            // clone, and an end past the table is clipped. Example: with 10 rows, fromIndex 8 and
            // rowCount 5 give rows 8 and 9.
            if (table == null)
            {
                return new DataTable();
            }
            if (fromIndex >= table.Rows.Count)
            {
                return table.Clone();
            }
            int toIndex; //结束索引
            if (fromIndex + rowCount >= table.Rows.Count)
            {
                toIndex = table.Rows.Count - 1;
            }
            else
            {
                toIndex = fromIndex + rowCount - 1;
            }
            DataTable dtReturn = table.Clone();
            for (int i = fromIndex; i <= toIndex; i++)
            {
                dtReturn.ImportRow(table.Rows[i]);
            }
            return dtReturn;
        }

        private IList<string> GetSizeCacheById(string ptypeid)
        {
            // Returns null when the product id has no entry, which the standard view treats as
            // having no size columns to fill.
            return this.sizeInfoCache[ptypeid] as IList<string>;
        }


        void IPagerDataState.SetState(object state)
        {
            // The state must be an IHashObject. Only the UpdateMode command is acted on, and any
            // other command is ignored. The data must be a boxed int, because unboxing to int
            // fails for other numeric types. 0, 1 and 2 map to Master, Standard and Detail.
            IHashObject stateObjct = (IHashObject)state;
            string command = stateObjct.GetValue<string>("Command");
            object data = stateObjct.GetValue<object>("Data");
            switch (command)
            {
                case "UpdateMode":
                    this.displayMode = (Dress2DisplayMode)(int)data;
                    // A mode change leaves the size cache and maxSizeCount alone, so sizes
                    // computed earlier stay in use.
                    this.Orders = null;
                    this.InvalidateCache();
                    break;
            }
        }

        IHashObject IDressGrid2PagerData.GetSizeInfoList()
        {
            // The cache is filled once: if it already has entries, or there are no settings, it is
            // returned as it is, so later data changes don't refresh it. If a query yields no
            // rows, the cache stays empty and the next call queries again.
            if (this.sizeInfoCache.Count > 0 || this.gridSetting == null)
            {
                return this.sizeInfoCache;
            }

            // GetQueryData comes from the base class. Each row adds its size name to its product's
            // list unless it is already there, so list order is first appearance and fixes the
            // qtyExpand index. Example: rows P1/S, P1/M, P1/S, P2/L give P1 [S, M] and P2 [L].
            // Sizes are keyed by name text, and DBNull becomes an empty name.
            DataTable dt = this.GetQueryData(false);
            int rowCount = dt.Rows.Count;
            for (int pri = 0; pri < rowCount; pri++)
            {
                DataRow dr = dt.Rows[pri];
                string ptypeId = dr[this.gridSetting.PtypeIdField].ToString();
                string sizeId = dr[this.gridSetting.SizeIdField].ToString();
                string sizeName = dr[this.gridSetting.SizeNameField].ToString();
                if (!this.sizeInfoCache.ContainsKey(ptypeId))
                {
                    this.sizeInfoCache[ptypeId] = new List<string>();
                }
                IList<string> sizeOfProduct = this.sizeInfoCache[ptypeId] as List<string>;
                if (!sizeOfProduct.Contains(sizeName))
                {
                    sizeOfProduct.Add(sizeName);
                }
            }

            return this.sizeInfoCache;
        }


        int IDressGrid2PagerData.GetMaxSizeCount()
        {
            // Zero means not computed, so with an empty size cache it stays 0 and is recomputed on
            // each call; call GetSizeInfoList first. Once it is nonzero, it is never recomputed.
            // Example: P1 with 3 sizes and P2 with 5 give 5.
            if (maxSizeCount == 0)
            {
                foreach (var item in this.sizeInfoCache)
                {
                    IList<string> sizeOfProduct = item.Value as IList<string>;
                    int currentSizeCount = sizeOfProduct.Count;
                    if (currentSizeCount > maxSizeCount)
                    {
                        maxSizeCount = currentSizeCount;
                    }
                }
            }
            return maxSizeCount;
        }
    }
}
