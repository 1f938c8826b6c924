/*
 * Carries one database choice for the cleanup page. dbname is required and has a validation
 * message; dbid is optional and the service leaves it null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.OpManage.DBManagement.DataBaseCleanData.Dto
{
    public class DataBaseCleanDataDto
    {
        public String dbid { get; set; }
        [Required(ErrorMessage = "请选择要整理的数据库！")]
        public String dbname { get; set; }
  

    }

}
