/*
 * Holds the input of a batch edit of products as plain settable properties with no logic of its
 * own. A caller fills in only what it wants to change. Unset values are told apart by their
 * starting state: null for nullable ints and for strings without an initializer, -1 for several
 * int flags, and "00000" or "" for a few strings. The consumer has to read each property against
 * its own starting value.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    using System;
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;
    using System.Collections.Generic;

    /// <summary>
    /// Input for a batch edit of products; most filters are nullable or preset, so only the fields
    /// given take effect.
    /// </summary>
    public class BatchModifyEntity : IEntity {
        
        #region Constructors

        /// <summary>
        /// The empty constructor sets nothing itself; the property initializers give every new
        /// instance its starting values.
        /// </summary>
        public BatchModifyEntity() {
        }


        /// <summary>
        /// Pid and Pids are both strings and are stored as sent, with nothing here parsing or
        /// checking them.
        /// </summary>
        public string Pid { get; set; }
        #endregion
        #region Properties
        /// <summary>
        /// 商品id
        /// </summary>
        public string Pids {
            get;
            set;
        }

        /// <summary>
        ///上级分类;
        ///
        /// </summary>
        public string ParId { get; set; } = "00000";

        /// <summary>
        ///基础数据类型;
        ///
        /// </summary>
        public string Typeid { get; set; } = "";

        /// <summary>
        /// 要移动的项;
        ///
        /// </summary>
        public int FieldIndex {
            get;
            set;
        }

        /// <summary>
        /// FieldName, the FieldText properties and the FieldValue properties are separate strings,
        /// and nothing here ties a text to a value; any pairing is up to the code that reads them.
        /// </summary>
        public string FieldName {
            get;
            set;
        }

        public string FieldText {
            get;
            set;
        }

        public string FieldText1 {
            get;
            set;
        }

        public string FieldText2 {
            get;
            set;
        }

        /// <summary>
        /// 值
        /// </summary>
        public string FieldValue {
            get;
            set;
        }

        public string FieldValue1 {
            get;
            set;
        }

        public string FieldValue2 {
            get;
            set;
        }

        /// <summary>
        /// 是否前缀
        /// </summary>
        public bool IsPrefix {
            // IsPrefix is a plain bool, so it starts false and cannot show that it was left out.
            get;
            set;
        }

        /// <summary>
        /// Nullable ints in this class can stand for a field left unchanged.
        /// </summary>
        public int? Sid {
            get;
            set;
        }

        public int? IsOutBuy {
            get;
            set;
        }

        public int? IsSelfMade {
            get;
            set;
        }

        public int? IsSubcontract {
            get;
            set;
        }

        public int? IsOutBuySet {
            get;
            set;
        }

        public int? IsSelfMadeSet {
            get;
            set;
        }

        public int? IsSubcontractSet {
            get;
            set;
        }

        public int? BuyPeriod {
            get;
            set;
        }

        public int? ProductionPeriod {
            get;
            set;
        }

        public int? SubcontractPeriod {
            get;
            set;
        }

        public int? WorkBID {
            get;
            set;
        }

        public int? WID {
            get;
            set;
        }

        /// <summary>
        /// Units has no initializer, so it is null unless the caller supplies it; check it before
        /// iterating.
        /// </summary>
        public List<PTypeUnitEntity> Units {
            get;
            set;
        }

        public string UserCode {
            get;
            set;
        }

        public string FullName {
            get;
            set;
        }

        public string ParentName {
            get;
            set;
        }

        public string EntryCode {
            get;
            set;
        }

        public string Standard {
            get;
            set;
        }

        public string Type {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public string Area {
            get;
            set;
        }

        public bool ShowPath {
            get;
            set;
        }

        public string PyCode {
            get;
            set;
        }
        public string BrandTypeid {
            get;
            set;
        }
        public string Btypeid {
            get;
            set;
        }
        /// <summary>
        /// Start and end dates are passed as strings, not parsed here.
        /// </summary>
        public string StartDate {
            get;
            set;
        }

        /// <summary>
        /// Mode is a non-nullable int starting at 0, so an omitted Mode looks the same as an
        /// explicit 0.
        /// </summary>
        public int Mode {
            get;
            set;
        }

        public string Tel1 {
            get;
            set;
        }

        public string Tel2 {
            get;
            set;
        }

        public string Tel3 {
            get;
            set;
        }

        public string EndDate {
            get;
            set;
        }

        public string PcTypeid {
            get;
            set;
        }

        /// <summary>
        /// IsBrand starts at the int default of 0, unlike StopBuy and StopUse just below, which
        /// start at -1 and so can tell an omitted value from 0.
        /// </summary>
        public int IsBrand {
            get;
            set;
        }
        /// <summary>
        /// 停购
        /// </summary>
        public int StopBuy { get; set; } = -1;
        /// <summary>
        /// 停用
        /// </summary>
        public int StopUse { get; set; } = -1;

        /// <summary>
        /// strModi starts as an empty string rather than null, so string calls on it do not throw
        /// when it was never set.
        /// </summary>
        public string strModi { get; set; } = "";

        /// <summary>
        /// IsEncode and IsCategory also start at -1.
        /// </summary>
        public int IsEncode{ get; set; } = -1;

        public int IsCategory { get; set; } = -1;

        /// <summary>
        /// Stocktypeid, Gainitemid and Costitemid are nullable like Sid, so null can mean the field
        /// was not given.
        /// </summary>
        public int? Stocktypeid {
            get; set;
        }
        public int? Gainitemid {
            get; set;
        }
        public int? Costitemid {
            get; set;
        }
        /// <summary>
        /// CustomCondition has no initializer and stays null when not given.
        /// </summary>
        public string CustomCondition { get; set; }


        /// <summary>
        /// 门店ID
        /// </summary>
        public string CompanyIds { get; set; }

        /// <summary>
        /// PQTypes is a string that starts empty; it sits apart from the int PQType and the
        /// nullable PQRatio at the end of the class.
        /// </summary>
        public string PQTypes {get;set;} = "";
        #endregion
        /// <summary>
        /// The address and contact strings have no initializers, so each is null when the caller
        /// leaves it out.
        /// </summary>
        public string Addr { get; set; }
        public string LinkName { get; set; }
        public string LinkCall { get; set; }
        public string LinkMobil { get; set; }
        public string LinkTel { get; set; }
        public string LinkAddr { get; set; }

        /// <summary>
        /// 质检项目id的集合
        /// </summary>
        public string Etypeids { get; set; }

        /// <summary>
        /// Arids is one unparsed string, held the same way as Etypeids above.
        /// </summary>
        public string Arids { get; set; }

        /// <summary>
        /// 商品质检类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 商品质检比例
        /// </summary>
        public decimal? PQRatio { get; set; }
}
}
