/*
 * Storage location record as an aggregate root. It holds an int KID, tree placement through string
 * TypeId and Parid with Level, Sonnum and Soncount, names and codes, and contact and address text.
 * It also holds an SID link, a sync flag, two negative-stock permissions and custom values. Every
 * member is an auto-property, so new instances start with null strings, zero ints and false flags.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Stock {
    using System.ComponentModel.DataAnnotations;

    using Galbenia.Web.Ajax;
    using BaseModel;
    using Model.Common;
    
    public class TB_Bas_Stock_Entity : AggregateRoot {
        
        #region Constructors

        /// <summary>
        /// The constructor is empty and sets nothing beyond the type defaults.
        /// </summary>
        public TB_Bas_Stock_Entity() {
        }
        #endregion

        #region Properties
        /// <summary>
        ///存放处ID;
        ///
        /// </summary>
        public int KID {
            get;
            set;
        }

        /// <summary>
        ///分类ID;
        ///
        /// </summary>
        public string TypeId {
            // TypeId and Parid are strings while KID is an int, so the tree and the key use
            // different types.
            get;
            set;
        }

        /// <summary>
        ///父分类ID;
        ///
        /// </summary>
        public string Parid {
            get;
            set;
        }

        /// <summary>
        ///Level;
        ///
        /// </summary>
        public int Level {
            get;
            set;
        }

        /// <summary>
        ///Sonnum;
        ///
        /// </summary>
        public int Sonnum {
            // Sonnum and Soncount are stored values, and nothing here recounts them when children
            // are added or removed.
            get;
            set;
        }

        /// <summary>
        ///Soncount;
        ///
        /// </summary>
        public int Soncount {
            get;
            set;
        }

        /// <summary>
        ///长名;
        ///
        /// </summary>
        public string FullName {
            get;
            set;
        }

        /// <summary>
        ///短名;
        ///
        /// </summary>
        public string Name {
            get;
            set;
        }

        /// <summary>
        ///编码;
        ///
        /// </summary>
        public string UserCode {
            get;
            set;
        }

        /// <summary>
        ///备注;
        ///
        /// </summary>
        public string Comment {
            get;
            set;
        }

        /// <summary>
        ///删除标志;
        ///
        /// </summary>
        public bool Deleted {
            get;
            set;
        }

        /// <summary>
        ///地址;
        ///
        /// </summary>
        public string Add {
            // Address parts are split across Add, ProvinceName, CityName, ExpAreaName and
            // PostCode, and nothing here joins them into one line.
            get;
            set;
        }

        /// <summary>
        ///电话;
        ///
        /// </summary>
        public string Tel {
            get;
            set;
        }

        /// <summary>
        ///联系人;
        ///
        /// </summary>
        public string LinkMan {
            get;
            set;
        }

        /// <summary>
        ///省;
        ///
        /// </summary>
        public string ProvinceName {
            get;
            set;
        }

        /// <summary>
        ///市/区;
        ///
        /// </summary>
        public string CityName {
            get;
            set;
        }

        /// <summary>
        ///县;
        ///
        /// </summary>
        public string ExpAreaName {
            get;
            set;
        }

        /// <summary>
        ///邮政编码;
        ///
        /// </summary>
        public string PostCode {
            get;
            set;
        }

        /// <summary>
        ///手机号;
        ///
        /// </summary>
        public string Mobile {
            // Mobile is text, like Tel, so leading zeros and separators are kept as entered.
            get;
            set;
        }

        /// <summary>
        ///拼音首字母;
        ///
        /// </summary>
        public string PyCode {
            get;
            set;
        }

        /// <summary>
        ///SID;
        ///
        /// </summary>
        public int SID {
            // This is an int SID with no nullable form, so an unset link reads as 0.
            get;
            set;
        }

        /// <summary>
        ///网仓同步;
        ///
        /// </summary>
        public bool WdSyncFlag {
            get;
            set;
        }

        public CustomValueEntity CustomData {
            get;
            set;
        }
        /// <summary>
        /// 允许负库存
        /// </summary>
        public bool AllowNegativeStock {
            // AllowNegativeStock and AllowRealNegativeStock are separate bools, and nothing here
            // makes one depend on the other, so both, one or neither can be true.
            get;
            set;
        }
        /// <summary>
        /// 允许真负库存
        /// </summary>
        public bool AllowRealNegativeStock {
            get;
            set;
        }

        /// <summary>
        /// ImportType is a plain int that stays 0 until a caller sets it.
        /// </summary>
        public int ImportType {
            get; set;
        }
        #endregion
    }
}
