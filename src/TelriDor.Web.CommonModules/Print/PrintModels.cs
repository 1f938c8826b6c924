/*
 * Declares the serializable shapes the print module passes around: print-count and print-record
 * entries, batch print results and permissions, and the field and data containers for a bill's
 * detail and master sections. Both field lists are HashObjectList collections whose entries are
 * hash objects keyed by name, datafield and visible, and master entries also carry isfooter.
 * PrintMasterProvider is the abstract base for master providers: its constructor stores the
 * request parameters and starts an empty field list and data object for a subclass's Exuecte to
 * use.
 */
using System;

namespace TelriDor.Web.CommonModules.Print
{
    [Serializable]
    public class PrintCountModel : TelriDor.IEntity, TelriDor.IModel
    {
        public int BillType { get; set; }
        public long BillNumberID { get; set; }
        public int PrintCount { get; set; }
        public bool IsPwd { get; set; }
    }


    /// <summary>
    /// Unlike PrintCountModel, every value here is held as a string, including the bill type, id
    /// and count.
    /// </summary>
    [Serializable]
    public class PrintRecodeModel
    {
        public string BillType { get; set; }
        public string BillNumberId { get; set; }
        public string PrintCount { get; set; }
        public string BillCode { get; set; }
        public string BillState { get; set; }
    }
    [Serializable]
    public class BacthPrintModel 
    {
        public bool IsTrue { get; set; }
        public int PrintCount { get; set; }
        public bool IsPwd { get; set; }
        public string Result { get; set; }
    }
    [Serializable]
    public class BacthPrintOrExprotLimit
    {
        public bool Print { get; set; }
        public bool Export { get; set; }
    }
    [Serializable]
    public class PrintDetailFieldsList : Galbenia.Web.Script.HashObjectList
    {
        public PrintDetailFieldsList()
        {
            
        }
        /// <summary>
        /// Shorthand for a detail field that is not a footer and has no after value.
        /// </summary>
        public void AddDetailField(string name, string dataField, bool visible)
        {
            AddField(name,dataField,visible,false,"");
        }
        /// <summary>
        /// isFooter and after are accepted but not stored; each entry holds only name, datafield
        /// and visible.
        /// </summary>
        public void AddField(string name, string dataField, bool visible,bool isFooter,string after)
        {
            Galbenia.Web.Script.IHashObject obj=new Galbenia.Web.Script.HashObject();
            obj["name"] = name;
            obj["datafield"] = dataField;
            obj["visible"] = visible;
            base.Add(obj);
        }
    }
    [Serializable]
    public class PrintDetailsDataResult
    {
        /// <summary>
        /// Fields describes the detail columns and Data holds one hash object per row, as
        /// ImagePrintProvider fills them.
        /// </summary>
        public PrintDetailFieldsList Fields { get; set; }
        public Galbenia.Web.Script.IHashObjectList Data { get; set; }
    }
    [Serializable]
    //表头数据返回对象
    public class PrintMasterFieldsList : Galbenia.Web.Script.HashObjectList
    {
        public PrintMasterFieldsList()
        {
            
        }
        public void AddField(string name, string dataField, bool visible)
        {
            AddField(name,dataField,visible,false,"");
        }
        /// <summary>
        /// Unlike the detail list, this stores isfooter; after is still not stored.
        /// </summary>
        public void AddField(string name, string dataField, bool visible,bool isFooter,string after)
        {
            Galbenia.Web.Script.IHashObject obj=new Galbenia.Web.Script.HashObject();
            obj["name"] = name;
            obj["datafield"] = dataField;
             obj["visible"] = visible;
                   obj["isfooter"] = isFooter;
            base.Add(obj);
        }
    }
    [Serializable]
    //表头数据返回对象
    public class PrintMasterDataResult
    {
        public PrintMasterFieldsList Fields { get; set; }
        /// <summary>
        /// The master section is a single hash object rather than a list of rows.
        /// </summary>
        public Galbenia.Web.Script.IHashObject Data { get; set; }
    }

    public abstract class PrintMasterProvider : IPrintMasterProvider
    {
        public PrintMasterProvider(Galbenia.Web.Script.IHashObject param)
        {
            paramsData = param;
            FieldsList = new PrintMasterFieldsList();
            ReturnData = new Galbenia.Web.Script.HashObject();
        }

        protected  Galbenia.Web.Script.IHashObject paramsData { get; set; }

        protected PrintMasterFieldsList FieldsList { get; set; }

        protected Galbenia.Web.Script.IHashObject ReturnData { get; set; }

        public abstract PrintMasterDataResult Exuecte();
    }

    [Serializable]
    public class PrintPageControlsStatus
    {
        /// <summary>
        /// 名称:手机或联系人
        /// </summary>
        public string ADisplayName { get; set; }
        public int BtypeVisible { get; set; }
        /// <summary>
        /// 往来单位:0不可见，1可见
        /// </summary>
        public int DealVisible { get; set; }
    }
}
