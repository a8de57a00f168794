// Stands in for SqlSugar: the client, its transaction and raw SQL, over MySqlConnector.
// Outside a transaction each command opens and closes its own (pooled) connection.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using MySqlConnector;

namespace SqlSugar
{
    public class SqlSugarClient : IDisposable
    {
        readonly ConnectionConfig config;
        MySqlConnection tranConnection;
        MySqlTransaction transaction;

        public SqlSugarClient(ConnectionConfig config)
        {
            this.config = config;
        }

        public AdoProvider Ado => new AdoProvider(this);

        internal T Run<T>(string sql, IEnumerable<SugarParameter> parameters, Func<MySqlCommand, T> work)
        {
            var connection = tranConnection ?? new MySqlConnection(config.ConnectionString);
            try
            {
                if (transaction == null) connection.Open();
                using (var command = new MySqlCommand(sql, connection, transaction))
                {
                    foreach (var p in parameters ?? Enumerable.Empty<SugarParameter>())
                        command.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
                    return work(command);
                }
            }
            finally
            {
                if (transaction == null) connection.Dispose();
            }
        }

        internal List<object> Load(Type type)
        {
            var info = EntityInfo.Of(type);
            return Run("SELECT * FROM `" + info.Table + "`", null, command =>
            {
                var rows = new List<object>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var entity = Activator.CreateInstance(type);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var column = info.Column(reader.GetName(i));
                            var value = column == null ? null : EntityInfo.FromDb(reader.GetValue(i), column.PropertyType);
                            if (value != null) column.SetValue(entity, value);
                        }
                        rows.Add(entity);
                    }
                }
                return rows;
            });
        }

        public SugarQueryable<T> Queryable<T>() => new SugarQueryable<T>(new QueryCore(this, typeof(T)));

        public SugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, JoinQueryInfos>> joins)
        {
            var core = new QueryCore(this, typeof(T));
            // Only the conditions at positions 1 and 3 of the JoinQueryInfos are read. The join
            // types that SqlSugar takes at positions 0 and 2 are ignored in this stub, and a third
            // join cannot be given.
            var arguments = ((NewExpression)joins.Body).Arguments;
            core.Join(typeof(T2), Lambda.Condition(joins, arguments[1]));
            core.Join(typeof(T3), Lambda.Condition(joins, arguments[3]));
            return new SugarQueryable<T, T2, T3>(core);
        }

        public Insertable<T> Insertable<T>(T entity) where T : class, new() => new Insertable<T>(this, new List<T> { entity });
        public Insertable<T> Insertable<T>(List<T> entities) where T : class, new() => new Insertable<T>(this, entities);

        public Updateable<T> Updateable<T>(T entity) where T : class, new() => new Updateable<T>(this, new List<T> { entity });
        public Updateable<T> Updateable<T>(List<T> entities) where T : class, new() => new Updateable<T>(this, entities);

        public Deleteable<T> Deleteable<T>() where T : class, new() => new Deleteable<T>(this, null);
        public Deleteable<T> Deleteable<T>(T entity) where T : class, new() => new Deleteable<T>(this, new List<T> { entity });

        public Storageable<T> Storageable<T>(T entity) where T : class, new() => new Storageable<T>(this, new List<T> { entity });
        public Storageable<T> Storageable<T>(List<T> entities) where T : class, new() => new Storageable<T>(this, entities);

        public void BeginTran()
        {
            if (transaction != null) return;
            tranConnection = new MySqlConnection(config.ConnectionString);
            tranConnection.Open();
            transaction = tranConnection.BeginTransaction();
        }

        public void CommitTran() => EndTran(true);

        public void RollbackTran() => EndTran(false);

        void EndTran(bool commit)
        {
            if (transaction == null) return;
            try
            {
                if (commit) transaction.Commit(); else transaction.Rollback();
            }
            finally
            {
                transaction.Dispose();
                tranConnection.Dispose();
                transaction = null;
                tranConnection = null;
            }
        }

        public void Dispose() => RollbackTran();
    }

    public class AdoProvider
    {
        readonly SqlSugarClient client;
        internal AdoProvider(SqlSugarClient client) { this.client = client; }

        /// <summary>Runs raw SQL with its @name parameters: one ExpandoObject per row, DBNull as null.</summary>
        public List<T> SqlQuery<T>(string sql, List<SugarParameter> parameters)
        {
            // Each row is built as an ExpandoObject and cast to T, so T must be object or dynamic
            // here. SqlSugar itself also maps the columns onto the properties of a class T.
            return client.Run(sql, parameters, command =>
            {
                var rows = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        IDictionary<string, object> row = new ExpandoObject();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add((T)row);
                    }
                }
                return rows;
            });
        }
    }
}
