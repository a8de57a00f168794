/*
 * Gives each business object its own SqlSugar client for the MySQL database named by the pelnoLio
 * connection string. The client closes its connection after each operation, and Dispose releases
 * the client.
 */
using System;
using System.Configuration;
using SqlSugar;

namespace pelnoLio.BLL.Base
{
    /// <summary>
    /// 业务基类：数据库连接（Web.config 的 connectionStrings）
    /// </summary>
    public class BaseBLL : IDisposable
    {
        public SqlSugarClient db;

        public BaseBLL()
        {
            db = new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = ConfigurationManager.ConnectionStrings["pelnoLio"].ConnectionString,
                DbType = DbType.MySql,
                IsAutoCloseConnection = true
            });
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }
}
