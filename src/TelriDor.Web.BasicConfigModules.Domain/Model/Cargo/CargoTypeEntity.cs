/*
 * Holds one goods-category record as an AggregateRoot: type, id, codes, names, path code, Kid and
 * import type, all as plain get/set pairs. Two values are captured when an instance is created:
 * OperateTime from the local clock and Eid from SessionManager.EID. Both keep those values until
 * they are overwritten.
 */
using System;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Cargo
{
    public class CargoTypeEntity : AggregateRoot
    {
        /// <summary>
        /// DateTime.Now gives local time. It is read once per instance, when the field initializers
        /// run, not at any later step.
        /// </summary>
        private DateTime _OperateTime = DateTime.Now;

        public DateTime OperateTime
        {
            get { return _OperateTime; }
            set { _OperateTime = value; }
        }
        /// <summary>
        /// Read from SessionManager.EID at construction, so the value is whatever that returns at
        /// that moment. Assign Eid afterwards to use a different one.
        /// </summary>
        private int _Eid = SessionManager.EID;

        public int Eid
        {
            get { return _Eid; }
            set { _Eid = value; }
        }
        #region Model
        private int _type;
        private int _id;
        private string _usercode;
        private string _fullname;
        private string _pathno;
        private string _kid;
        private string _comment;
        private string _pycode;
		/// <summary>
		/// IsDefault is an int rather than a bool, so values other than 0 and 1 are stored as
		/// given.
		/// </summary>
		private int _isDefault;
		/// <summary>
		/// ImportType starts at 0 unless it is assigned.
		/// </summary>
		private int _importType=0;
		public int IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }
        /// <summary>
        /// /TypeIDList.Cargo,10003,货品类别
        /// </summary>		
        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public string UserCode
        {
            get { return _usercode; }
            set { _usercode = value; }
        }
        public string FullName
        {
            get { return _fullname; }
            set { _fullname = value; }
        }
        
        /// <summary>
        /// 在此表里的路径编码，根据此编码去查返点政策使用
        /// </summary>		
        public string PathNo
        {
            get { return _pathno; }
            set { _pathno = value; }
        }
        /// <summary>
        /// 货品属性
        /// </summary>		
        public string Kid
        {
            get { return _kid; }
            set { _kid = value; }
        }
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }
        public string PyCode
        {
            get { return _pycode; }
            set { _pycode = value; }
        }
        public int ImportType
        {
            get { return _importType; }
            set { _importType = value; }
        }
        #endregion Model

    }
}
