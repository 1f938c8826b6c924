/*
 * Provides the shared gatekeeping for audit reason checks and the result wrappers for audit
 * verification and saving. A concrete reason class lists the ReasonKey values it handles. Execute
 * calls its HandleExecute only when the assigned ReasonEntity's key is in that list and Data is
 * set. ResultListToString formats a subclass's findings as HTML lines. The result classes store an
 * AuditingResult name in Code and compare against it.
 */
using System;
using System.Collections.Generic;
using Galbenia;
using TelriDor.Web.Models;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;
using System.Collections;

namespace TelriDor.Web.BillPublicService.Auditing
{

    public abstract class AuditingReasonBase : IAuditingReasons
    {
        public AuditingStepReasonEntity ReasonEntity { get; set; }

        public AuditingReasonParams Data { get; set; }

        public IDbContextFactory DBFactory { get; set; }

        public ILogger Log { get; set; }

        public abstract string[] ReasonKey();

        public AuditingReasonBase(IDbContextFactory factory)
        {
            this.DBFactory = factory;
        }

        /// <summary>
        /// Returns false with dto null when ReasonEntity or Data is missing, when its ReasonKey is
        /// blank, or when the key is not an exact, case-sensitive entry of ReasonKey(). Only past
        /// these checks is HandleExecute called, and its return value and dto are passed through.
        /// </summary>
        public virtual bool Execute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            if (ReasonEntity == null)
                return false;

            string key = ReasonEntity.ReasonKey;
            if (string.IsNullOrWhiteSpace(key))
                return false;

            string[] keys = this.ReasonKey();
            if (keys == null || keys.Length == 0)
                return false;

            int p = Array.IndexOf(keys, key);
            if (p < 0)
                return false;

            if (this.Data == null)
                return false;

            return this.HandleExecute(out dto);
        }

        protected abstract bool HandleExecute(out AuditingReasonVerifyDto dto);


        /// <summary>
        /// 将集合转成HTML字符串.
        /// 每行一个数据,最多5个,其他数据被替换成省略符.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected string ResultListToString(IList<string> item)
        {
            // For 7 items the output holds the first 5 and a '......' line. Each line starts with
            // CRLF and two non-breaking spaces, so the string itself begins with a line break.
            // Lists of 5 or fewer are used unchanged.
            int max = 5;
            IList<string> newItems = new List<string>();
            if (item.Count > max)
            {
                newItems = item.Take(max).ToList();
                newItems.Add("......");
            }
            else
            {
                newItems = item;
            }
            return $"\r\n&nbsp;&nbsp;{string.Join("\r\n&nbsp;&nbsp;", newItems)}";
        }
    }

    /// <summary>
    /// 校验返回结果
    /// </summary>
    [Serializable]
    public class AuditingVerifyResult : ResultOutput<IList<AuditingReasonVerifyDto>>
    {
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// Code holds the enum member's name, so IsSuccess and Result are string comparisons
        /// against AuditingResult names.
        /// </summary>
        public AuditingVerifyResult(AuditingResult result)
        {
            this.Code = result.ToString();
            this.Msg = "";
        }

        public AuditingVerifyResult(string result, string msg = "")
        {
            this.Code = result;
            this.Msg = msg;
        }

        public AuditingVerifyResult(AuditingResult result, string msg = "")
        {
            this.Code = result.ToString();
            this.Msg = msg;
        }

        public override bool IsSuccess()
        {
            return this.Code == AuditingResult.Success.ToString();
        }

        public bool Result(AuditingResult auditingResult)
        {
            return this.Code == auditingResult.ToString();
        }
    }

    public class SaveAuditingResult : ResultOutput
    {
        public SaveAuditingResult(AuditingResult result)
        {
            this.Code = result.ToString();
            this.Msg = "";
        }

        public SaveAuditingResult(AuditingResult result, string msg)
        {
            this.Code = result.ToString();
            this.Msg = msg;
        }

        public bool IsSuccess()
        {
            return this.Code == AuditingResult.Success.ToString();
        }

        public bool Result(AuditingResult auditingResult)
        {
            return this.Code == auditingResult.ToString();
        }
    }

    [Serializable]
    public class AuditingApiParams : IDto
    {
        public long BillnumberID { get; set; }

        public int BillType { get; set; }
    }
}
