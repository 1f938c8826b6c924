/*
 * Holds the column names that the grid's pager data source looks up in the query result, with
 * defaults set in the constructor. It also holds three lists built from those names: the columns
 * that must be present, the discount columns and the tax columns. Each list is filled on first
 * read from the names current at that moment, and the same object is returned afterwards, so names
 * should be set before any list is read. Every setter lower-cases its value.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Dress
{
    [Serializable]
    public class DressGrid2Settings
    {
        #region 默认值

        /// <summary>
        /// 款名
        /// </summary>
        private string ptypeIdField;

        /// <summary>
        /// 款号
        /// </summary>
        private string ptypeCodeField;

        /// <summary>
        /// 名称
        /// </summary>
        private string pfullnameField;

        /// <summary>
        /// 色型
        /// </summary>
        private string colorIdField;

        /// <summary>
        /// 尺码组
        /// </summary>
        private string sizeGroupFieId;

        /// <summary>
        /// 色名
        /// </summary>
        private string colorNameField;

        /// <summary>
        /// 尺码Id
        /// </summary>
        private string sizeIdField;

        /// <summary>
        /// 尺码名
        /// </summary>
        private string sizeNameField;

        /// <summary>
        /// 数量
        /// </summary>
        private string qtyField;

        /// <summary>
        /// 单位数量
        /// </summary>
        private string unitQtyField;

        /// <summary>
        /// 单位转换率
        /// </summary>
        private string unitRateField;

        /// <summary>
        /// 单价
        /// </summary>
        private string priceField;

        /// <summary>
        /// 小计
        /// </summary>
        private string totalField;

        /// <summary>
        /// 折扣
        /// </summary>
        private string discountField;

        /// <summary>
        /// 折扣单价
        /// </summary>
        private string discountPriceField;

        /// <summary>
        /// 折扣后含税单价
        /// </summary>
        private string discountTaxPriceField;

        /// <summary>
        /// 折扣小计
        /// </summary>
        private string discountTotalField;

        /// <summary>
        /// 税率
        /// </summary>
        private string taxField;

        /// <summary>
        /// 税后单价
        /// </summary>
        private string taxPriceField;

        /// <summary>
        /// 税后小计
        /// </summary>
        private string taxTotalField;

        /// <summary>
        /// 含税总额
        /// </summary>
        private string lastTotalField;

        /// <summary>
        /// 必备字段
        /// </summary>
        private IList<string> mastFields;

        /// <summary>
        /// 折扣相关字段
        /// </summary>
        private IList<string> discountFields;

        /// <summary>
        /// 税金相关
        /// </summary>
        private IList<string> taxFields;

        #endregion
        /// <summary>
        /// Defaults are written straight to the fields, bypassing the lower-casing setters, so
        /// mixed-case defaults such as discountPrice keep their case. The unit quantity and unit
        /// rate names get no default and stay null.
        /// </summary>
        public DressGrid2Settings()
        {
            this.ptypeIdField = "ptypeid";
            this.ptypeCodeField = "ptypecode";
            this.pfullnameField = "pfullname";
            this.colorIdField = "colorid";
            this.sizeGroupFieId = "sizegroup";
            this.colorNameField = "colorname";
            this.sizeIdField = "sizeid";
            this.sizeNameField = "sizename";
            this.qtyField = "qty";
            this.priceField = "price";
            this.totalField = "total";
            this.discountField = "discount";
            this.discountPriceField = "discountPrice";
            this.discountTaxPriceField = "discountTaxPriceField";
            this.discountTotalField = "discountTotal";
            this.taxField = "tax";
            this.taxPriceField = "taxPrice";
            this.taxTotalField = "taxTotal";
            this.lastTotalField = "lastTotal";
            #region
            // The three lists start empty, and an empty list is what tells each getter to fill it.
            this.mastFields= new List<string>();
            this.discountFields= new List<string>();
            this.taxFields =new List<string>();
            #endregion
        }

        /// <summary>
        /// 数据源必须包含的字段
        /// </summary>
        public IList<string> MustFields
        {
            get
            {
                // A list that already has entries is returned as it is, so renaming a field after
                // the first read leaves the old name in the list. The same mutable list is handed
                // out each time.
                if (mastFields.Count > 0)
                {
                    return mastFields;
                }
                // Thirteen names, including the unit quantity and unit rate names, which are null
                // unless assigned. A null entry makes the data source's CheckColumn throw.
                this.mastFields.Add(this.ptypeIdField);
                this.mastFields.Add(this.ptypeCodeField);
                this.mastFields.Add(this.PfullnameField);
                this.mastFields.Add(this.ColorIdField);
                this.mastFields.Add(this.SizeGroupFieId);
                this.mastFields.Add(this.ColorNameField);
                this.mastFields.Add(this.SizeIdField);
                this.mastFields.Add(this.SizeNameField);
                this.mastFields.Add(this.QtyField);
                this.mastFields.Add(this.UnitQtyField);
                this.mastFields.Add(this.UnitRateField);
                this.mastFields.Add(this.PriceField);
                this.mastFields.Add(this.TotalField);
                return this.mastFields;
            }
        }
        public IList<string> DiscountFields
        {
            get
            {
                // Same fill-once rule as MustFields. If any of these four names is empty, the data
                // source drops the discount columns and skips the discount math.
                if (discountFields.Count > 0)
                {
                    return discountFields;
                }
                this.discountFields.Add(this.DiscountField);
                this.discountFields.Add(this.DiscountPriceField);
                this.discountFields.Add(this.DiscountTaxPriceField);
                this.discountFields.Add(this.DiscountTotalField);
                return discountFields;
            }
        }

        public IList<string> TaxFields
        {
            get
            {
                // Same fill-once rule. An empty name among these four drops the tax columns and
                // the tax calculation.
                if (taxFields.Count > 0)
                {
                    return taxFields;
                }
                this.taxFields.Add(this.TaxField);
                this.taxFields.Add(this.TaxPriceField);
                this.taxFields.Add(this.TaxTotalField);
                this.taxFields.Add(this.lastTotalField);
                return taxFields;
            }
        }

        /// <summary>
        /// 款名
        /// </summary>
        public string PtypeIdField
        {
            get { return ptypeIdField; }
            // Lower-cased with the current culture, and a null value throws
            // NullReferenceException. Every other setter follows the same rule.
            set { ptypeIdField = value.ToLower(); }
        }

        /// <summary>
        /// 款号
        /// </summary>
        public string PtypeCodeField
        {
            get { return ptypeCodeField; }
            set { ptypeCodeField = value.ToLower(); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string PfullnameField
        {
            get { return pfullnameField; }
            set { pfullnameField = value.ToLower(); }
        }

        /// <summary>
        /// 色型
        /// </summary>
        public string ColorIdField
        {
            get { return colorIdField; }
            set { colorIdField = value.ToLower(); }
        }

        /// <summary>
        /// 尺码组
        /// </summary>
        public string SizeGroupFieId
        {
            get { return sizeGroupFieId; }
            set { sizeGroupFieId = value.ToLower(); }
        }

        /// <summary>
        /// 色名
        /// </summary>
        public string ColorNameField
        {
            get { return colorNameField; }
            set { colorNameField = value.ToLower(); }
        }

        /// <summary>
        /// 尺码Id
        /// </summary>
        public string SizeIdField
        {
            get { return sizeIdField; }
            set { sizeIdField = value.ToLower(); }
        }

        /// <summary>
        /// 尺码名
        /// </summary>
        public string SizeNameField
        {
            get { return sizeNameField; }
            set { sizeNameField = value.ToLower(); }
        }

        /// <summary>
        /// 数量
        /// </summary>
        public string QtyField
        {
            get { return qtyField; }
            set { qtyField = value.ToLower(); }
        }

        /// <summary>
        /// 单位数量
        /// </summary>
        public string UnitQtyField
        {
            // This name has no default, so it is null until set, and MustFields then carries a
            // null entry.
            get { return unitQtyField; }
            set { unitQtyField = value.ToLower(); }
        }

        /// <summary>
        /// 单位转换率
        /// </summary>
        public string UnitRateField
        {
            // Also null until set, with the same effect on MustFields.
            get { return unitRateField; }
            set { unitRateField = value.ToLower(); }
        }

        /// <summary>
        /// 单价
        /// </summary>
        public string PriceField
        {
            get { return priceField; }
            set { priceField = value.ToLower(); }
        }

        /// <summary>
        /// 小计
        /// </summary>
        public string TotalField
        {
            get { return totalField; }
            set { totalField = value.ToLower(); }
        }

        /// <summary>
        /// 折扣
        /// </summary>
        public string DiscountField
        {
            // Names the column that the data source reads as a percentage rate; a value of 80
            // scales price and total by 0.8.
            get { return discountField; }
            set { discountField = value.ToLower(); }
        }

        /// <summary>
        /// 折扣单价
        /// </summary>
        public string DiscountPriceField
        {
            get { return discountPriceField; }
            set { discountPriceField = value.ToLower(); }
        }

        /// <summary>
        /// 折扣后含税单价
        /// </summary>
        public string DiscountTaxPriceField
        {
            get { return discountTaxPriceField; }
            set { discountTaxPriceField = value.ToLower(); }
        }

        /// <summary>
        /// 折扣小计
        /// </summary>
        public string DiscountTotalField
        {
            get { return discountTotalField; }
            set { discountTotalField = value.ToLower(); }
        }

        /// <summary>
        /// 税率
        /// </summary>
        public string TaxField
        {
            // Names the column read as a percentage added on top; 13 multiplies the base price and
            // total by 1.13.
            get { return taxField; }
            set { taxField = value.ToLower(); }
        }

        /// <summary>
        /// 税后单价
        /// </summary>
        public string TaxPriceField
        {
            get { return taxPriceField; }
            set { taxPriceField = value.ToLower(); }
        }

        /// <summary>
        /// 税后小计
        /// </summary>
        public string TaxTotalField
        {
            get { return taxTotalField; }
            set { taxTotalField = value.ToLower(); }
        }
        /// <summary>
        /// 含税总额
        /// </summary>
        public string LastTotalField
        {
            // In the data source this column holds the tax amount alone, the tax total minus the
            // pre-tax total; for example, 135.6 minus 120 gives 15.6.
            get { return this.lastTotalField; }
            set { this.lastTotalField = value.ToLower(); }
        }
    }
}
