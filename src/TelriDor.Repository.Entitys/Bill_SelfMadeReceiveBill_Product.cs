/*
 * Maps rows of the Bill_SelfMadeReceiveBill_Product table to a serializable class in which every
 * property wraps a private field and carries a ColumnMapper attribute with its column name and SQL
 * type. No column here is flagged as primary key, and only ID is marked as identity. Rows refer
 * outward through several groups of ids: BillNumberId with BillType, the Task... trio, the From...
 * trio and FromFailBillID. The class does not load, check or join any of them. Cost, share and
 * quantity values are plain stored decimals, so no total, ratio or unit conversion is computed
 * inside it.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 表Bill_SelfMadeReceiveBill_Product实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeReceiveBill_Product", "")]
    public class Bill_SelfMadeReceiveBill_Product
    {
        /// <summary>
        /// The empty constructor leaves every int, byte and decimal field at 0, Draft at false and
        /// every string at null.
        /// </summary>
        public Bill_SelfMadeReceiveBill_Product() { }

        private int _billnumberid;
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "INT")]
        public int BillNumberId { get { return this._billnumberid; } set { this._billnumberid = value; } }

        /// <summary>
        /// IsExistsQCItems is stored as an int rather than a bool, so this class does not limit it
        /// to 0 and 1.
        /// </summary>
        private int _isexistsqcitems;

        /// <summary>
        /// 是否存在检验项目
        /// </summary>
        [ColumnMapper(ColumnName = "IsExistsQCItems", ColumnDataType = "INT")]
        public int IsExistsQCItems { get { return this._isexistsqcitems; } set { this._isexistsqcitems = value; } }


        private int _billtype;
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { get { return this._billtype; } set { this._billtype = value; } }



        private int _id;
        /// <summary>
        /// ID is flagged IsIdentity but not IsPrimaryKey, and no other property in this class sets
        /// IsPrimaryKey.
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsIdentity = true)]
        public int ID { get { return this._id; } set { this._id = value; } }



        private int _taskbillnumberid;
        /// <summary>
        /// TaskBillNumberID, TaskBillType and TaskBillID are three independent ints; nothing here
        /// checks that they describe one task row.
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillNumberID", ColumnDataType = "INT")]
        public int TaskBillNumberID { get { return this._taskbillnumberid; } set { this._taskbillnumberid = value; } }



        private int _taskbilltype;
        [ColumnMapper(ColumnName = "TaskBillType", ColumnDataType = "INT")]
        public int TaskBillType { get { return this._taskbilltype; } set { this._taskbilltype = value; } }



        private int _taskbillid;
        [ColumnMapper(ColumnName = "TaskBillID", ColumnDataType = "INT")]
        public int TaskBillID { get { return this._taskbillid; } set { this._taskbillid = value; } }



        private int _pid;
        [ColumnMapper(ColumnName = "PID", ColumnDataType = "INT")]
        public int PID { get { return this._pid; } set { this._pid = value; } }



        private int _kid;
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
        public int KID { get { return this._kid; } set { this._kid = value; } }



        private int _cargoid;
        [ColumnMapper(ColumnName = "CargoID", ColumnDataType = "INT")]
        public int CargoID { get { return this._cargoid; } set { this._cargoid = value; } }



        private int _wid;
        [ColumnMapper(ColumnName = "WID", ColumnDataType = "INT")]
        public int WID { get { return this._wid; } set { this._wid = value; } }



        private int _itemid;
        [ColumnMapper(ColumnName = "ItemID", ColumnDataType = "INT")]
        public int ItemID { get { return this._itemid; } set { this._itemid = value; } }



        private decimal _qty;
        /// <summary>
        /// Qty keeps 8 fractional digits in its NUMERIC(28,8) column; 0.123456789, for example, has
        /// one digit more than the column holds.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty { get { return this._qty; } set { this._qty = value; } }



        private decimal _costprice;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "CostPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CostPrice { get { return this._costprice; } set { this._costprice = value; } }



        /// <summary>
        /// This class does not keep CostTotal equal to CostPrice times Qty. With Qty 3 and
        /// CostPrice 2.5 the product would be 7.5, but any value assigned to CostTotal is kept as
        /// it is.
        /// </summary>
        private decimal _costtotal;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "CostTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CostTotal { get { return this._costtotal; } set { this._costtotal = value; } }



        private int _uid;
        [ColumnMapper(ColumnName = "UID", ColumnDataType = "INT")]
        public int UID { get { return this._uid; } set { this._uid = value; } }



        private decimal _floatqty;
        /// <summary>
        /// 浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { get { return this._floatqty; } set { this._floatqty = value; } }



        /// <summary>
        /// FloatQty, FloatUnitRate, FloatUID and FloatUnitMsg are stored side by side without
        /// conversion; FloatQty is not computed from Qty and FloatUnitRate here.
        /// </summary>
        private decimal _floatunitrate;
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { get { return this._floatunitrate; } set { this._floatunitrate = value; } }



        private int _floatuid;
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT")]
        public int FloatUID { get { return this._floatuid; } set { this._floatuid = value; } }



        private string _floatunitmsg;
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get { return this._floatunitmsg; } set { this._floatunitmsg = value; } }



        private string _goodsnumber;
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(200)")]
        public string GoodsNumber { get { return this._goodsnumber; } set { this._goodsnumber = value; } }



        /// <summary>
        /// ProduceDate and ValidDate are text columns of up to 200 length units rather than
        /// DateTime values. No date parsing or format check happens here, and an empty or null
        /// value is kept as given.
        /// </summary>
        private string _producedate;
        [ColumnMapper(ColumnName = "ProduceDate", ColumnDataType = "NVARCHAR(200)")]
        public string ProduceDate { get { return this._producedate; } set { this._producedate = value; } }



        private string _validdate;
        [ColumnMapper(ColumnName = "ValidDate", ColumnDataType = "NVARCHAR(200)")]
        public string ValidDate { get { return this._validdate; } set { this._validdate = value; } }



        private string _remarks;
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { get { return this._remarks; } set { this._remarks = value; } }



        private decimal _actualtime;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "ActualTime", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ActualTime { get { return this._actualtime; } set { this._actualtime = value; } }



        /// <summary>
        /// SelfMadeType is a byte, limited to values from 0 through 255.
        /// </summary>
        private byte _selfmadetype;
        [ColumnMapper(ColumnName = "SelfMadeType", ColumnDataType = "TINYINT")]
        public byte SelfMadeType { get { return this._selfmadetype; } set { this._selfmadetype = value; } }



        /// <summary>
        /// ShareDirectLabour, ShareAidedProduction, ShareFatoryBurden, ShareOtherFee and ShareFee
        /// are separate columns, and this class does not sum the four detailed shares into
        /// ShareFee.
        /// </summary>
        private decimal _sharedirectlabour;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "ShareDirectLabour", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareDirectLabour { get { return this._sharedirectlabour; } set { this._sharedirectlabour = value; } }



        private decimal _shareaidedproduction;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "ShareAidedProduction", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareAidedProduction { get { return this._shareaidedproduction; } set { this._shareaidedproduction = value; } }



        private decimal _sharefatoryburden;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "ShareFatoryBurden", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareFatoryBurden { get { return this._sharefatoryburden; } set { this._sharefatoryburden = value; } }



        private decimal _shareotherfee;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "ShareOtherFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareOtherFee { get { return this._shareotherfee; } set { this._shareotherfee = value; } }



        private int _finishtype;
        [ColumnMapper(ColumnName = "FinishType", ColumnDataType = "INT")]
        public int FinishType { get { return this._finishtype; } set { this._finishtype = value; } }



        private decimal _sharefee;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "ShareFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareFee { get { return this._sharefee; } set { this._sharefee = value; } }



        private int _sid;
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { get { return this._sid; } set { this._sid = value; } }



        private bool _draft;
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { get { return this._draft; } set { this._draft = value; } }



        /// <summary>
        /// RedWord is a byte rather than a bool, so it can hold any value from 0 to 255, while
        /// Draft is limited to true or false.
        /// </summary>
        private byte _redword;
        [ColumnMapper(ColumnName = "RedWord", ColumnDataType = "TINYINT")]
        public byte RedWord { get { return this._redword; } set { this._redword = value; } }



        /// <summary>
        /// ShowOrder is only a stored int; the class does not sort or renumber rows by it.
        /// </summary>
        private int _showorder;
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get { return this._showorder; } set { this._showorder = value; } }



        private int _relativeproductrowid;
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "RelativeProductRowID", ColumnDataType = "INT")]
        public int RelativeProductRowID { get { return this._relativeproductrowid; } set { this._relativeproductrowid = value; } }



        private decimal _otherfee;
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "OtherFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal OtherFee { get { return this._otherfee; } set { this._otherfee = value; } }



        /// <summary>
        /// FromBillNumberID, FromBillType and FromBillID are independent ints, and a zero in each
        /// is also what an unassigned row holds.
        /// </summary>
        private int _frombillnumberid;
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT")]
        public int FromBillNumberID { get { return this._frombillnumberid; } set { this._frombillnumberid = value; } }



        private int _frombilltype;
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public int FromBillType { get { return this._frombilltype; } set { this._frombilltype = value; } }



        private int _frombillid;
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public int FromBillID { get { return this._frombillid; } set { this._frombillid = value; } }



        /// <summary>
        /// The backing field is spelled _frmfailbillid, while the property and column are
        /// FromFailBillID; code inside the class has to use the field name as written.
        /// </summary>
        private int _frmfailbillid;

        /// <summary>
        /// 关联的不良品处理单的ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT")]
        public int FromFailBillID { get { return this._frmfailbillid; } set { this._frmfailbillid = value; } }



        private byte _proceduretype;
        [ColumnMapper(ColumnName = "ProcedureType", ColumnDataType = "TINYINT")]
        public byte ProcedureType { get { return this._proceduretype; } set { this._proceduretype = value; } }
        /// <summary>
        /// CostPriceSource is free text of up to 200 length units, stored separately from the
        /// CostPrice amount.
        /// </summary>
        private string _costpricesource;

        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "CostPriceSource", ColumnDataType = "NVARCHAR(200)")]
        public string CostPriceSource { get { return this._costpricesource; } set { this._costpricesource = value; } }
        /// <summary>
        /// APPRelativeRowID is an int whose backing field keeps the property's own mixed-case
        /// spelling; nothing here links it to RelativeProductRowID or ID.
        /// </summary>
        private int _APPRelativeRowID;
        /// <summary>
        /// 客户订单的EntryID
        /// </summary>
        [ColumnMapper(ColumnName = "APPRelativeRowID", ColumnDataType = "INT")]
        public int APPRelativeRowID { get { return this._APPRelativeRowID; } set { this._APPRelativeRowID = value; } }



        /// <summary>
        /// 主产品料号主键
        /// </summary>
        private int _mainproductpid;
        /// <summary>
        /// 主产品料号PID
        /// </summary>
        [ColumnMapper(ColumnName = "MainProductPID", ColumnDataType = "INT")]
        public int MainProductPID { get { return _mainproductpid; } set { _mainproductpid = value; } }
        
        /// <summary>
        /// 产品类型
        /// </summary>
        private byte _producttype;
        /// <summary>
        /// 产品类型
        /// 
        /// 0 主产品
        /// 
        /// 1 半成品
        /// </summary>
        [ColumnMapper(ColumnName = "ProductType", ColumnDataType = "TINYINT")]
        public byte ProductType { get { return _producttype; } set { _producttype = value; } }

        /// <summary>
        /// 按比例分摊 比例
        /// </summary>
        private decimal _sharerate;
        /// <summary>
        /// 按比例分摊 比例
        /// </summary>
        [ColumnMapper(ColumnName = "ShareRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareRate { get { return _sharerate; } set { _sharerate = value; } }


    }
}
