/*
 * Maps one row of Bas_PType_STypePrice through the ORM attributes. It holds an identity _ID and
 * the SID, PID and UId ints. These are followed by fixed purchase and sale price tiers, retail,
 * top, low, reference and cost prices, and a base-unit flag. Every price is a non-nullable
 * decimal, so a price that was never set reads as 0 and cannot be told apart from a real zero.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo {
    using System.ComponentModel.DataAnnotations;

    using JalviTec.ORM;
    
    [TableMapper("Bas_PType_STypePrice", "")]
    public class TB_Bas_PType_STypePrice_Entity : IEntity {
        #region Properties
        /// <summary>
        ///ID;
        ///
        /// </summary>
        [ColumnMapperAttribute( IsIdentity = true)]                 
        public int _ID {
            // This is the only column marked IsIdentity, and it is distinct from the SID, PID and
            // UId trio that describes the row.
            get;
            set;
        }
        
        /// <summary>
        ///对象;
        ///
        /// </summary>
        public int SID {
            get;
            set;
        }
        
        /// <summary>
        ///商品ID;
        ///
        /// </summary>
        public int PID {
            get;
            set;
        }
        
        /// <summary>
        ///单位ID;
        ///
        /// </summary>
        public int UId {
            // SID, PID and UId are plain ints with no constraint declared here, so any uniqueness
            // of the trio must come from the table or the caller.
            get;
            set;
        }
        
        /// <summary>
        ///预购价1;
        ///
        /// </summary>
        public decimal PreBuyPrice1 {
            // In PTypeUnitEntity the prices are decimal? starting at 0, but here they are plain
            // decimals, so copying from there needs a value for each null.
            get;
            set;
        }
        
        /// <summary>
        ///预购价2;
        ///
        /// </summary>
        public decimal PreBuyPrice2 {
            get;
            set;
        }
        
        /// <summary>
        ///预购价3;
        ///
        /// </summary>
        public decimal PreBuyPrice3 {
            get;
            set;
        }
        
        /// <summary>
        ///预购价4;
        ///
        /// </summary>
        public decimal PreBuyPrice4 {
            get;
            set;
        }
        
        /// <summary>
        ///预购价5;
        ///
        /// </summary>
        public decimal PreBuyPrice5 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价1;
        ///
        /// </summary>
        public decimal PreSalePrice1 {
            // There are ten sale tiers and five purchase tiers, matching the tier counts in
            // PTypeUnitEntity and SavePtypeInfoEntity.
            get;
            set;
        }
        
        /// <summary>
        ///预销价2;
        ///
        /// </summary>
        public decimal PreSalePrice2 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价3;
        ///
        /// </summary>
        public decimal PreSalePrice3 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价4;
        ///
        /// </summary>
        public decimal PreSalePrice4 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价5;
        ///
        /// </summary>
        public decimal PreSalePrice5 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价6;
        ///
        /// </summary>
        public decimal PreSalePrice6 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价7;
        ///
        /// </summary>
        public decimal PreSalePrice7 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价8;
        ///
        /// </summary>
        public decimal PreSalePrice8 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价9;
        ///
        /// </summary>
        public decimal PreSalePrice9 {
            get;
            set;
        }
        
        /// <summary>
        ///预销价10;
        ///
        /// </summary>
        public decimal PreSalePrice10 {
            get;
            set;
        }
        
        /// <summary>
        ///零售价;
        ///
        /// </summary>
        public decimal RetailPrice {
            get;
            set;
        }
        
        /// <summary>
        ///高销价;
        ///
        /// </summary>
        public decimal TopSalePrice {
            get;
            set;
        }
        
        /// <summary>
        ///低销价;
        ///
        /// </summary>
        public decimal LowSalePrice {
            get;
            set;
        }
        
        /// <summary>
        ///设定参考价;
        ///
        /// </summary>
        public decimal RecPrice {
            // PTypeUnitEntity has no field for this value, while SavePtypeInfoEntity carries it as
            // Recprice.
            get;
            set;
        }
        
        /// <summary>
        ///高购价;
        ///
        /// </summary>
        public decimal TopBuyPrice {
            // TopBuyPrice sits apart from the purchase tiers, and no ordering between it and those
            // tiers is kept here.
            get;
            set;
        }
        
        /// <summary>
        ///参考成本价;
        ///
        /// </summary>
        public decimal ReferCostPrice {
            // ReferCostPrice is stored as entered and is not derived from the purchase tiers.
            get;
            set;
        }
        
        /// <summary>
        ///是否基准单位;
        ///
        /// </summary>
        public bool IsBaseUnitID {
            // This is set per row, and this class does not look at other rows for the same PID.
            get;
            set;
        }

        #endregion
    }
}
