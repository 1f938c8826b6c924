/*
 * Declares four ORM entities, each tied to a table by TableMapperAttribute: the assist record of a
 * BType, credit rows keyed by BID and SID, the BType itself, and its pictures. Each class keeps
 * plain backing fields behind get/set pairs with no validation, so negatives, nulls and
 * out-of-range values are stored as given. ColumnMapper marks the identity column of each class,
 * and IgnoreColumn marks members such as DataVersion. The assist, credit and picture rows each
 * carry a BID, the same name as the BType entity's identity key.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Btype
{
	/// <summary>
	/// BType实体类
	/// </summary>
	[TableMapperAttribute("Bas_BType_Assist")]
	public class TB_Bas_BType_Assist_Entity:IEntity
	{
		/// <summary>
		/// The constructor sets nothing. The field initializers give a new instance its defaults,
		/// such as ARLimitTime starting at 9999.
		/// </summary>
		public TB_Bas_BType_Assist_Entity()
		{}
		#region Model
		private int _id;
		private int _bid;
		private int _arid;
		private string _telandaddress;
		private string _postcode;
		private string _taxnumber;
		private string _bankandacount;
		private string _comment;
		/// <summary>
		/// CreateDate, newCreatetime and LastUpdateTime are nullable and start as null. Maker and
		/// Reviser are plain ints that start at 0, so an unset maker reads the same as a stored 0.
		/// </summary>
		private DateTime? _createdate;
		private int _maker;
		private DateTime? _newcreatetime;
		private int _reviser;
		private DateTime? _lastupdatetime;
		private string _tel1;
		private string _tel2;
		private string _tel3;
		private string _fax;
		private string _wwww;
		private string _bank;
		private string _bankname;
		private string _email;
		/// <summary>
		/// This is the only field in the class with a non-default starting value. A freshly built
		/// instance reports 9999 here, not 0, until something overwrites it.
		/// </summary>
		private int _arlimittime = 9999;
		private int _paymentltime;
		private int _cqdays;
		/// <summary>
		/// Chkskmonthday is declared with armonth and Skmonthday, and Chkfkmonthday with apmonth
		/// and Fkmonthday. Flags and numbers are stored independently, so nothing here clears the
		/// numbers when a flag is false.
		/// </summary>
		private bool _chkskmonthday;
		private int _armonth;
		private int _skmonthday;
		private bool _chkfkmonthday;
		private int _apmonth;
		private int _fkmonthday;
		/// <summary>
		/// Cqdays, Dzdays and Dzwarningdays have Fk-prefixed counterparts: Fkcqdays, Fkdzdays and
		/// Fkdzwarningdays. Each is a separate value, and nothing links a value to its counterpart.
		/// </summary>
		private int _dzdays;
		private int _dzwarningdays;
		/// <summary>
		/// Ckarlimittime and Ckpaymentltime are bytes, so they hold only 0 to 255, unlike the int
		/// ARLimitTime and PaymentLTime.
		/// </summary>
		private byte _ckarlimittime;
		private byte _ckpaymentltime;
		private int _fkcqdays;
		private int _fkdzdays;
		private int _fkdzwarningdays;
		private string _consigneeaddress;
		private string _consignee;
		private string _consigneetel;
        #endregion Model
        /// <summary>
        /// 后返时限，这个表示的是后返政策计算返点时是否包含限制天数的货品
        /// </summary>
        public int BackLimitDay { get; set; }
        /// <summary>
        /// 后返比例，后返政策计算返点的比例
        /// </summary>
        public int BackPercent { get; set; }
        /// <summary>
        /// IsIdentity is set but IsPrimaryKey is not, unlike the picture entity below, which sets
        /// both.
        /// </summary>
        [ColumnMapper( IsIdentity = true)]
		public int ID
		{
			set{ _id=value;}
			get{return _id;}
		}
		public int BID
		{
			set{ _bid=value;}
			get{return _bid;}
		}
		public int ArID
		{
			set{ _arid=value;}
			get{return _arid;}
		}
		public string TelAndAddress
		{
			set{ _telandaddress=value;}
			get{return _telandaddress;}
		}
		public string PostCode
		{
			set{ _postcode=value;}
			get{return _postcode;}
		}
		public string TaxNumber
		{
			set{ _taxnumber=value;}
			get{return _taxnumber;}
		}
		public string BankAndAcount
		{
			set{ _bankandacount=value;}
			get{return _bankandacount;}
		}
		public string Comment
		{
			set{ _comment=value;}
			get{return _comment;}
		}
		public DateTime? CreateDate
		{
			set{ _createdate=value;}
			get{return _createdate;}
		}
		public int Maker
		{
			set{ _maker=value;}
			get{return _maker;}
		}
		/// <summary>
		/// The lower-case first letter is part of the member name, so code that refers to it by
		/// name or by string must spell it newCreatetime exactly.
		/// </summary>
		public DateTime? newCreatetime
		{
			set{ _newcreatetime=value;}
			get{return _newcreatetime;}
		}
		public int Reviser
		{
			set{ _reviser=value;}
			get{return _reviser;}
		}
		public DateTime? LastUpdateTime
		{
			set{ _lastupdatetime=value;}
			get{return _lastupdatetime;}
		}
		public string Tel1
		{
			set{ _tel1=value;}
			get{return _tel1;}
		}
		public string Tel2
		{
			set{ _tel2=value;}
			get{return _tel2;}
		}
		public string Tel3
		{
			set{ _tel3=value;}
			get{return _tel3;}
		}
		public string Fax
		{
			set{ _fax=value;}
			get{return _fax;}
		}
		/// <summary>
		/// The public property is WWW, while its backing field is _wwww with four w's.
		/// </summary>
		public string WWW
		{
			set{ _wwww=value;}
			get{return _wwww;}
		}
		public string Bank
		{
			set{ _bank=value;}
			get{return _bank;}
		}
		public string BankName
		{
			set{ _bankname=value;}
			get{return _bankname;}
		}
		public string Email
		{
			set{ _email=value;}
			get{return _email;}
		}
		public int ARLimitTime
		{
			set{ _arlimittime=value;}
			get{return _arlimittime;}
		}
		public int PaymentLTime
		{
			set{ _paymentltime=value;}
			get{return _paymentltime;}
		}
		public int Cqdays
		{
			set{ _cqdays=value;}
			get{return _cqdays;}
		}
		public bool Chkskmonthday
		{
			set{ _chkskmonthday=value;}
			get{return _chkskmonthday;}
		}
		/// <summary>
		/// armonth and apmonth begin with a lower-case letter, unlike the members around them, and
		/// name-based references must match that spelling.
		/// </summary>
		public int armonth
		{
			set{ _armonth=value;}
			get{return _armonth;}
		}
		public int Skmonthday
		{
			set{ _skmonthday=value;}
			get{return _skmonthday;}
		}
		public bool Chkfkmonthday
		{
			set{ _chkfkmonthday=value;}
			get{return _chkfkmonthday;}
		}
		public int apmonth
		{
			set{ _apmonth=value;}
			get{return _apmonth;}
		}
		public int Fkmonthday
		{
			set{ _fkmonthday=value;}
			get{return _fkmonthday;}
		}
		public int Dzdays
		{
			set{ _dzdays=value;}
			get{return _dzdays;}
		}
		public int Dzwarningdays
		{
			set{ _dzwarningdays=value;}
			get{return _dzwarningdays;}
		}
		public byte Ckarlimittime
		{
			set{ _ckarlimittime=value;}
			get{return _ckarlimittime;}
		}
		public byte Ckpaymentltime
		{
			set{ _ckpaymentltime=value;}
			get{return _ckpaymentltime;}
		}
		public int Fkcqdays
		{
			set{ _fkcqdays=value;}
			get{return _fkcqdays;}
		}
		public int Fkdzdays
		{
			set{ _fkdzdays=value;}
			get{return _fkdzdays;}
		}
		public int Fkdzwarningdays
		{
			set{ _fkdzwarningdays=value;}
			get{return _fkdzwarningdays;}
		}
		public string ConsigneeAddress
		{
			set{ _consigneeaddress=value;}
			get{return _consigneeaddress;}
		}
		public string Consignee
		{
			set{ _consignee=value;}
			get{return _consignee;}
		}
		public string ConsigneeTel
		{
			set{ _consigneetel=value;}
			get{return _consigneetel;}
		}
        /// <summary>
        /// 该字段只用于保存事务，不对应到数据库中的实际字段
        /// </summary>
        [IgnoreColumn]
        public string DataVersion { get; set; }
    }

	/// <summary>
	/// Btype_Credit实体类
	/// </summary>
	[TableMapperAttribute("Bas_Btype_Credit")]
	public class TB_Bas_Btype_Credit_Entity:IEntity
    {
		/// <summary>
		/// A credit row links one BID and one SID to a single amount. Nothing in the class stops
		/// two rows from sharing the same BID and SID.
		/// </summary>
		public TB_Bas_Btype_Credit_Entity()
		{}
		#region Model
		private int _id;
		private int _bid;
		private int _sid;
		/// <summary>
		/// Credit is nullable, so a row with no amount stays null rather than reading as 0.
		/// </summary>
		private double? _credit;
        #endregion Model
        [ColumnMapper(IsIdentity = true)]
		public int ID
		{
			set{ _id=value;}
			get{return _id;}
		}
		public int BID
		{
			set{ _bid=value;}
			get{return _bid;}
		}
		public int SID
		{
			set{ _sid=value;}
			get{return _sid;}
		}
		public double? Credit
		{
			set{ _credit=value;}
			get{return _credit;}
		}
        /// <summary>
        /// 该字段只用于保存事务，不对应到数据库中的实际字段
        /// </summary>
        [IgnoreColumn]
        public string DataVersion { get; set; }
    }

    /// <summary>
    /// BType实体类
    /// </summary>
    [TableMapperAttribute("Bas_BType")]
    public class TB_Bas_BType_Entity : IEntity
    {
        /// <summary>
        /// The BType entity's key is BID, marked as the identity column. Soncount and Sonnum sit
        /// beside the mapped fields but are excluded the same way DataVersion is.
        /// </summary>
        public TB_Bas_BType_Entity()
        { }
        #region Model
        private int _bid;
        private string _typeid;
        private string _parid;
        /// <summary>
        /// Level is an int here, whereas the employee entity in this program stores its Level as a
        /// byte.
        /// </summary>
        private int _level;
        private int _soncount;
        private int _sonnum;
        private string _usercode;
        private string _fullname;
        private string _name;
        private bool _deleted;
        private int _isclient;
        /// <summary>
        /// Both discounts are nullable doubles, so a missing discount is null rather than 0.
        /// </summary>
        private double? _salediscount;
        private double? _buydiscount;
        private string _pycode;
        private int _cid;
        private int _pricetrackenable;
        private int _eid;
        /// <summary>
        /// SalePriceType and BuyPriceType are bytes holding 0 to 255. The values they take are not
        /// defined in this class.
        /// </summary>
        private byte _salepricetype;
        private int _expressid;
        private byte _buypricetype;
        private bool _canNotModifyPrice;
        private int _denominatedid;
        private bool _isCarrier;
        private bool _withPic;

        /// <summary>
        /// _importType and _isOutsourcing are set explicitly to 0 and false, the same values they
        /// would get by default.
        /// </summary>
        private int _importType = 0;
        private bool _isOutsourcing = false;
        #endregion Model
        [ColumnMapper(IsIdentity = true)]
        public int BID
        {
            set { _bid = value; }
            get { return _bid; }
        }
        public string TypeId
        {
            set { _typeid = value; }
            get { return _typeid; }
        }
        public string Parid
        {
            set { _parid = value; }
            get { return _parid; }
        }
        public int Level
        {
            set { _level = value; }
            get { return _level; }
        }
        /// <summary>
        /// Soncount and Sonnum carry IgnoreColumn, the attribute DataVersion uses, whose own
        /// comment says it has no database field.
        /// </summary>
        [IgnoreColumn]
        public int Soncount
        {
            set { _soncount = value; }
            get { return _soncount; }
        }
        [IgnoreColumn]
        public int Sonnum
        {
            set { _sonnum = value; }
            get { return _sonnum; }
        }
        public string UserCode
        {
            set { _usercode = value; }
            get { return _usercode; }
        }
        public string FullName
        {
            set { _fullname = value; }
            get { return _fullname; }
        }
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }
        public bool Deleted
        {
            set { _deleted = value; }
            get { return _deleted; }
        }
        public int IsClient
        {
            set { _isclient = value; }
            get { return _isclient; }
        }
        public double? SaleDiscount
        {
            set { _salediscount = value; }
            get { return _salediscount; }
        }
        public double? BuyDiscount
        {
            set { _buydiscount = value; }
            get { return _buydiscount; }
        }
        public string PyCode
        {
            set { _pycode = value; }
            get { return _pycode; }
        }
        public int CID
        {
            set { _cid = value; }
            get { return _cid; }
        }
        public int PriceTrackEnable
        {
            set { _pricetrackenable = value; }
            get { return _pricetrackenable; }
        }
        public int EID
        {
            set { _eid = value; }
            get { return _eid; }
        }
        public byte SalePriceType
        {
            set { _salepricetype = value; }
            get { return _salepricetype; }
        }
        public int ExpressID
        {
            set { _expressid = value; }
            get { return _expressid; }
        }
        public byte BuyPriceType
        {
            set { _buypricetype = value; }
            get { return _buypricetype; }
        }
        public bool CanNotModifyPrice
        {
            set { _canNotModifyPrice = value; }
            get { return _canNotModifyPrice; }
        }
        /// <summary>
        /// The public name is DenominateDID, with the capital D shifted, while the field is
        /// _denominatedid. Name-based references must use DenominateDID.
        /// </summary>
        public int DenominateDID
        {
            set { _denominatedid = value; }
            get { return _denominatedid; }
        }
        public bool IsCarrier
        {
            set { _isCarrier = value; }
            get { return _isCarrier; }
        }
        /// <summary>
        /// 是否有图片
        /// </summary>
        public bool WithPic
        {
            set { _withPic = value; }
            get { return _withPic; }
        }
        /// <summary>
		/// 该字段只用于保存事务，不对应到数据库中的实际字段
		/// </summary>
        [IgnoreColumn]
        public string DataVersion { get; set; } = null;

        /// <summary>
        /// 导入类型，1、正常导入
        /// </summary>
        public int ImportType
        {
            set { _importType = value; }
            get { return _importType; }
        }
        /// <summary>
        /// IsOutsourcing carries no IgnoreColumn attribute, unlike DataVersion just above it.
        /// </summary>
        public bool IsOutsourcing {
            set { _isOutsourcing = value; }
            get { return _isOutsourcing; }
        }

    }

    /// <summary>
    /// Btype_Picture实体类
    /// </summary>
    [TableMapperAttribute("Bas_Btype_Picture")]
    public class TB_Bas_BType_Picture_Entity : IEntity
    {
        public TB_Bas_BType_Picture_Entity()
		{}
		#region Model
		/// <summary>
		/// The #region Model opened here closes only at the end of the class, so it also encloses
		/// the properties.
		/// </summary>
		private int _id;
		private int _bid;
		private string _name;
		private string _imgurl;
		private string _pic;
		private int _length;
		private string _filename;
		private string _type;

        /// <summary>
        /// This is the only key in this file that sets IsPrimaryKey as well as IsIdentity. The
        /// property name includes the leading underscore (_ID), the same as its field apart from
        /// case.
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public int _ID
        {
            set { _id = value; }
            get { return _id; }
        }
        public int BID
        {
            set { _bid = value; }
            get { return _bid; }
        }
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }
        public string ImgURL
        {
            set { _imgurl = value; }
            get { return _imgurl; }
        }
        public string Pic
        {
            set { _pic = value; }
            get { return _pic; }
        }
        /// <summary>
        /// Length is stored separately from Pic and ImgURL, and nothing here keeps it in step with
        /// either.
        /// </summary>
        public int Length
        {
            set { _length = value; }
            get { return _length; }
        }
        public string Filename
        {
            set { _filename = value; }
            get { return _filename; }
        }
        public string Type
        {
            set { _type = value; }
            get { return _type; }
        }
        #endregion Model

    }
}
