// Stands in for SqlSugar: inserts, updates by key, deletes and the insert-or-update split.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    public abstract class Writer<T, TSelf> where TSelf : Writer<T, TSelf>
    {
        internal readonly SqlSugarClient Client;
        internal readonly List<T> Entities;
        internal readonly EntityInfo Info = EntityInfo.Of(typeof(T));
        internal readonly HashSet<string> Ignored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal Writer(SqlSugarClient client, List<T> entities)
        {
            Client = client;
            Entities = entities ?? new List<T>();
        }

        public TSelf IgnoreColumns(params string[] columns)
        {
            Ignored.UnionWith(columns);
            return (TSelf)this;
        }

        public TSelf IgnoreColumns(Expression<Func<T, object>> columns) => IgnoreColumns(Lambda.Names(columns).ToArray());

        internal int Execute(string sql, IEnumerable<PropertyInfo> columns, T entity, Func<MySqlConnector.MySqlCommand, int> work = null) =>
            Client.Run(sql, columns.Select(c => new SugarParameter("@" + c.Name, c.GetValue(entity))), work ?? (command => command.ExecuteNonQuery()));

        internal int Execute(string sql, T entity) => Execute(sql, new[] { Info.Key }, entity);

        internal string KeyFilter => " WHERE `" + Info.Key.Name + "` = @" + Info.Key.Name;
    }

    public class Insertable<T> : Writer<T, Insertable<T>>
    {
        internal Insertable(SqlSugarClient client, List<T> entities) : base(client, entities) { }

        /// <summary>Runs the INSERT for each entity; the results of work, one per row.</summary>
        List<int> Insert(Func<MySqlConnector.MySqlCommand, int> work = null)
        {
            var columns = Info.Columns.Where(c => !Info.NotInserted.Contains(c.Name) && !Ignored.Contains(c.Name)).ToList();
            var sql = "INSERT INTO `" + Info.Table + "` (" + string.Join(", ", columns.Select(c => "`" + c.Name + "`")) +
                ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c.Name)) + ")";
            return Entities.Select(e => Execute(sql, columns, e, work)).ToList();
        }

        /// <summary>The rows written; an empty list writes nothing.</summary>
        public int ExecuteCommand() => Insert().Sum();

        /// <summary>The new id of the (last) row written.</summary>
        public int ExecuteReturnIdentity() => Insert(command =>
        {
            command.ExecuteNonQuery();
            return (int)command.LastInsertedId;
        }).LastOrDefault();
    }

    public class Updateable<T> : Writer<T, Updateable<T>>
    {
        HashSet<string> only;

        internal Updateable(SqlSugarClient client, List<T> entities) : base(client, entities) { }

        public Updateable<T> UpdateColumns(Expression<Func<T, object>> columns)
        {
            only = new HashSet<string>(Lambda.Names(columns), StringComparer.OrdinalIgnoreCase);
            return this;
        }

        public Updateable<T> UpdateColumnsIF(bool isUpdate, Expression<Func<T, object>> columns) => isUpdate ? UpdateColumns(columns) : this;

        /// <summary>UPDATE by the entity's key: every column, or only those named, less the ignored ones.</summary>
        public int ExecuteCommand()
        {
            var columns = Info.Columns.Where(c => c != Info.Key && !Ignored.Contains(c.Name) && (only == null || only.Contains(c.Name))).ToList();
            if (columns.Count == 0) return 0;
            var sql = "UPDATE `" + Info.Table + "` SET " + string.Join(", ", columns.Select(c => "`" + c.Name + "` = @" + c.Name)) + KeyFilter;
            return Entities.Sum(e => Execute(sql, columns.Concat(new[] { Info.Key }), e));
        }
    }

    public class Deleteable<T> : Writer<T, Deleteable<T>> where T : class, new()
    {
        internal Deleteable(SqlSugarClient client, List<T> entities) : base(client, entities) { }

        public Deleteable<T> Where(Expression<Func<T, bool>> expression)
        {
            // The matching rows are read now and later deleted one at a time by key, so a row that
            // comes to match in between is not deleted. SqlSugar itself sends a single DELETE with
            // the condition as its WHERE clause.
            Entities.AddRange(Client.Queryable<T>().Where(expression).ToList());
            return this;
        }

        public int ExecuteCommand() => Entities.Sum(e => Execute("DELETE FROM `" + Info.Table + "`" + KeyFilter, e));
    }

    public class Storageable<T> : Writer<T, Storageable<T>> where T : class, new()
    {
        internal Storageable(SqlSugarClient client, List<T> entities) : base(client, entities) { }

        /// <summary>Splits the entities: key 0 or not in the table to insert, key found to update.</summary>
        public StorageableResult<T> ToStorage()
        {
            var keys = new HashSet<object>(Client.Load(typeof(T)).Select(e => Info.Key.GetValue(e)));
            var found = Entities.Where(e => keys.Contains(Info.Key.GetValue(e))).ToList();
            return new StorageableResult<T>
            {
                AsInsertable = new Insertable<T>(Client, Entities.Except(found).ToList()),
                AsUpdateable = new Updateable<T>(Client, found)
            };
        }
    }

    public class StorageableResult<T>
    {
        public Insertable<T> AsInsertable { get; set; }
        public Updateable<T> AsUpdateable { get; set; }
    }
}
