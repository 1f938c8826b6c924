/*
 * SqlSugar maps each row of table Ac_Bas_Template_Voucher_ItemAtypeSource to this serializable
 * pair of an integer Id and Explain text.
 */
using System;

namespace Ac.Model.Accounting
{
    //1493-系统管理-凭证类别Ac_Bas_Template_Voucher_ItemAtypeSource
    [SqlSugar.SugarTable("Ac_Bas_Template_Voucher_ItemAtypeSource")]
    [Serializable]
    public class Ac_Bas_Template_Voucher_ItemAtypeSource_Db
    {
        public int Id { get; set; }
        public string Explain { get; set; }
    }
}
