/*
 * Reshapes each loaded DataTable for the dress grid according to the current display mode.
 * AfterLoad checks the required columns and rebuilds the per-product size lists; in Detail mode it
 * returns the rows unchanged. In the other modes it scans the rows into three index tables that
 * record runs of adjacent rows sharing product, product and color, or product, color and size. It
 * then sums each run into one row per product (Master) or per product and color with one quantity
 * column per size (Standard). The index tables, the other-field list and the size cache are shared
 * state that only reflects the most recent load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Galbenia.Web.Script;
using Galbenia.Web.DataSources;
using Galbenia.Web.Script.UI;

namespace Galbenia.Dress
{
    [Serializable]
    public abstract class DressDbPagerDataSourceBase :
        DbPagerDataSourceBase,
        IPagerDataState,
        IPagerDataAfterLoad,
        IPagerDataCalcSummary,
        IDressGridPagerData
    {


        #region 构造函数
        /// <summary>
        /// Starts in Detail mode with no settings; GridSetting must be assigned before a load,
        /// because AfterLoad returns an empty table while it is null.
        /// </summary>
        public DressDbPagerDataSourceBase(string connectionString)
			: base(connectionString)
		{
            this.gridSetting = null;
            this.maxSizeCount = 0;
            otherFields = new List<string>();
            sizeInfoCache = new HashObject();
            this.displayMode = DressDisplayMode.Detail;
        }
		#endregion

        /// <summary>
        /// Changed only through SetState's "UpdateMode" command; Detail skips all aggregation in
        /// AfterLoad.
        /// </summary>
        private DressDisplayMode displayMode;

        #region GridSetting
        private DressGridSettings gridSetting;
        public DressGridSettings GridSetting { 
            get { return gridSetting; } 
            set { gridSetting = value; } 
        }



        /// <summary>
        /// True only when every configured discount field name is non-empty; an empty list also
        /// yields true, so the discount columns are then added and filled.
        /// </summary>
        private bool IsShowDiscount() {
            IList<string> list = gridSetting.DiscountFields;
            for (int i = 0; i < list.Count; i++)
            {
                if (String.IsNullOrEmpty(list[i])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rule as IsShowDiscount, applied to the tax field names; it also decides whether
        /// UpdateTax runs.
        /// </summary>
        private bool IsShowTax()
        {
            IList<string> list = gridSetting.TaxFields;
            for (int i = 0; i < list.Count; i++)
            {
                if (String.IsNullOrEmpty(list[i]))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        public override object GetItemList(int first, int count)
        {
            return base.GetItemList(first,count);
        }

        /// <summary>
        /// Produces an empty table with no columns; a derived class supplies the real query by
        /// overriding it.
        /// </summary>
        protected override System.Data.DataTable DoQuery(DbHelper dbHelper)
        {
            return new DataTable();
        }
        #region 字段处理

        /// <summary>
        /// Names the per-size quantity columns of Standard mode, e.g. index 2 gives "qtyExpand_2";
        /// the index is a size's position in the product's size list.
        /// </summary>
        private static string _GetExpandFieldName(int index) {
            return _GetExpandFieldName("qtyExpand", index);
        }

        private static string _GetExpandFieldName(string expandName , int index) {
            return String.Format("{0}_{1}", expandName,index);
        }
        #endregion
        #region 获取索引等操作
        /// <summary>
        /// A null table gives false, which makes AfterLoad return an empty table; a blank or absent
        /// required column throws instead of returning false.
        /// </summary>
        private bool CheckColumn(DataTable table) {
            if (table == null) {
                return false;
            }
            IList<string> mustFields = this.gridSetting.MustFields;
            foreach (string fieldName in mustFields)
            {
                if(String.IsNullOrEmpty(fieldName) || !table.Columns.Contains(fieldName)){
                    throw new Exception(String.Format("二次开发错误，数据源中不存在列名为{0}的列，请确认。",fieldName));
                }
            }
            return true;
        }
        /// <summary>
        /// Source columns that are neither required, discount nor tax fields, in source column
        /// order; rebuilt before every aggregation and copied through by the merge hooks.
        /// </summary>
        private readonly IList<string> otherFields;
        /// <summary>
        /// 取得除去必须字段，优惠字段和税费字段的其它字段。
        /// </summary>
        private void _GetOtherFields(DataTable table)
        {
            otherFields.Clear();
            foreach (DataColumn column in table.Columns)
            {
                if (!(this.gridSetting.MustFields.Contains(column.ColumnName) 
                    || this.gridSetting.DiscountFields.Contains(column.ColumnName)
                    || this.gridSetting.TaxFields.Contains(column.ColumnName))
                  )
                {
                    otherFields.Add(column.ColumnName);
                }
            }
        }
        /// <summary>
        /// Master tables hold only the product id, Standard adds the color id and Detail adds color
        /// id, size id and size name. _detailRowIndex and _detailRowCount give the start and length
        /// of the run in the source table; _subRowIndex and _subRowCount give the start and length
        /// of its child rows in the next index table down.
        /// </summary>
        private DataTable _GetIndexDataTable(DressDisplayMode ddm)
        {
            DataTable dt = new DataTable();


            dt.Columns.Add(this.gridSetting.PtypeIdField, typeof(String));
            if (ddm == DressDisplayMode.Standard)
            {
                dt.Columns.Add(this.gridSetting.ColorIdField, typeof(String));
            }
            else if (ddm == DressDisplayMode.Detail)
            {
                dt.Columns.Add(this.gridSetting.ColorIdField, typeof(String));
                dt.Columns.Add(this.gridSetting.SizeIdField, typeof(String));
                dt.Columns.Add(this.gridSetting.SizeNameField, typeof(String));

            }
            dt.Columns.Add("_detailRowIndex", typeof(Int32));
            dt.Columns.Add("_detailRowCount", typeof(Int32));
            dt.Columns.Add("_subRowIndex", typeof(Int32));
            dt.Columns.Add("_subRowCount", typeof(Int32));
            return dt;
        }


		/// <summary>
		/// Receives either the raw table (Detail mode) or the aggregated result, and whatever it
		/// returns becomes the loaded data; the default returns it unchanged.
		/// </summary>
		protected virtual DataTable DoAfterLoad(DataTable table)
		{
            return table;
		}


		#endregion
		DataTable IPagerDataAfterLoad.AfterLoad(DbHelper dbHelper, DataTable table)
		{
            // Short-circuit order matters: CheckColumn reads gridSetting, so the null check has to
            // come first.
            if (this.gridSetting == null || !CheckColumn(table))
            {
                return new DataTable();
            }
            // Runs before aggregation because _CreateDataTable sizes the Standard layout from
            // maxSizeCount; it also runs in Detail mode so the size lists follow every load.
            InitSizeInfoList(table);
            if (displayMode == DressDisplayMode.Detail) {
                return DoAfterLoad(table);
            }
            
            // The three index tables must be filled before _GetReturnDataTable, which reads them
            // through the fields.
            _ProcessDataTable(table, out _DtMaster, out _DtStandard, out _DtDetail);
            DataTable resultTable = _GetReturnDataTable(table);
            return DoAfterLoad(resultTable);
		}

        /// <summary>
        /// Runs are found by comparing adjacent rows only, so rows of one product that are not next
        /// to each other become separate groups. Example rows P1/red/S, P1/red/M, P1/blue/S,
        /// P2/red/S give Detail runs 0,1,2,3; Standard rows P1-red (rows 0..1, details 0..1),
        /// P1-blue (row 2, detail 2), P2-red (row 3, detail 3); Master rows P1 (rows 0..2,
        /// standards 0..1) and P2 (row 3, standard 2).
        /// </summary>
        private void _ProcessDataTable(DataTable table,out DataTable dtMaster,out DataTable dtStandard,out DataTable dtDetail) {
            _GetOtherFields(table);

            dtMaster = _GetIndexDataTable(DressDisplayMode.Master);
            dtStandard = _GetIndexDataTable(DressDisplayMode.Standard);
            dtDetail = _GetIndexDataTable(DressDisplayMode.Detail);
            #region 遍历颜色尺码
            int bIndex = 0;
            int cIndex = 0;
            // Each pass handles one product run and jumps past its last row; the loop ends once
            // GetProductIndex is handed an index past the table, so an empty table adds nothing.
            for (int i = 0; ; )
            {
                int fromA, toA;
                if (GetProductIndex(table, i, out fromA, out toA))
                {
                    // Remembers where this product's color rows start in dtStandard; bIndex keeps
                    // counting across products.
                    int nowbIndex = bIndex;

                    DataRow drMaster = dtMaster.NewRow();

                    for (int j = fromA; ; )
                    {
                        int fromB, toB;
                        if (_GetProductColorIndex(table, j, out fromB, out toB))
                        {
                            // Where this color's size rows start in dtDetail, used for the
                            // Standard row's child range.
                            int nowcIndex = cIndex;

                            DataRow drStandard = dtStandard.NewRow();

                            for (int k = fromB; ; )
                            {
                                int fromC, toC;
                                if (_GetProductSizeIndex(table, k, out fromC, out toC))
                                {

                                    DataRow drDetail = dtDetail.NewRow();
                                    _SetIndexTableRowData(drDetail, table, fromC, toC, fromC, toC);
                                    dtDetail.Rows.Add(drDetail);
                                    cIndex++;
                                    k = toC + 1;
                                    // The size scan stops at the end of the color run; the color
                                    // scan below does the same at the end of the product run.
                                    if (k > toB)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // cIndex is passed as an exclusive end, so _SetIndexTableRowData
                            // stores cIndex - nowcIndex as the child count, e.g. 2 - 0 = 2 sizes.
                            _SetIndexTableRowData(drStandard, table, fromB, toB, nowcIndex, cIndex);
                            dtStandard.Rows.Add(drStandard);
                            bIndex++;
                            j = toB + 1;
                            if (j > toA)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }


                    }

                    _SetIndexTableRowData(drMaster, table, fromA, toA, nowbIndex, bIndex);
                    dtMaster.Rows.Add(drMaster);

                    i = toA + 1;
                }
                else
                {
                    break;
                }

            }
            #endregion
        }

        /// <summary>
        /// Key values are copied from the first row of the run, and only for columns the target
        /// index table has. _detailRowCount is inclusive, e.g. rows 2..4 give 3; the fifth argument
        /// is an exclusive end, so _subRowCount = subRowCount - subRowFromIndex.
        /// </summary>
        private void _SetIndexTableRowData(DataRow dr, DataTable dtSource, int fromIndex,int toIndex, int subRowFromIndex ,int subRowCount) {
            DataRow drSource = dtSource.Rows[fromIndex];

            dr[this.gridSetting.PtypeIdField] = drSource[this.gridSetting.PtypeIdField];

            DataColumnCollection columns = dr.Table.Columns;
            if (columns.Contains(this.gridSetting.ColorIdField))
            {
                dr[this.gridSetting.ColorIdField] = drSource[this.gridSetting.ColorIdField];
            }
            if (columns.Contains(this.gridSetting.SizeIdField))
            {
                dr[this.gridSetting.SizeIdField] = drSource[this.gridSetting.SizeIdField];
            }
            if (columns.Contains(this.gridSetting.SizeNameField))
            {
                dr[this.gridSetting.SizeNameField] = drSource[this.gridSetting.SizeNameField];
            }
            dr["_detailRowIndex"] = fromIndex;
            dr["_detailRowCount"] = toIndex - fromIndex + 1;
            dr["_subRowIndex"] = subRowFromIndex;
            dr["_subRowCount"] = subRowCount - subRowFromIndex;
        }

        /// <summary>
        /// 给定索引，到dataTable中取得颜色，尺码等信息
        /// </summary>
        /// <returns>返回值表示是否读取数据成功</returns>
        private bool GetProductIndex(DataTable dt,int nowIndex,out int fromIndex,out int toIndex) {
            // Both outputs start at nowIndex, so on failure they equal it; the method returns
            // false only when nowIndex is outside the table. Callers pass the first row of a run,
            // so the backward search stops at once and only the forward search grows the range.
            fromIndex=nowIndex;
            toIndex=nowIndex;

            if(!CheckDataTableBoundary(dt,nowIndex))
            {
                return false;
            }
            DataRow dr = dt.Rows[nowIndex];
            fromIndex--;
            while (fromIndex > 0)
            {
                if (!CheckSame(dr, dt.Rows[fromIndex], this.gridSetting.PtypeIdField))
                {
                    break;
                }
                fromIndex--;
            }
            fromIndex++;

            toIndex++;
            while (toIndex < dt.Rows.Count)
            {
                if (!CheckSame(dr, dt.Rows[toIndex], this.gridSetting.PtypeIdField))
                {
                    break;
                }
                toIndex++;
            }

            toIndex--;
            return true;
        }

        /// <summary>
        /// Widens the run in both directions while product, color and size id match the row at
        /// nowIndex; neighbours outside the table stop the loops because _CheckSame returns false
        /// for them.
        /// </summary>
        private bool _GetProductSizeIndex(DataTable dt, int nowIndex, out int fromIndex, out int toIndex) {
            fromIndex = nowIndex;
            toIndex = nowIndex;

            if (!CheckDataTableBoundary(dt, nowIndex))
            {
                return false;
            }
            fromIndex--;
            while (_CheckProductAndSizeSame(dt, nowIndex, fromIndex))
            {
                fromIndex--;
            }
            fromIndex++;

            toIndex++;
            while (_CheckProductAndSizeSame(dt, nowIndex, toIndex))
            {
                toIndex++;
            }
            toIndex--;
            return true;
        }

        private bool _CheckProductAndSizeSame(DataTable dt, int indexA, int indexB) {
            if (!_CheckProductAndColorSame(dt, indexA, indexB))
            {
                return false;
            }
            if (!_CheckSame(dt, indexA, indexB, this.gridSetting.SizeIdField))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like _GetProductSizeIndex, but the run only requires the same product and color, so it
        /// covers all sizes of that color.
        /// </summary>
        private bool _GetProductColorIndex(DataTable dt, int nowIndex, out int fromIndex, out int toIndex)
        {
            fromIndex = nowIndex;
            toIndex = nowIndex;

            if (!CheckDataTableBoundary(dt, nowIndex))
            {
                return false;
            }

            fromIndex--;
            while (_CheckProductAndColorSame(dt, nowIndex, fromIndex))
            {
                fromIndex--;
            }
            fromIndex++;

            toIndex++;
            while (_CheckProductAndColorSame(dt, nowIndex, toIndex))
            {
                toIndex++;
            }
            toIndex--;
            return true;
        }
        private bool _CheckProductAndColorSame(DataTable dt, int indexA, int indexB) {
            if (!_CheckSame(dt, indexA, indexB, this.gridSetting.PtypeIdField))
            {
                return false;
            }
            if (!_CheckSame(dt, indexA, indexB, this.gridSetting.ColorIdField))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// An index outside the table counts as "not the same"; this is what ends the widening
        /// loops at row -1 and at Rows.Count.
        /// </summary>
        private bool _CheckSame(DataTable dt, int indexA, int indexB, string fieldName)
        {
            if (!CheckDataTableBoundary(dt, indexA))
            {
                return false;
            }
            if (!CheckDataTableBoundary(dt, indexB))
            {
                return false;
            }
            DataRow drA = dt.Rows[indexA];
            DataRow drB = dt.Rows[indexB];
            return CheckSame(drA, drB, fieldName);
        }
        /// <summary>
        /// Compares the ToString forms with ordinal, case-sensitive equality, so DBNull and an
        /// empty string match, and 1 and "1" match as well.
        /// </summary>
        private static bool CheckSame(DataRow drA, DataRow drB, string fieldName)
        {
            string a = drA[fieldName].ToString();
            string b = drB[fieldName].ToString();
            return a.Equals(b);
        }

        private static bool CheckDataTableBoundary(DataTable dt, int index)
        {
            if (index < 0)
            {
                return false;
            }
            if (index >= dt.Rows.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only Master and Standard produce rows; any other mode gets an empty, column-less table,
        /// though AfterLoad has already returned for Detail.
        /// </summary>
        private DataTable _GetReturnDataTable(DataTable table) {
            DataTable result = new DataTable();
            switch (displayMode) {
                case DressDisplayMode.Master:
                    result = _GetMasterReturnTable(table);
                break;
                case DressDisplayMode.Standard:
                    result = _GetStandardReturnTable(table);
                break;
                default:
                break;
            }
            return result;
        }

        /// <summary>
        /// Column order is: product id and full name, then for Standard the color id and name plus
        /// maxSizeCount size columns, then quantity, price and total, the three discount columns,
        /// the four tax columns, and finally the other fields with their source types. All names
        /// come from GridSetting.
        /// </summary>
        private DataTable _CreateDataTable(DressDisplayMode ddm, DataTable dtSource) {
            DataTable result = new DataTable();
            result.Columns.Add(this.gridSetting.PtypeIdField, typeof(String));
            result.Columns.Add(this.gridSetting.PfullnameField, typeof(String));
            if (ddm == DressDisplayMode.Standard)
            {
                result.Columns.Add(this.gridSetting.ColorIdField, typeof(String));
                result.Columns.Add(this.gridSetting.ColorNameField, typeof(String));
                for (int i = 0; i < maxSizeCount; i++)
                {
                    result.Columns.Add(_GetExpandFieldName(i), typeof(Decimal));
                }
            }
            
            result.Columns.Add(this.gridSetting.QtyField, typeof(Decimal));
            result.Columns.Add(this.gridSetting.PriceField, typeof(Decimal));
            result.Columns.Add(this.gridSetting.TotalField, typeof(Decimal));
            if (this.IsShowDiscount()) {
                result.Columns.Add(this.gridSetting.DiscountField, typeof(Decimal));
                result.Columns.Add(this.gridSetting.DiscountPriceField, typeof(Decimal));
                result.Columns.Add(this.gridSetting.DiscountTotalField, typeof(Decimal));
            }
            if (this.IsShowTax()) {
                result.Columns.Add(this.gridSetting.TaxField, typeof(Decimal));
                result.Columns.Add(this.gridSetting.TaxPriceField, typeof(Decimal));
                result.Columns.Add(this.gridSetting.TaxTotalField, typeof(Decimal));
                result.Columns.Add(this.gridSetting.LastTotalField, typeof(Decimal));
            }
            int length = this.otherFields.Count;
            for (int i = 0; i < length; i++)
            {
                string fieldName = this.otherFields[i];
                result.Columns.Add(fieldName, dtSource.Columns[fieldName].DataType);
            }
            return result;
        }

        /// <summary>
        /// 将需要返回的datatable数据生成
        /// </summary>
        private DataTable _GetMasterReturnTable(DataTable dtSource) {
            // Requires _DtMaster from the latest _ProcessDataTable; each master row covers the
            // product's whole source run, so one output row is made per product run.
            DataTable result = _CreateDataTable(DressDisplayMode.Master,dtSource);

            for (int i = 0; i < _DtMaster.Rows.Count;i++ )
            {
                int fromIndex = (int)_DtMaster.Rows[i]["_detailRowIndex"];
                int rowCount = (int)_DtMaster.Rows[i]["_detailRowCount"];
                _AppendTotalRow(dtSource , fromIndex ,fromIndex + rowCount-1,result);
            }
            return result;
        }

        /// <summary>
        /// 统计表达行
        /// </summary>
        private void _AppendTotalRow(DataTable dtSource,int fromIndex,int toIndex,DataTable dtTarget)
        {
            // Sums the run's totals and quantities in a scratch copy. Price is total divided by
            // quantity, or 0 when quantity is zero; e.g. rows (qty 2, total 100) and (qty 3, total
            // 200) give qty 5, total 300, price 60. Discount and tax rates and the other fields
            // are taken from the first row of the run.
            DataRow dr = dtTarget.NewRow();
            DataTable pTypeTable = _GetComputeTable(dtSource, fromIndex, toIndex); 

            decimal totalAmount = System.Convert.ToDecimal(pTypeTable.Compute(String.Format("SUM({0})",this.gridSetting.TotalField),""));
            decimal totalQty = System.Convert.ToDecimal(pTypeTable.Compute(String.Format("SUM({0})", this.gridSetting.QtyField), ""));
            decimal totalPrice = Convert.ToDecimal(0).Equals(totalQty)?0:totalAmount/totalQty;
            DataRow pTypeRow = dtSource.Rows[fromIndex];

            dr[this.gridSetting.PtypeIdField] = pTypeRow[this.gridSetting.PtypeIdField];
            dr[this.gridSetting.PfullnameField] = pTypeRow[this.gridSetting.PfullnameField];

            dr[this.gridSetting.QtyField] = totalQty;
            dr[this.gridSetting.TotalField] = totalAmount;
            dr[this.gridSetting.PriceField] = totalPrice;

            // UpdateDiscount must run before UpdateTax, which reads the discounted price and total
            // back from this row; the merge hook runs last so it sees every computed value.
            this.UpdateDiscount(dr, pTypeRow);
            this.UpdateTax(dr, pTypeRow);
            this.DoMasterMerge(dr, pTypeRow, pTypeTable);

            dtTarget.Rows.Add(dr);
        }

        /// <summary>
        /// 产品维度下遍历所有列名，生成一行数据。这里只是无脑式赋值，后续ERP自定义可以增加dataTable中的列然后在这里进行合并列。
        /// </summary>
        protected virtual void DoMasterMerge(DataRow drNew, DataRow sourceRow, DataTable pTypeTable)
        {
            // sourceRow is the first row of the run, so any other field whose value differs inside
            // the run keeps only that first value.
            for (int i = 0; i < this.otherFields.Count; i++)
            {
                drNew[this.otherFields[i]] = sourceRow[this.otherFields[i]];
            }
        }
        /// <summary>
        /// 根据折扣求出折扣价，折后总价
        /// </summary>
        private void UpdateDiscount(DataRow row, DataRow dataRow)
        {
            // Treats the discount as a percentage: 80 gives a factor of 0.8, so price 60 becomes
            // 48 and total 300 becomes 240. The rate comes from the source row; price and total
            // come from the aggregated row.
            if (!IsShowDiscount())
            {
                return;
            }
            decimal discount = Convert.ToDecimal(dataRow[gridSetting.DiscountField]);
            decimal price = Convert.ToDecimal(row[gridSetting.PriceField]);
            decimal total = Convert.ToDecimal(row[gridSetting.TotalField]);
            decimal newDiscount = discount / new decimal(100.0);
            row[gridSetting.DiscountField] = discount;
            row[gridSetting.DiscountPriceField] = newDiscount * price;
            row[gridSetting.DiscountTotalField] = newDiscount * total;
        }
        /// <summary>
        /// 根据税率，求出含税价，含税金额A，税差，含税金额B
        /// </summary>
        private void UpdateTax(DataRow row,DataRow dataRow)
        {
            if (!IsShowTax()) {
                return;
            }
            // Treats the tax as a percentage added on top: 13 gives a factor of 1.13. It uses the
            // discounted values when discount columns exist, so 48 and 240 become 54.24 and 271.2,
            // and LastTotalField receives the difference 31.2.
            decimal tax = Convert.ToDecimal(dataRow[gridSetting.TaxField]);
            decimal p = new decimal(0);
            decimal t = new decimal(0);
            decimal newTax = (tax + 100) / new decimal(100.0);
            if (IsShowDiscount())
            {
                p = Convert.ToDecimal(row[gridSetting.DiscountPriceField]);
                t = Convert.ToDecimal(row[gridSetting.DiscountTotalField]);
            }
            else
            {
                p = Convert.ToDecimal(row[gridSetting.PriceField]);
                t = Convert.ToDecimal(row[gridSetting.TotalField]);
            }
            row[gridSetting.TaxField] = tax;
            row[gridSetting.TaxPriceField] = newTax * p;
            row[gridSetting.TaxTotalField] = newTax * t;
            row[gridSetting.LastTotalField] = newTax * t - t;
        }

        /// <summary>
        /// Clone copies only the schema, and the range is inclusive; the copy lets Compute sum a
        /// single run without a filter expression on the source table.
        /// </summary>
        private DataTable _GetComputeTable(DataTable dtSource, int fromIndex, int toIndex) {
            DataTable table = dtSource.Clone();
            for (int i = fromIndex; i <= toIndex; i++)
            {
                table.ImportRow(dtSource.Rows[i]);
            }
            return table;
        }


        /// <summary>
        /// Emits one row per color run, product by product in source order; each product's size
        /// list sets the column positions used for its sizes.
        /// </summary>
        private DataTable _GetStandardReturnTable(DataTable dtSource) {
            DataTable result = _CreateDataTable(DressDisplayMode.Standard, dtSource);
            for (int i = 0; i < _DtMaster.Rows.Count; i++)
            {
                DataRow drMaster = _DtMaster.Rows[i];
                int subRowIndex = (int)drMaster["_subRowIndex"];
                int subRowCount = (int)drMaster["_subRowCount"];
                string ptypeId = drMaster[this.gridSetting.PtypeIdField].ToString();
                // Returns null for a product the cache lacks; the cache is rebuilt from the same
                // table in AfterLoad, so every product here has an entry.
                IList<string> sizeInfoList = GetSizeCacheById(ptypeId);
                for (int j = subRowIndex; j < subRowIndex + subRowCount; j++)
                {
                    DataRow drNew = result.NewRow();

                    _SetStandardReturnTableRow(drNew,dtSource,i ,j , sizeInfoList);
                    result.Rows.Add(drNew);
                }
            }

            return result;
        }

        private void _SetStandardReturnTableRow(DataRow drNew,DataTable dtSource,int rowIndex,int subRowIndex , IList<string> sizeInfoList) {
            DataRow drMaster = _DtMaster.Rows[rowIndex];

            DataRow drStandard = _DtStandard.Rows[subRowIndex];
            int rIndex = (int)drMaster["_subRowIndex"];
            int fromIndex = (int)drStandard["_detailRowIndex"];
            int rowCount = (int)drStandard["_detailRowCount"];
            // Aggregates one color run the same way _AppendTotalRow aggregates a product run.
            DataTable pTypeTable = this._GetComputeTable(dtSource, fromIndex, fromIndex + rowCount - 1);

            decimal totalAmount = System.Convert.ToDecimal(pTypeTable.Compute(String.Format("SUM({0})", this.gridSetting.TotalField), ""));
            decimal totalQty = System.Convert.ToDecimal(pTypeTable.Compute(String.Format("SUM({0})", this.gridSetting.QtyField), ""));
            DataRow pTypeRow = dtSource.Rows[fromIndex];

            drNew[this.gridSetting.PtypeIdField] = pTypeRow[this.gridSetting.PtypeIdField];
            drNew[this.gridSetting.PfullnameField] = pTypeRow[this.gridSetting.PfullnameField];
            drNew[this.gridSetting.ColorIdField] = pTypeRow[this.gridSetting.ColorIdField];
            drNew[this.gridSetting.ColorNameField] = pTypeRow[this.gridSetting.ColorNameField];


            drNew[this.gridSetting.QtyField] = totalQty;
            drNew[this.gridSetting.TotalField] = totalAmount;
            // Zero quantity gives price 0 rather than a division by zero.
            if (System.Convert.ToDecimal(0).Equals(totalQty))
            {
                drNew[this.gridSetting.PriceField] = 0;
            }
            else 
            {
                drNew[this.gridSetting.PriceField] = totalAmount / totalQty;
            }

            this.UpdateDiscount(drNew, pTypeRow);
            this.UpdateTax(drNew, pTypeRow);
            this.DoStandardMerge(drNew, pTypeRow, pTypeTable);

            // Size quantities are filled last, once the row's fixed columns are set.
            this._SetStandardReturnTableRowDetail(dtSource, sizeInfoList, subRowIndex, drNew);
        }

        /// <summary>
        /// 颜色维度下遍历所有列名，生成一行数据。这里只是无脑式赋值，后续ERP自定义可以增加dataTable中的列然后在这里进行合并列。
        /// </summary>
        protected virtual void DoStandardMerge(DataRow drNew, DataRow sourceRow, DataTable pTypeTable)
        {
            // Called once per color run; sourceRow is that run's first row.
            for (int i = 0; i < this.otherFields.Count; i++)
            {
                drNew[this.otherFields[i]] = sourceRow[this.otherFields[i]];
            }
        }

        /// <summary>
        /// 处理展开的列
        /// </summary>
        private void _SetStandardReturnTableRowDetail(DataTable dtSource, IList<string> sizeInfoList, int j, DataRow drNew) 
        {
            // Fills the size columns of one product-color row. Example: product sizes [S, M, L]
            // and a color that has M (qty 3) and L (qty 2) give qtyExpand_1 = 3, qtyExpand_2 = 2,
            // and then qtyExpand_0 = 0. Columns past this product's size count, up to
            // maxSizeCount, stay DBNull.
            DataRow drStandard = _DtStandard.Rows[j];
            int subIndex = (int)drStandard["_subRowIndex"];
            int count = (int)drStandard["_subRowCount"];

            for (int m = subIndex; m < subIndex + count; m++ )
            {
                DataRow drDetail = _DtDetail.Rows[m];
                int fromIndex = (int)drDetail["_detailRowIndex"];
                int rowCount = (int)drDetail["_detailRowCount"];
                object objSize =drDetail[gridSetting.SizeNameField] ;
                // DBNull becomes "", matching how InitSizeInfoList stored it through ToString, so
                // the lookup finds the entry.
                string sizeName = (objSize is DBNull)?"": objSize.ToString();
                int rowIndex = sizeInfoList.IndexOf(sizeName);
                decimal totalQty = this._GetTotalQty(dtSource,fromIndex,rowCount);

                drNew[_GetExpandFieldName(rowIndex)] = totalQty;
            }

            // Zero-fills only the sizes this product has and leaves wider columns empty.
            for (int n = 0; n < sizeInfoList.Count; n++)
            {
                string colName = _GetExpandFieldName(n);
                object obj = drNew[colName];
                if (obj is DBNull) {
                    drNew[colName] = 0;
                }
            }
        }

        /// <summary>
        /// Sums the quantity of rowCount rows starting at fromIndex, clipped to the table's end.
        /// </summary>
        private decimal _GetTotalQty(DataTable table, int fromIndex, int rowCount)
        {
            DataTable clonetable = _GetSubTable(table, fromIndex, rowCount);
            return Convert.ToDecimal(clonetable.Compute(String.Format("SUM({0})", this.gridSetting.QtyField), ""));
        }
        /// <summary>
        /// A null table gives an empty table, and a start past the end gives an empty clone.
        /// Otherwise the range is clipped to the last row; e.g. 10 rows with fromIndex 8 and
        /// rowCount 5 copy rows 8 and 9.
        /// </summary>
        private static DataTable _GetSubTable(DataTable table, int fromIndex, int rowCount)
        {
            if (table == null) {
                return new DataTable();
            }
            if (fromIndex >= table.Rows.Count)
            {
                return table.Clone();
            }
            int toIndex;
            if (fromIndex + rowCount >= table.Rows.Count)
            {
                toIndex = table.Rows.Count-1;
            }
            else
            {
                toIndex = fromIndex + rowCount - 1;
            }
            DataTable result =  table.Clone();
            for (int i = fromIndex; i <= toIndex; i++)
            {
                result.ImportRow(table.Rows[i]);
            }
            return result;
        }

        #region sizeInfoList获取排序
        /// <summary>
        /// Maps a product id (as text) to a List&lt;string&gt; of its distinct size names in
        /// first-seen order; GetSizeInfoList returns this same object.
        /// </summary>
        private readonly IHashObject sizeInfoCache;

        private IList<string> GetSizeCacheById(string ptypeid)
        {
            return sizeInfoCache[ptypeid] as IList<string>;
        }
        /// <summary>
        /// Length of the longest size list; 0 means "not computed yet" to GetMaxSizeCount, and it
        /// sets how many qtyExpand columns the Standard layout gets.
        /// </summary>
        private int maxSizeCount;
        #endregion
        #region 查询数据库所使用的临时变量
        /// <summary>
        /// 由颜色尺码窗口创建的专供明细头尺码列
        /// </summary>
        [NonSerialized]
        private DataTable _DtStandard;
        /// <summary>
        /// 由产品创建的专门用来生成产品头单元格
        /// </summary>
        [NonSerialized]
        private DataTable _DtMaster;
        /// <summary>
        /// Size-level index rows filled by _ProcessDataTable; like the other two tables it is not
        /// serialized, so it is null after deserialization until the next non-Detail load.
        /// </summary>
        [NonSerialized]
        private DataTable _DtDetail;
        #endregion
        /// <summary>
        /// Expects an IHashObject holding "Command" and "Data". For "UpdateMode", Data must be a
        /// boxed Int32 holding a mode value. The sort order is cleared and the cache invalidated so
        /// the next request reloads through AfterLoad in the new mode. Unknown commands are
        /// ignored.
        /// </summary>
        void IPagerDataState.SetState(object state)
        {
            IHashObject stateObj = (IHashObject)state;
            string cmd = stateObj.GetValue<string>("Command");
            object data = stateObj.GetValue<object>("Data");
            switch (cmd)
            {
                case "UpdateMode":
                    this.displayMode = (DressDisplayMode)(Int32)data;
                    this.Orders = null;
                    this.InvalidateCache();
                    break;
                default:
                break;
            }
        }


        #region IDressGridPagerData 成员
        IHashObject IDressGridPagerData.GetSizeInfoList()
        {
            // An already filled cache is returned as is; without settings an empty cache is
            // returned. A query with no rows leaves the cache empty, so the next call queries
            // again.
            if (sizeInfoCache.Count > 0 || gridSetting == null)
            {
                return sizeInfoCache;
            }
            DataTable dataTable = this.GetQueryData(false);
            InitSizeInfoList(dataTable);
            return sizeInfoCache;
        }

        /// <summary>
        /// Rebuilds the lists from scratch; e.g. rows for P1 with sizes S, M, S, L give P1 → [S, M,
        /// L]. maxSizeCount is reset first because GetMaxSizeCount only recomputes while it is 0.
        /// </summary>
        private void InitSizeInfoList(DataTable table)
        {
            sizeInfoCache.Clear();
            int rowcount = table.Rows.Count;
            for (int i = 0; i < rowcount; i++ )
            {
                DataRow row = table.Rows[i];
                string ptypeid = row[gridSetting.PtypeIdField].ToString();
                string colorid = row[gridSetting.SizeIdField].ToString();
                string sizeName = row[gridSetting.SizeNameField].ToString();
                if (!sizeInfoCache.ContainsKey(ptypeid))
                {
                    sizeInfoCache[ptypeid] = new List<string>();
                }
                IList list =  sizeInfoCache[ptypeid] as IList;
                if (!list.Contains(sizeName))
                {
                    list.Add(sizeName);
                }
            }
            maxSizeCount = 0;
            this.GetMaxSizeCount();
        }

        /// <summary>
        /// Every list gets at least one size when created, so the result is 0 only for an empty
        /// cache, which is then rescanned on each call. Example: P1 with 3 sizes and P2 with 5 give
        /// 5.
        /// </summary>
        public int GetMaxSizeCount()
        {
            if (this.maxSizeCount == 0)
            {
                foreach (KeyValuePair<string, object> kvp in this.sizeInfoCache)
                {
                    IList<string> list = kvp.Value as IList<string>;
                    int count = list.Count;
                    if (count > this.maxSizeCount)
                    {
                        this.maxSizeCount = count;
                    }
                }
            }
            return this.maxSizeCount;
        }
        #endregion
    }

}
