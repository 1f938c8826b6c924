/*
 * Serializable record of a stored plug-in module, marked as an entity with LowerCaseKey set. It
 * holds the id, name, routing, main DLL name and zip path, plus an integer Type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.PlugIn
{ 
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DiyModule : IPageParams
    {  
        public Int64 Id{ get; set; } 
     
        public String ModuleName{ get; set; } 
     
        public String Routing{ get; set; } 
     
        public String MainDllName{ get; set; } 
     
        public String ZipPath{ get; set; } 
     
        public Int32 Type{ get; set; } 
     
    } 
}
