/*
 * Serializable holder for one custom condition's name, data type id, condition and value, with no
 * behavior of its own.
 */
using Galbenia.Web.Ajax;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Versions;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences
{
    [Serializable]
    public class CustomCondition
    {
        public string Name { get; set; }
        public int DataTypeId { get; set; }
        public string Condition { get; set; }
        public string Value { get; set; }
    }
}
