/*
 * Plain internal data holder for an auditing message with its recipients, account, company and
 * bill details; it has no behaviour of its own.
 */
using System;
using System.Collections.Generic;


namespace TelriDor.VelraLia
{
    internal class AuditingModel
    {
        public string Message { get; set; }
        public List<int> RecipientIDS { get; set; }
        public int EID { get; set; }
        public int MessageType { get; set; }
        public string AccountName { get; set; }
        public int AccountID { get; set; }
        public long CompanyID { get; set; }
     
        public long BillNumberID { get; set; }
        public string BillType { get; set; }
        public int BillTypeID { get; set; }
        public string BillName { get; set; }        
        public string BillCode { get; set; }
        public string DbName { get; set; }
        public string CustomizeTag { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Data is typed as Object, so it can carry any payload and nothing here checks its shape.
        /// </summary>
        public Object Data { get; set; }
    }
}
