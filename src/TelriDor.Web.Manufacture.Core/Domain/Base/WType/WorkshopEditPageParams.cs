/*
 * Carries the workshop edit page's state: the action Type, the record's ids and tree position, its
 * editable fields such as codes, names and remarks, and page values such as sort, order and the
 * page it came from. It derives from PageBaseParams and is marked Serializable.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.WType
{
    [System.Serializable]
    public class WorkshopEditPageParams:PageBaseParams
    {
        /// <summary>
        /// 1 addChild 2 editItem 3 cloneItem 4 query
        /// </summary>
        public int Type { get; set; }


        public int WID
        {
            get;
            set;
        }
        public string TypeID
        {
            get;
            set;
        }
        public int Level
        {
            get;
            set;
        }
        public string ParID
        {
            get;
            set;
        }
        public int SonCount
        {
            get;
            set;
        }
        public int SonNum
        {
            get;
            set;
        }
        public string UserCode
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string FullName
        {
            get;
            set;
        }
        public string PyCode
        {
            get;
            set;
        }
        public int SID
        {
            get;
            set;
        }
        public int DID
        {
            get;
            set;
        }
        public int EID
        {
            get;
            set;
        }
        public string Remarks
        {
            get;
            set;
        }
        public int ImportType
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable, so an unset creation date stays null rather than a default DateTime.
        /// </summary>
        public DateTime? CreateDate
        {
            get;
            set;
        }
        public bool Deleted
        {
            get;
            set;
        }
        /// <summary>
        /// Holds raw bytes and stays null until set.
        /// </summary>
        public byte[] DataVersion
        {
            get;
            set;
        }
        public string PageId
        {
            get;
            set;
        }
        public string Sort
        {
            get;
            set;
        }
        public string Order
        {
            get;
            set;
        }
        /// <summary>
        /// Defaults to an empty string, unlike the other string properties, which start as null.
        /// </summary>
        public string FromPage
        {
            get;
            set;
        }= "";
    }
}
