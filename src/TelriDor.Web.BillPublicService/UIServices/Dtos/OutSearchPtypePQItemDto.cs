/*
 * Carries one quality-check item row for a product, as GetPQItemAfterChoose reads it from the
 * Web_SearchPQItem_Details procedure. A row holds the product's identity, the item's own codes and
 * text, an employee, and fifty product custom fields. It is marked Serializable, carries the
 * EntityClass attribute with LowerCaseKey set, and holds no logic.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.BillPublicService.UIServices.Dtos
{
    /// <summary>
    /// 获取物料信息之质检BOM
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OutSearchPtypePQItemDto
    {

        /// <summary>
        /// PID, PFullName and PUserCode identify the product the item belongs to; PQID, FullName
        /// and UserCode identify the item itself.
        /// </summary>
        public int PID { get; set; }

        public string PFullName { get; set; }

        public string PUserCode { get; set; }

        public int PQID { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }


        public string PQRadius { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// EID pairs with EFullName as an employee ID and that employee's name.
        /// </summary>
        public int EID { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string PQNorm { get; set; }

        /// <summary>
        /// 检验方式
        /// </summary>
        public string Name { get; set; }

        public string PyCode { get; set; }


        /// <summary>
        /// ptype_ud1 to ptype_ud30 are all held as strings, so their values arrive as text whatever
        /// they contain.
        /// </summary>
        public string ptype_ud1 { get; set; }
        public string ptype_ud2 { get; set; }
        public string ptype_ud3 { get; set; }
        public string ptype_ud4 { get; set; }
        public string ptype_ud5 { get; set; }
        public string ptype_ud6 { get; set; }
        public string ptype_ud7 { get; set; }
        public string ptype_ud8 { get; set; }
        public string ptype_ud9 { get; set; }
        public string ptype_ud10 { get; set; }
        public string ptype_ud11 { get; set; }
        public string ptype_ud12 { get; set; }
        public string ptype_ud13 { get; set; }
        public string ptype_ud14 { get; set; }
        public string ptype_ud15 { get; set; }
        public string ptype_ud16 { get; set; }
        public string ptype_ud17 { get; set; }
        public string ptype_ud18 { get; set; }
        public string ptype_ud19 { get; set; }
        public string ptype_ud20 { get; set; }
        public string ptype_ud21 { get; set; }
        public string ptype_ud22 { get; set; }
        public string ptype_ud23 { get; set; }
        public string ptype_ud24 { get; set; }
        public string ptype_ud25 { get; set; }
        public string ptype_ud26 { get; set; }
        public string ptype_ud27 { get; set; }
        public string ptype_ud28 { get; set; }
        public string ptype_ud29 { get; set; }
        public string ptype_ud30 { get; set; }
        /// <summary>
        /// ptype_ud31 to ptype_ud50 are nullable decimals, so a row can leave them without a value,
        /// which is distinct from zero.
        /// </summary>
        public decimal? ptype_ud31 { get; set; }
        public decimal? ptype_ud32 { get; set; }
        public decimal? ptype_ud33 { get; set; }
        public decimal? ptype_ud34 { get; set; }
        public decimal? ptype_ud35 { get; set; }
        public decimal? ptype_ud36 { get; set; }
        public decimal? ptype_ud37 { get; set; }
        public decimal? ptype_ud38 { get; set; }
        public decimal? ptype_ud39 { get; set; }
        public decimal? ptype_ud40 { get; set; }
        public decimal? ptype_ud41 { get; set; }
        public decimal? ptype_ud42 { get; set; }
        public decimal? ptype_ud43 { get; set; }
        public decimal? ptype_ud44 { get; set; }
        public decimal? ptype_ud45 { get; set; }
        public decimal? ptype_ud46 { get; set; }
        public decimal? ptype_ud47 { get; set; }
        public decimal? ptype_ud48 { get; set; }
        public decimal? ptype_ud49 { get; set; }
        public decimal? ptype_ud50 { get; set; }

    }
}
