/*
 * Wraps one SQL Server connection built from server, login, password and database name, opening it
 * for each call and closing it afterwards.
 */
using System;
using System.Data.SqlClient;
using System.Data;
namespace ElreRia.UpgradePackage
{
    public class SQLHelper
    {
        /// <summary>
        /// Only conn lives across calls; the command, adapter and DataSet fields are replaced on
        /// each call.
        /// </summary>
        SqlConnection conn;
        SqlCommand cmd;
        SqlDataAdapter adp;
        DataSet ds;

        public SQLHelper(string DataSource, string User, string PassWord, string DBName)
        {
            string connstr = String.Format("Data Source={0};User ID={1};Password={2};Initial Catalog={3};Persist Security Info=True", DataSource, User, PassWord, DBName);
            conn = new SqlConnection(connstr);
        }

        public void ExcuteNonSql(string sql)
        {
            try
            {
                conn.Open();
                cmd = new SqlCommand(sql, conn);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// A failure while opening or filling is logged and returns an empty DataSet instead of
        /// throwing, while ExcuteNonSql lets errors pass up after it closes the connection.
        /// </summary>
        public DataSet ExcuteDSSql(string sql)
        {
            try
            {
                conn.Open();
                adp = new SqlDataAdapter(sql, conn);
                ds = new DataSet();
                adp.Fill(ds);
                return ds;
            }
            catch (System.Exception ex)
            {
                conn.Close();
                S3UpdateTools.Logs.Error(ex.Message, ex);
                return new DataSet();
            }
            finally
            {
                conn.Close();
            }
        }

    }
}
