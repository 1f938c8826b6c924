/*
 * Carries one packet bill detail row for output, built on the shared stocks detail base model.
 * Most interface members are explicit implementations whose get and set forward to inherited
 * members of the same name. A value written through an interface is therefore the value read
 * through the class, and the other way round. Cost, batch, serial-flag and price data are declared
 * here as public properties.
 */
using System;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    /// <summary>
    /// Marked [Serializable] so instances can go through the runtime's attribute-based
    /// serialization.
    /// </summary>
    [Serializable]
    public class PacketBillOutputDetailEntity : StocksModules_DetailsBaseModel, IBillDetailsCostPropertyAgreeOn, IBillKtypeAgreeOn, IPtypeEntityAgreeOn_Long, IPtypePropertyAgreeOn, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public BillType BillType { get; set; }
        public decimal InputCostPrice { set; get; }
        public int GoodsCostOrder { set; get; }
        public string GoodsNumber { set; get; }
        public string ProduceDate { set; get; }
        public string ValidDate { set; get; }
        public decimal? GoodsCostPrice { set; get; }
        public bool IsInputCostPrice { set; get; }
        public int SID { set; get; }
        public string SFullName { set; get; }
        public decimal? CostTotal { set; get; }
        public decimal? CostPrice { set; get; }
        public int RedWord { set; get; }
        public bool Draft { set; get; }
        public int IfSerial { set; get; }
        public int SerialLength { set; get; }
        public bool IsService { set; get; }
        public bool IfUseGoodsNum { set; get; }

        public decimal? Price { set; get; }
        public decimal? Total { set; get; }


        #region IBillKtypeAgreeOn

        /// <summary>
        /// Inside an explicit implementation, this.KID names the inherited class member and not the
        /// interface member, because explicit members are reachable only through the interface; the
        /// accessor forwards instead of calling itself.
        /// </summary>
        long IBillKtypeAgreeOn.KID
        {
            get { return this.KID; }
            set { this.KID = value; }
        }

        string IBillKtypeAgreeOn.KFullname
        {
            get { return this.KFullname; }
            set { this.KFullname = value; }
        }
        #endregion

        #region IPtypeEntityBaseAgreeOn
        /// <summary>
        /// The product id, code and name forward to inherited members, meeting the long-keyed form
        /// of the product contract.
        /// </summary>
        long IPtypeEntityBaseAgreeOn<long>.PID
        {
            get { return this.PID; }
            set { this.PID = value; }
        }

        string IPtypeEntityBaseAgreeOn<long>.UserCode
        {
            get { return this.UserCode; }
            set { this.UserCode = value; }
        }

        string IPtypeEntityBaseAgreeOn<long>.FullName
        {
            get { return this.FullName; }
            set { this.FullName = value; }
        }

        #endregion

        #region IPtypePropertyAgreeOn

        /// <summary>
        /// CostingMethod is forwarded explicitly, like the warehouse and product members above.
        /// </summary>
        int IPtypePropertyAgreeOn.CostingMethod
        {
            get { return this.CostingMethod; }
            set { this.CostingMethod = value; }
        }

        #endregion

        #region IBillDetailsMQtyPropertyAgreeOn

        /// <summary>
        /// Each quantity group forwards a unit id and an amount; MQty and FloatQty also forward a
        /// unit rate.
        /// </summary>
        decimal IBillDetailsMQtyPropertyAgreeOn.MQty
        {
            get { return this.MQty; }
            set { this.MQty = value; }
        }

        int IBillDetailsMQtyPropertyAgreeOn.MUID
        {
            get { return this.MUID; }
            set { this.MUID = value; }
        }

        decimal IBillDetailsMQtyPropertyAgreeOn.MUnitRate
        {
            get { return this.MUnitRate; }
            set { this.MUnitRate = value; }
        }

        #endregion

        #region IBillDetailsFloatQtyPropertyAgreeOn

        int IBillDetailsFloatQtyPropertyAgreeOn.FloatUID
        {
            get { return this.FloatUID; }
            set { this.FloatUID = value; }
        }

        decimal IBillDetailsFloatQtyPropertyAgreeOn.FloatQty
        {
            get { return this.FloatQty; }
            set { this.FloatQty = value; }
        }

        decimal IBillDetailsFloatQtyPropertyAgreeOn.FloatUnitRate
        {
            get { return this.FloatUnitRate; }
            set { this.FloatUnitRate = value; }
        }

        #endregion

        #region IBillDetailsQtyPropertyAgreeOn

        /// <summary>
        /// Setting Qty through the interface changes the same stored value the class exposes, so
        /// changes made through the contract are visible to callers holding the concrete type.
        /// </summary>
        decimal IBillDetailsQtyPropertyAgreeOn.Qty
        {
            get { return this.Qty; }
            set { this.Qty = value; }
        }

        int IBillDetailsQtyPropertyAgreeOn.UID
        {
            get { return this.UID; }
            set { this.UID = value; }
        }

        #endregion
    }
}
