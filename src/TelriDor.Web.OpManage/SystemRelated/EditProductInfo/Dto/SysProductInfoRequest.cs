using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Dto
{
    /// <summary>
    /// 产品配置信息dto
    /// </summary>
    [Serializable]
    public class SysProductInfoRequest
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 内部版本
        /// </summary>
        public string ProductVersion { get; set; }
        /// <summary>
        /// 产品介绍
        /// </summary>
        public string ProductIntroduce { get; set; }    
        /// <summary>
        /// 软件开发商
        /// </summary>
       public string CompanyName { get; set; }   
        /// <summary>
        /// 公司座机
        /// </summary>
        public string CompanyTel { get; set; }    
        /// <summary>
        /// 公司地址
        /// </summary>
        public string CompanyAddr { get; set; }  
       /// <summary>
       /// 邮政编码
       /// </summary>
        public string CompanyPost { get; set; }  
       /// <summary>
       /// 公司网址
       /// </summary>
        public string CompanyNet { get; set; }    
        /// <summary>
        /// 产品备注
        /// </summary>
        public string ProductRemark { get; set; }    
        /// <summary>
        /// 热线电话
        /// </summary>
        public string ProductHotwire { get; set; }
        /// <summary>
        /// 登陆界面LOGO
        /// </summary>
        public string LoginLogo { get; set; }
        /// <summary>
        /// 首页LOGO
        /// </summary>
        public string MainLogo { get; set; }
    }
}
