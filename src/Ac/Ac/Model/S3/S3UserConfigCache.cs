/*
 * Holds fixed key names as string constants in two sealed classes, one set for user configuration
 * and one for system data, so callers share the same lookup text.
 */
using Ac.Model.S3;
using Newtonsoft.Json;
using System;

namespace Ac.Model.S3
{
   
    public sealed class S3UserConfigKey
    {

        /// <summary>
        /// Being const, these values are compiled into each calling assembly.
        /// </summary>
        public const string isforeigncurrency = "isforeigncurrency";
        public const string allowmodbilldate = "allowmodbilldate";
        public const string fyear = "fyear";
        public const string period = "period";
        //结转成本需要选择成本分配计算
        public const string usegoodsallotintranandcheck = "usegoodsallotintranandcheck";

        public const string expensetoar = "expensetoar";


    }

    public sealed class S3SysDataKey
    {
        public const string ProdcutClassify = "ProdcutClassify";
        public const string Version = "Version";
        public const string ProductType = "ProductType";
    }
       
    
}
