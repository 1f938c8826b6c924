/*
 * Builds SQL Server connection strings from a ConnectionEntity's server and login for any database
 * name. It also checks that the master database can be opened, reporting the outcome as text
 * rather than an exception.
 */
using System;
using LinuxPackages.Models;
using Microsoft.Data.SqlClient;

namespace LinuxPackages.Services
{
    /// <summary>
    /// 数据库连接验证服务
    /// </summary>
    public class DbConnectionService
    {
        private readonly ConnectionEntity _connEntity;

        public DbConnectionService(ConnectionEntity connEntity)
        {
            _connEntity = connEntity;
        }

        /// <summary>
        /// 测试数据库连接
        /// </summary>
        public string TestConnection()
        {
            try
            {
                using (var conn = new SqlConnection(GetConnectionString(_connEntity.DBFxMasterName)))
                {
                    conn.Open();
                }
                // DbBusinessHelper compares against this exact literal, so any other text is
                // treated as a failed connection.
                return "Success";
            }
            catch (Exception ex)
            {
                return $"Database connection failed：{ex.Message}";
            }
        }

        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        public string GetConnectionString(string dbName)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = _connEntity.DBServer ?? string.Empty,
                UserID = _connEntity.DBUserName ?? string.Empty,
                Password = _connEntity.DBPassword ?? string.Empty,
                InitialCatalog = dbName ?? string.Empty,
                ConnectTimeout = 5,
                TrustServerCertificate = true
            };
            // Null entity fields become empty strings, and ConnectTimeout of 5 seconds bounds how
            // long Open waits on an unreachable server.
            return builder.ConnectionString;
        }
    }
}
