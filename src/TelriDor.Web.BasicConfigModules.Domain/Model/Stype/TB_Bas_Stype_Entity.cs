/*
 * Customer or supplier group record as an aggregate root. It holds an int SID and tree placement
 * through string TypeId and Parid with Level, Sonnum and Soncount. It also holds names, contact,
 * tax and bank text, BID columns, a price type, four accounting item IDs, verification fields and
 * custom values. Three verification values exist twice under names that differ only in case and
 * type, which C# treats as separate properties.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Stype {
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;
    using Model.Common;
    using BaseModel;
    
    public class TB_Bas_Stype_Entity : AggregateRoot {
        
        #region Constructors

        /// <summary>
        /// The constructor is empty, so all values start at their type defaults.
        /// </summary>
        public TB_Bas_Stype_Entity() {
        }
        #endregion

        #region Properties
        /// <summary>
        ///使用对象;
        ///0：与客户相关 ；
        ///1：与供应商相关；
        ///
        /// </summary>
        public int SID {
            // This is stored as an int, so code that branches on it should handle values other
            // than 0 and 1.
            get;
            set;
        }
        
        /// <summary>
        ///客户类别ID;
        ///
        /// </summary>
        public string TypeId {
            // TypeId and Parid are strings, so tree navigation compares text IDs.
            get;
            set;
        }
        
        /// <summary>
        ///父级ID;
        ///
        /// </summary>
        public string Parid {
            get;
            set;
        }
        
        /// <summary>
        ///当前级别;
        ///
        /// </summary>
        public int Level {
            get;
            set;
        }
        
        /// <summary>
        ///子节点个数;
        ///
        /// </summary>
        public int Sonnum {
            // Sonnum and Soncount are stored counters that callers keep in step with the tree, and
            // this class never recounts them.
            get;
            set;
        }
        
        /// <summary>
        ///子孙节点个数;
        ///
        /// </summary>
        public int Soncount {
            get;
            set;
        }
        
        /// <summary>
        ///完整名称;
        ///
        /// </summary>
        public string FullName {
            get;
            set;
        }
        
        /// <summary>
        ///名称;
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
        ///联系人;
        ///
        /// </summary>
        public string LinkMan {
            get;
            set;
        }
        
        /// <summary>
        ///地址;
        ///
        /// </summary>
        public string Address {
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
        ///邮编;
        ///
        /// </summary>
        public string PostCode {
            get;
            set;
        }
        
        /// <summary>
        ///税号;
        ///
        /// </summary>
        public string TaxNo {
            get;
            set;
        }
        
        /// <summary>
        ///开户银行;
        ///
        /// </summary>
        public string Bank {
            get;
            set;
        }
        
        /// <summary>
        ///帐号;
        ///
        /// </summary>
        public string Account {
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
        ///拼音首字母;
        ///
        /// </summary>
        public string PyCode {
            get;
            set;
        }
        
        /// <summary>
        ///客户展示为BID列;
        ///
        /// </summary>
        public int ClientBID {
            get;
            // ClientBID and ProviderBID are separate ints, and nothing here picks one based on
            // SID.
            set;
        }
        
        /// <summary>
        ///供应商展示为BID列;
        ///
        /// </summary>
        public int ProviderBID {
            get;
            set;
        }
        
        /// <summary>
        ///价格类型;
        ///
        /// </summary>
        public byte PriceType {
            get;
            // This is a byte, so it holds 0 to 255, and larger int values need an explicit cast to
            // fit.
            set;
        }
        
        /// <summary>
        ///辅助核算项目;
        ///
        /// </summary>
        public int AFID1 {
            // AFID1 to AFID4 are four separate int slots with no nullable form, so an unused slot
            // reads as 0.
            get;
            set;
        }
        
        /// <summary>
        ///辅助核算项目;
        ///
        /// </summary>
        public int AFID2 {
            get;
            set;
        }
        
        /// <summary>
        ///辅助核算项目;
        ///
        /// </summary>
        public int AFID3 {
            get;
            set;
        }
        
        /// <summary>
        ///辅助核算项目;
        ///
        /// </summary>
        public int AFID4 {
            get;
            set;
        }
        
        /// <summary>
        ///期初;
        ///
        /// </summary>
        public bool IfAssetsIni {
            get;
            set;
        }
        
        /// <summary>
        ///是否自验通过;
        ///
        /// </summary>
        public bool IsSelfVerify {
            // IsSelfVerify is a bool while isselfverify below is an int. They are distinct
            // properties, and setting one leaves the other unchanged.
            get;
            set;
        }
        
        /// <summary>
        ///自验人EID;
        ///
        /// </summary>
        public int VerifyID {
            // VerifyID and verifyid are separate ints that differ only in case, so a caller must
            // set whichever one its reader uses.
            get;
            set;
        }

        /// <summary>
        ///CalcFullName;
        ///
        /// </summary>
        public string CalcFullName {
            // CalcFullName and calcFullName are separate strings, and neither is computed from
            // FullName here.
            get;
            set;
        }
        
        
        /// <summary>
        /// 上传标志
        /// </summary>
        public int IsUpLoad {
            // IsUpLoad is an int, not a bool, so it can carry more than two states.
            get;
            set;
        }

        /// <summary>
        /// 是否自验通过字段
        /// </summary>
        public int isselfverify {
            // This is the int counterpart of IsSelfVerify, and this class keeps no conversion
            // between the two.
            get;
            set;
        }

        /// <summary>
        /// 自验人EID字段
        /// </summary>
        public int verifyid {
            get;
            set;
        }

        /// <summary>
        /// 完整名称字段
        /// </summary>
        public string calcFullName {
            get;
            set;
        }

        /// <summary>
        /// 员工EID;
        /// 
        /// </summary>
        public string EID {
            // EID is a string here, unlike the int EID on the item record, so values need
            // conversion when moving between them.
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
