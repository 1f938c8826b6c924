/*
 * Carries a text value together with the name shown for it.
 */
using System;
using System.Web;
namespace TelriDor.Web.BasicConfigModules.Base.QcItem.Dtos
{
    /// <summary>
    /// 品检项目修改或新增
    /// </summary>
    public class RusultEditDto
    {
        public String textValue { get; set; }
        public String textName { get; set; }
    }
}
