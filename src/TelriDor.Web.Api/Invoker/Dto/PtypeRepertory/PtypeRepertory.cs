/*
 * Input and row models for quantity and serial records keyed by PID and KID. The input adds a page
 * number and page size. The model adds _ID and in and out times.
 */
using System;

namespace TelriDor.Web.Api.Invoker.Dto.PtypeRepertory
{
    public class PtypeRepertoryInput
    {
		
		public int  PID		{get;set;}	
		public int  KID		{get;set;}	
		public decimal  Qty		{get;set;}	
		public long  DataVersionStr		{get;set;}	
		public string  Serial		{get;set;}	

        //分页
        public int intPageNo { get; set; }
        public int intPageSize { get; set; }

    }

    /// <summary>
	/// 数据Model
	/// </summary>
	public class  PtypeRepertoryModel
	{

        /// <summary>
        /// _ID exists only on the model, not on the input.
        /// </summary>
        public int _ID { get; set; }

		
		public int  PID		{get;set;}	
		public int  KID		{get;set;}	
		public decimal  Qty		{get;set;}	
		public string  Serial		{get;set;}	
		public DateTime InKtypeTime	{get;set;}	
		public DateTime OutKtypeTime	{get;set;}	
		public long  DataVersionStr		{get;set;}	
	}
}
