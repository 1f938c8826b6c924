/*
 * Gathers the company header for printing. One batch of two SELECTs reads the base record and the
 * assist record for BID 1, and the first row of each is copied into an S3_CompanyInfo_Dto.
 * Alongside it, a list of printable fields is built, pairing Chinese labels with dataField names.
 * Each group of fields is added only when its result set has rows, so a missing record leaves
 * those properties unset and their labels absent. Both the DTO and the list are wrapped in one
 * ObjResult.
 */
using Ac.Model.S3;
using Ac.Model.System.Print;
using System.Collections.Generic;

namespace Ac.Web.Core.Service
{
    [Galbenia.Web.Ajax.WebService(EnableSession = true)]
    public class CompanyInformationService
    {
        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<PrintCompanyDto> Query()
        {
            //公司信息查询
            var sql = @"SELECT UserCode ,FullName ,Name  FROM Bas_BType where BID = 1
                        SELECT TelAndAddress, PostCode, TaxNumber, BankAndAcount, Comment, Tel1, Bank   FROM Bas_BType_Assist  where BID = 1";
            // The two-type SqlQuery yields a tuple: Item1 holds the first SELECT's rows and Item2
            // the second's, so swapping the statements would swap which fields get filled.
            var companyInfo = DbManger.Ado.SqlQuery<dynamic, dynamic>(sql, null);

            List<PrintFieldDto> filedList = new List<PrintFieldDto>();//获取数据字段列表
            S3_CompanyInfo_Dto companyInfoDto = new S3_CompanyInfo_Dto();//公司信息

            if (companyInfo.Item1.Count > 0)
            {
                // Each dataField string matches the DTO property set below it, so renaming a
                // property means changing its dataField too.
                filedList.Add(new PrintFieldDto { name = "公司编号", dataField = "CompanyUserCode" });
                filedList.Add(new PrintFieldDto { name = "公司名称", dataField = "CompanyFullName" });
                filedList.Add(new PrintFieldDto { name = "联系人", dataField = "CompanyName" });

                // Only the first row is read, and null columns become empty strings, so absent
                // values still produce a string.
                companyInfoDto.CompanyUserCode = companyInfo.Item1[0].UserCode ?? string.Empty;
                companyInfoDto.CompanyFullName = companyInfo.Item1[0].FullName ?? string.Empty;
                companyInfoDto.CompanyName = companyInfo.Item1[0].Name ?? string.Empty;
            }
            // This check is independent of the first one. If only the assist row exists, the list
            // holds just these seven entries.
            if (companyInfo.Item2.Count > 0)
            {
                filedList.Add(new PrintFieldDto { name = "公司地址", dataField = "CompanyTelAndAddress" });
                filedList.Add(new PrintFieldDto { name = "邮编", dataField = "CompanyPostCode" });
                filedList.Add(new PrintFieldDto { name = "税号", dataField = "CompanyTaxNumber" });
                filedList.Add(new PrintFieldDto { name = "公司账号", dataField = "CompanyBankAndAcount" });
                filedList.Add(new PrintFieldDto { name = "公司备注", dataField = "CompanyComment" });
                filedList.Add(new PrintFieldDto { name = "公司电话", dataField = "CompanyTel1" });
                filedList.Add(new PrintFieldDto { name = "开户银行", dataField = "CompanyBank" });

                companyInfoDto.CompanyTelAndAddress = companyInfo.Item2[0].TelAndAddress ?? string.Empty;
                companyInfoDto.CompanyPostCode = companyInfo.Item2[0].PostCode ?? string.Empty;
                companyInfoDto.CompanyTaxNumber = companyInfo.Item2[0].TaxNumber ?? string.Empty;
                companyInfoDto.CompanyBankAndAcount = companyInfo.Item2[0].BankAndAcount ?? string.Empty;
                companyInfoDto.CompanyComment = companyInfo.Item2[0].Comment ?? string.Empty;
                companyInfoDto.CompanyTel1 = companyInfo.Item2[0].Tel1 ?? string.Empty;
                companyInfoDto.CompanyBank = companyInfo.Item2[0].Bank ?? string.Empty;
            }

            // Both parts are returned even when empty.
            var par = new PrintCompanyDto { companyInfo = companyInfoDto, filedList = filedList };
            return new ObjResult<PrintCompanyDto> { data = par };
        }
    }
}
