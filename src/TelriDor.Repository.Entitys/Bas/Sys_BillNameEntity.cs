/*
 * Maps a row of Sys_BillName to a serializable entity, and every property declares its column name
 * and SQL type through ColumnMapper. Integers map to INT and strings to NVARCHAR columns of
 * different lengths. No column is flagged as primary key or identity, unlike most of the Bas
 * entities here.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    [Serializable]
    [TableMapper("Sys_BillName", "")]
    public class Sys_BillNameEntity
    {
        /// <summary>
        /// The empty constructor leaves every int at 0 and every string null until it is set.
        /// </summary>
        public Sys_BillNameEntity ()
		{}


		[ColumnMapper(ColumnName="BillType" ,  ColumnDataType = "INT")]
		public int  BillType
        {get;set;}
        [ColumnMapper(ColumnName="PassSortID" ,  ColumnDataType = "INT")]
		public int  PassSortID
        {get;set;}
        /// <summary>
        /// BillName allows 200 characters and BillModuleName allows 400, so a 300-character text
        /// fits BillModuleName but not BillName.
        /// </summary>
        [ColumnMapper(ColumnName="BillName" ,  ColumnDataType = "NVARCHAR(200)")]
		public string  BillName
        {get;set;}
        [ColumnMapper(ColumnName="BillModule" ,  ColumnDataType = "INT")]
		public int  BillModule
        {get;set;}
        [ColumnMapper(ColumnName="BillModuleName" ,  ColumnDataType = "NVARCHAR(400)")]
		public string  BillModuleName
        {get;set;}
        [ColumnMapper(ColumnName="SortId" ,  ColumnDataType = "INT")]
		public int  SortId
        {get;set;}
        [ColumnMapper(ColumnName="IndexTable" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  IndexTable
        {get;set;}
        [ColumnMapper(ColumnName="DetailTable" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  DetailTable
        {get;set;}
        [ColumnMapper(ColumnName="DetailTable2" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  DetailTable2
        {get;set;}
        [ColumnMapper(ColumnName="UserDefineIndexTable" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  UserDefineIndexTable
        {get;set;}
        [ColumnMapper(ColumnName="UserDefineDetailTable" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  UserDefineDetailTable
        {get;set;}
        [ColumnMapper(ColumnName="SerialDetailTable" ,  ColumnDataType = "NVARCHAR(100)")]
		public string  SerialDetailTable
        {get;set;}
        [ColumnMapper(ColumnName="CodeConfig" ,  ColumnDataType = "NVARCHAR(300)")]
		public string  CodeConfig
        {get;set;}
        /// <summary>
        /// Prefix is the narrowest column here at NVARCHAR(50), so a 51-character value does not
        /// fit.
        /// </summary>
        [ColumnMapper(ColumnName="Prefix" ,  ColumnDataType = "NVARCHAR(50)")]
		public string  Prefix
        {get;set;}
        [ColumnMapper(ColumnName="CheckConfig" ,  ColumnDataType = "NVARCHAR(300)")]
		public string  CheckConfig
        {get;set;}
    }
}
