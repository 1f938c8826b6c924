/*
 * Holds the full field set of a Stype record for a modify operation and exposes it through
 * IModifycation. Three members are pre-filled at construction: ModifyTime from the local clock,
 * UserId from UserInfoSetting.UserTypeID and Eid from SessionManager.EID. A caller can overwrite
 * any of them afterwards.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.CoreModules.Application;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    public class StypeModifyDto : IModifycation
    {
        public int Id { get; set; }
        public int SID { get; set; }
        public string TypeId { get; set; }
        public string Parid { get; set; }
        public int Level { get; set; }
        public int Sonnum { get; set; }
        public int Soncount { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string UserCode { get; set; }
        public string Comment { get; set; }
        public string LinkMan { get; set; }
        public string Address { get; set; }
        public string Tel { get; set; }
        public string PostCode { get; set; }
        public string TaxNo { get; set; }
        public string Bank { get; set; }
        public string Account { get; set; }
        public Boolean Deleted { get; set; }
        public string PyCode { get; set; }

        public int ClientBID { get; set; }
        public int ProviderBID { get; set; }

        /// <summary>
        /// Declared as byte, so only values 0 to 255 fit. STypeDto carries the same name as an int,
        /// so converting from it needs an explicit cast.
        /// </summary>
        public byte PriceType { get; set; }
        public int AFID1 { get; set; }
        public int AFID2 { get; set; }
        public int AFID3 { get; set; }
        public int AFID4 { get; set; }
        public bool IfAssetsIni { get; set; }
        public int IsSelfVerify { get; set; }
        public int VerifyID { get; set; }
        public string CalcFullName { get; set; }
        public int IsUpLoad { get; set; }

        /// <summary>
        /// This list has no initializer, so it is null until assigned and should only be iterated
        /// after a null check.
        /// </summary>
        public List<BillATypeOption> BillATypeOptions { get; set; }

        /// <summary>
        /// DateTime.Now gives local time, not UTC, and it is captured when the object is created
        /// rather than when it is saved.
        /// </summary>
        public DateTime ModifyTime { get; set; } = DateTime.Now;
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
        public int Eid { get; set; } = SessionManager.EID;
        public CustomValueDto CustomData { get; set; }

    }
}
