/*
 * Per-product, per-location stock thresholds as an aggregate root. PID and KID identify the pair,
 * two limits bound the quantity, OrderQty gives an order amount, and CustomData holds extra
 * values.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Stock {
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;
    using BaseModel;
    using Model.Common;

    
    public class TB_Bas_Stock_Alarm_Entity : AggregateRoot {
        
        #region Constructors

        public TB_Bas_Stock_Alarm_Entity() {
        }
        #endregion

        #region Properties
        /// <summary>
        ///商品ID;
        ///
        /// </summary>
        public int PID {
            get;
            set;
        }
        
        /// <summary>
        ///存放处ID;
        ///
        /// </summary>
        public int KID {
            get;
            set;
        }
        
        /// <summary>
        ///上限库存数量;
        ///
        /// </summary>
        public double UpLimitQty {
            // The limits are doubles set independently, so no order between lower and upper is
            // kept here, and fractional values may not compare exactly.
            get;
            set;
        }
        
        /// <summary>
        ///下限库存数量;
        ///
        /// </summary>
        public double DownLimitQty {
            get;
            set;
        }
        
        /// <summary>
        ///订货数量;
        ///
        /// </summary>
        public double OrderQty {
            get;
            set;
        }

        public CustomValueEntity CustomData {
            get;
            set;
        }
        #endregion
    }
}
