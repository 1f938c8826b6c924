/*
 * Maps each grid value (product, color, size, quantity, unit, price, discount, tax and last total)
 * to the name of the data column that carries it, with defaults set in the constructor. Setters
 * store the lowercase form of the given name. MustFields, DiscountFields and TaxFields fill their
 * lists from the current names on first read and return that same list afterwards, so names must
 * be set before any list is read for a change to appear in it. The class is marked Serializable,
 * so the cached lists travel with the names.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Dress
{
    [Serializable]
    public class DressGridSettings
    {
        #region 字段
        private string ptypeIdField;

        private string pfullnameField;

        private string colorIdField;

        private string colorNameField;

        private string sizeIdField;

        private string sizeNameField;

        private string qtyField;

        private string unitQtyField;

        private string unitRateField;

        private string priceField;

        private string totalField;

        private string discountField;

        private string discountPriceField;

        private string discountTotalField;

        private string taxField;

        private string taxPriceField;

        private string taxTotalField;

        private string lastTotalField;

        #endregion
        /// <summary>
        /// Defaults go straight into the fields, bypassing the lowercasing setters, so they keep
        /// their casing, e.g. discountPrice. unitQtyField and unitRateField get no default and stay
        /// null until UnitQtyField or UnitRateField is set.
        /// </summary>
        public DressGridSettings()
        {
            ptypeIdField = "ptypeid";
            pfullnameField = "pfullname";
            colorIdField = "colorid";
            colorNameField = "colorname";
            sizeIdField = "sizeid";
            sizeNameField = "sizename";
            qtyField = "qty";
            priceField = "price";
            totalField = "total";
            discountField = "discount";
            discountPriceField = "discountPrice";
            discountTotalField = "discountTotal";
            taxField = "tax";
            taxPriceField = "taxPrice";
            taxTotalField = "taxTotal";
            lastTotalField = "lastTotal";

            // The lists start empty, and each getter treats an empty list as not yet built.
            mastFields = new List<string>();
            discountFields = new List<string>();
            taxFields = new List<string>();
        }

        #region 必须的列
        IList<string> mastFields = null;
        public IList<string> MustFields
        {
            get
            {
                // Once filled, the list no longer follows name changes: after one read with
                // defaults, setting QtyField to "Amount" still leaves "qty" here.
                if (mastFields.Count > 0)
                    return mastFields;
                // Adds eleven names in this order; ptypeIdField is read directly and holds the
                // same value PtypeIdField returns.
                mastFields.Add(ptypeIdField);
                mastFields.Add(PfullnameField);
                mastFields.Add(ColorIdField);
                mastFields.Add(ColorNameField);
                mastFields.Add(SizeIdField);
                mastFields.Add(SizeNameField);
                mastFields.Add(QtyField);
                mastFields.Add(UnitQtyField);
                mastFields.Add(UnitRateField);
                mastFields.Add(PriceField);
                mastFields.Add(TotalField);
                return mastFields;
            }
        }
        #endregion

        #region 打折信息
        IList<string> discountFields = null;
        public IList<string> DiscountFields
        {
            get
            {
                // Built once from the three discount names; with defaults it holds discount,
                // discountPrice, discountTotal.
                if (discountFields.Count > 0)
                    return discountFields;
                discountFields.Add(DiscountField);
                discountFields.Add(DiscountPriceField);
                discountFields.Add(DiscountTotalField);
                return discountFields;
            }
        }
        #endregion

        #region 税信息
        IList<string> taxFields = null;
        public IList<string> TaxFields
        {
            get
            {
                // Built once; besides the three tax names it also holds the last-total name,
                // giving four entries.
                if (taxFields.Count > 0)
                    return taxFields;
                taxFields.Add(TaxField);
                taxFields.Add(TaxPriceField);
                taxFields.Add(TaxTotalField);

                taxFields.Add(lastTotalField);
                return taxFields;
            }
        }
        #endregion

        public string PtypeIdField
        {
            get { return ptypeIdField; }
            // Every name setter works this way: passing null throws NullReferenceException from
            // ToLower, and ToLower uses the current culture's case rules.
            set { ptypeIdField = value.ToLower(); }
        }

        public string PfullnameField
        {
            get { return pfullnameField; }
            set { pfullnameField = value.ToLower(); }
        }

        public string ColorIdField
        {
            get { return colorIdField; }
            set { colorIdField = value.ToLower(); }
        }

        public string ColorNameField
        {
            get { return colorNameField; }
            set { colorNameField = value.ToLower(); }
        }

        public string SizeIdField
        {
            get { return sizeIdField; }
            set { sizeIdField = value.ToLower(); }
        }
        public string SizeNameField
        {
            get { return sizeNameField; }
            set { sizeNameField = value.ToLower(); }
        }

        public string QtyField
        {
            get { return qtyField; }
            set { qtyField = value.ToLower(); }
        }

        /// <summary>
        /// No constructor default, so this stays null until set; the same holds for UnitRateField.
        /// </summary>
        public string UnitQtyField
        {
            get { return unitQtyField; }
            set { unitQtyField = value.ToLower(); }
        }

        public string UnitRateField
        {
            get { return unitRateField; }
            set { unitRateField = value.ToLower(); }
        }

        public string PriceField
        {
            get { return priceField; }
            set { priceField = value.ToLower(); }
        }

        public string TotalField
        {
            get { return totalField; }
            set { totalField = value.ToLower(); }
        }

        #region
        public string DiscountField
        {
            get { return discountField; }
            set { discountField = value.ToLower(); }
        }

        public string DiscountPriceField
        {
            get { return discountPriceField; }
            set { discountPriceField = value.ToLower(); }
        }

        public string DiscountTotalField
        {
            get { return discountTotalField; }
            set { discountTotalField = value.ToLower(); }
        }
        #endregion

        #region
        public string TaxField
        {
            get { return taxField; }
            set { taxField = value.ToLower(); }
        }

        public string TaxPriceField
        {
            get { return taxPriceField; }
            set { taxPriceField = value.ToLower(); }
        }

        public string TaxTotalField
        {
            get { return taxTotalField; }
            set { taxTotalField = value.ToLower(); }
        }

        /// <summary>
        /// Included in TaxFields, not in MustFields.
        /// </summary>
        public string LastTotalField
        {
            get { return lastTotalField; }
            set { lastTotalField = value.ToLower(); }
        }
        #endregion
    }
}
