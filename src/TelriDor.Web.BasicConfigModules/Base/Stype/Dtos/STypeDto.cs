/*
 * Carries the editable fields of one Stype record as a plain property bag with no logic beyond
 * defaults. Only Eid is pre-filled, and it takes SessionManager.EID at the moment each instance is
 * constructed.
 */
using System;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using Galbenia.Language;
using NPOI.HSSF.UserModel;
using TelriDor.Web.DataValidate;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using TelriDor.Web.Models;
using JalviTec.Standard;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageActions;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    public class STypeDto
    {
        public int Type { get; set; }
        public int Id { get; set; }
        public string ParId { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string LinkMan { get; set; }
        public string Tel { get; set; }
        public string Address { get; set; }
        public string PyCode { get; set; }
        public string PostCode { get; set; }
        public string TaxNo { get; set; }
        public string Bank { get; set; }
        public string Account { get; set; }
        public int BtypeId1 { get; set; }
        public int BtypeId2 { get; set; }
        /// <summary>
        /// PriceType is an int here, whereas StypeModifyDto declares it as byte, so copying from
        /// this DTO to that one needs an explicit cast.
        /// </summary>
        public int PriceType { get; set; }
        public int AFId1 { get; set; }
        public int AFId2 { get; set; }
        public int AFId3 { get; set; }
        public int AFId4 { get; set; }
        public int IsSelfverify { get; set; }
        public int VerifyId { get; set; }
        public string CalcFullName { get; set; }
        /// <summary>
        /// CustomData has no initializer, so it stays null unless a caller or deserializer assigns
        /// it, and code reading it must allow for null.
        /// </summary>
        public CustomValueDto CustomData { get; set; }
        /// <summary>
        /// The initializer runs before any object-initializer or deserializer assignment, so an
        /// explicit Eid replaces the session value. An instance built outside a session gets
        /// whatever SessionManager.EID returns at that time.
        /// </summary>
        public int Eid { get; set; } = SessionManager.EID;
    }
}
