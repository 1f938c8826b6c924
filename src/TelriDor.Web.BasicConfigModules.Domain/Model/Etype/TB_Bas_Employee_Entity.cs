/*
 * Holds one employee record as an AggregateRoot: tree position (Typeid, Parid, Level, Soncount,
 * Sonnum), names and codes, DID and SID, personal and contact details, and four double-valued
 * figures. Each model property is a plain get/set over its own field with no checks, so nulls,
 * negatives and out-of-range values pass straight through. CustomData, Imgrandom and ImportType
 * sit after the model region as auto-properties.
 */
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Etype
{
	public class TB_Bas_Employee_Entity :AggregateRoot
	{
		public TB_Bas_Employee_Entity()
		{ }
		#region Model
		/// <summary>
		/// Level is a byte, so here it is capped at 255, whereas the brand and BType entities use
		/// int for Level.
		/// </summary>
		private string _typeid;
		private string _parid;
		private byte _level;
		private int _soncount;
		private int _sonnum;
		private string _fullname;
		private string _name;
		private string _usercode;
		private int _did;
		private int _sid;
		private string _pycode;
		private bool _deleted;
		private bool _withpic;
		private string _tel;
		private string _address;
		private string _comment;
		/// <summary>
		/// Sex is a bool, so it has exactly two states and no unset value. Marriage is a byte and
		/// can hold 0 to 255.
		/// </summary>
		private bool _sex;
		private string _nation;
		private string _knowledge;
		private string _blood;
		private string _health;
		private string _idcard;
		/// <summary>
		/// Birthday and JobTime are nullable and start as null. Every double below starts at 0, so
		/// a missing weight or rate cannot be told apart from a stored 0.
		/// </summary>
		private DateTime? _birthday;
		private byte _marriage;
		private string _job;
		private string _job2;
		private DateTime? _jobtime;
		/// <summary>
		/// Tel2 and Mob sit alongside Tel. Mail and Email are two separate fields, and setting one
		/// does not change the other.
		/// </summary>
		private string _tel2;
		private string _mob;
		private string _mail;
		private string _political;
		private string _nat_place;
		private string _college;
		private string _for_language;
		private string _reg_place;
		private string _com_level;
		private double _weight;
		private double _stature;
		private string _fam_status;
		private string _informer;
		private string _speciality;
		private string _for_lan_level;
		private string _postcode;
		private string _email;
		private string _qq;
		private string _msn;
		private string _blog;
		private string _mblog;
		/// <summary>
		/// MaxPre, TichengRate, BuyerMinvalue and SaleMinvalue are doubles, so fractional values
		/// are subject to binary floating-point rounding.
		/// </summary>
		private double _maxpre;
		private double _ticheng_rate;
		private double _buyer_minvalue;
		private double _sale_minvalue;
		
		public string Typeid
		{
			set { _typeid = value; }
			get { return _typeid; }
		}
		public string Parid
		{
			set { _parid = value; }
			get { return _parid; }
		}
		public byte Level
		{
			set { _level = value; }
			get { return _level; }
		}
		public int Soncount
		{
			set { _soncount = value; }
			get { return _soncount; }
		}
		public int Sonnum
		{
			set { _sonnum = value; }
			get { return _sonnum; }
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
		public string UserCode
		{
			set { _usercode = value; }
			get { return _usercode; }
		}
		public int DID
		{
			set { _did = value; }
			get { return _did; }
		}
		public int SID
		{
			set { _sid = value; }
			get { return _sid; }
		}
		public string PyCode
		{
			set { _pycode = value; }
			get { return _pycode; }
		}
		public bool Deleted
		{
			set { _deleted = value; }
			get { return _deleted; }
		}
		public bool WithPic
		{
			set { _withpic = value; }
			get { return _withpic; }
		}
		public string Tel
		{
			set { _tel = value; }
			get { return _tel; }
		}
		public string Address
		{
			set { _address = value; }
			get { return _address; }
		}
		public string Comment
		{
			set { _comment = value; }
			get { return _comment; }
		}
		public bool Sex
		{
			set { _sex = value; }
			get { return _sex; }
		}
		public string Nation
		{
			set { _nation = value; }
			get { return _nation; }
		}
		public string Knowledge
		{
			set { _knowledge = value; }
			get { return _knowledge; }
		}
		public string Blood
		{
			set { _blood = value; }
			get { return _blood; }
		}
		public string Health
		{
			set { _health = value; }
			get { return _health; }
		}
		public string IDcard
		{
			set { _idcard = value; }
			get { return _idcard; }
		}
		public DateTime? Birthday
		{
			set { _birthday = value; }
			get { return _birthday; }
		}
		public byte Marriage
		{
			set { _marriage = value; }
			get { return _marriage; }
		}
		public string Job
		{
			set { _job = value; }
			get { return _job; }
		}
		public string Job2
		{
			set { _job2 = value; }
			get { return _job2; }
		}
		public DateTime? JobTime
		{
			set { _jobtime = value; }
			get { return _jobtime; }
		}
		public string Tel2
		{
			set { _tel2 = value; }
			get { return _tel2; }
		}
		public string Mob
		{
			set { _mob = value; }
			get { return _mob; }
		}
		public string Mail
		{
			set { _mail = value; }
			get { return _mail; }
		}
		public string Political
		{
			set { _political = value; }
			get { return _political; }
		}
		public string Nat_place
		{
			set { _nat_place = value; }
			get { return _nat_place; }
		}
		public string College
		{
			set { _college = value; }
			get { return _college; }
		}
		public string For_language
		{
			set { _for_language = value; }
			get { return _for_language; }
		}
		public string Reg_place
		{
			set { _reg_place = value; }
			get { return _reg_place; }
		}
		public string Com_level
		{
			set { _com_level = value; }
			get { return _com_level; }
		}
		public double Weight
		{
			set { _weight = value; }
			get { return _weight; }
		}
		public double Stature
		{
			set { _stature = value; }
			get { return _stature; }
		}
		public string Fam_status
		{
			set { _fam_status = value; }
			get { return _fam_status; }
		}
		public string Informer
		{
			set { _informer = value; }
			get { return _informer; }
		}
		public string Speciality
		{
			set { _speciality = value; }
			get { return _speciality; }
		}
		public string For_lan_level
		{
			set { _for_lan_level = value; }
			get { return _for_lan_level; }
		}
		public string PostCode
		{
			set { _postcode = value; }
			get { return _postcode; }
		}
		public string Email
		{
			set { _email = value; }
			get { return _email; }
		}
		public string QQ
		{
			set { _qq = value; }
			get { return _qq; }
		}
		public string Msn
		{
			set { _msn = value; }
			get { return _msn; }
		}
		public string Blog
		{
			set { _blog = value; }
			get { return _blog; }
		}
		public string MBlog
		{
			set { _mblog = value; }
			get { return _mblog; }
		}
		public double MaxPre
		{
			set { _maxpre = value; }
			get { return _maxpre; }
		}
		/// <summary>
		/// TichengRate is backed by _ticheng_rate. The underscore is dropped from the public name,
		/// as with BuyerMinvalue and SaleMinvalue.
		/// </summary>
		public double TichengRate
		{
			set { _ticheng_rate = value; }
			get { return _ticheng_rate; }
		}
		public double BuyerMinvalue
		{
			set { _buyer_minvalue = value; }
			get { return _buyer_minvalue; }
		}
		public double SaleMinvalue
		{
			set { _sale_minvalue = value; }
			get { return _sale_minvalue; }
		}
		#endregion Model
		/// <summary>
		/// CustomData has no initializer, so it is null until a caller assigns it. Check for null
		/// before reading it.
		/// </summary>
		public CustomValueEntity CustomData { get; set; }
		/// <summary>
		/// Imgrandom and ImportType both start at 0 through their initializers.
		/// </summary>
		public int Imgrandom { get; set; } = 0;
		public int ImportType { get; set; } = 0;
	}
}
