/*
 * Upload model for a plug-in module. The NotEmpty validator is set on the zip file field. The
 * other properties carry the id, name, routing, main DLL name, zip path and menu key.
 */
using System.ComponentModel.DataAnnotations; 
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.ReportModules.PlugIn
{
    public class FileInfo
    {
        [Galbenia.Web.Validation.Validators.NotEmpty]
        public Microsoft.AspNetCore.Http.IFormFile fileZip;
        public Int64 Id { get; set; }

        public String ModuleName { get; set; }

        public String Routing { get; set; }

        public String MainDllName { get; set; }

        public String ZipPath { get; set; }

        public string MenuKey { get; set; }
    } 
} 
