/*
 * Bundles the print field list with company details from S3_CompanyInfo_Dto for one print view.
 */
using Ac.Model.S3;
using System;
using System.Collections.Generic;

namespace Ac.Model.System.Print
{
    /// <summary>
    /// 打印显示
    /// </summary>
    [Serializable]
    public class PrintCompanyDto
    {
        public List<PrintFieldDto> filedList { get; set; }

        public S3_CompanyInfo_Dto companyInfo { get; set; }
    }
}
