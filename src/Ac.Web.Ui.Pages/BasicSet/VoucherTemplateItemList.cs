/*
 * Feeds the voucher template line grid, along with the update permission flag, for the page.
 */
using Ac.Core;
using Ac.Model;
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Linq;
using Models;
using  SqlSugar;


namespace Ac.Web.Ui.Pages.BasicSet
{
    public class VoucherTemplateItemList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //参数控制
            Context["Limit_Voucher_Template_Update"] = UserPermission.Limit_Voucher_Template_Update;     //凭证模板权限
            Context["GridDataSource"] = new VoucherTemplateItemListDataSource();
        }
    }


    [Serializable]
    public class VoucherTemplateItemListDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            // Returns lines for Sid 2 whose TotalSource is '抹零金额', or whose BillType is in the
            // listed set with AtypeSource 11. Comment labels each listed BillType, and all other
            // rows fall back to the last label. Rows are ordered by template name.
            return DbManger.Ado.GetDataTable(@"select B.Id,a.BillType,A.FullName as TemplateName,Ac.id as Aid,AC.UserCode as AUserCode,AC.FullName as AFullName,
case when A.BillType=116 THEN '应收调增金额' when a.BillType=115 then '应收调减金额' 
     when A.BillType=128 THEN '应付调增金额' when a.BillType=129 then '应付调减金额' 
     else '单据抹零金额' end as Comment
 from Ac_Bas_Template_Voucher_Item B
INNER JOIN Ac_Bas_Template_Voucher_Index A ON B.Mid=A.Id
INNER JOIN Ac_Bas_Account AC ON AC.Id=B.Aid
where a.Sid=2 and  (B.TotalSource='抹零金额' or (a.BillType in (128,129,116,115) and b.AtypeSource=11))
ORDER BY A.FullName");
        }
    }
}
