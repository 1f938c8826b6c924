/*
 * Reads every digit-configuration row from the database and turns it into a list DTO, changing
 * only the first letter of each column name to upper case.
 */
using System.Collections.Generic;
using System.Linq;
using Tallenex.Model;
using Ac.IBusiness.Config;
using Ac.Model.System;
using Ac.Model;
using Ac.Model.S3;

namespace Tallenex.Business.TypeS.Config
{
    /// <summary>
    /// 单据数据库设置 
    /// </summary>
    public class DigitConfigurationService:IDigitConfigurationService
    {
        /// <summary>
        /// 返回列表界面
        /// </summary>
        public List<Ac_Digit_Configuration_Dto> Getlist()
        {
            // SupplyZero is true only when NumberFormat is positive, so NumberFormat 0 gives
            // false.
            var temp= DbManger.GetList<S3_Sys_DigitConfiguration_Db>().Select(p => new Ac_Digit_Configuration_Dto
            {
                Digits=p.DecimalDigit,
                SupplyZero=p.NumberFormat>0,
                TypeName=p.ColumnName
            }).ToList();
            // "amount" becomes "Amount"; a null or empty name would throw here.
            temp.ForEach(x => x.TypeName = x.TypeName[0].ToString().ToUpper() + x.TypeName.Substring(1));
            return temp;
        }
    }
}
