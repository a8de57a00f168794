// Stands in for SqlSugar: queries. The tables are read whole and the callers' lambdas applied in
// memory: joins (no match is null on that side in conditions, and an entity of NULL columns after them),
// where, group by (one row per group), order by, select, distinct, paging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class QueryCore
    {
        readonly SqlSugarClient client;
        readonly Type first;
        readonly Func<IEnumerable<object>> source;
        readonly List<KeyValuePair<Type, Func<object[], bool>>> joins = new List<KeyValuePair<Type, Func<object[], bool>>>();
        readonly List<Func<object[], bool>> wheres = new List<Func<object[], bool>>();
        readonly List<KeyValuePair<Func<object[], object>, bool>> orders = new List<KeyValuePair<Func<object[], object>, bool>>();
        Func<object[], object> groupKey;
        internal bool IsDistinct;

        internal QueryCore(SqlSugarClient client, Type first, Func<IEnumerable<object>> source = null)
        {
            this.client = client;
            this.first = first;
            this.source = source;
        }

        internal void Join(Type type, Func<object[], bool> on) => joins.Add(new KeyValuePair<Type, Func<object[], bool>>(type, on));
        internal void Where(LambdaExpression lambda) => wheres.Add(Lambda.Condition(lambda));
        internal void OrderBy(LambdaExpression lambda, bool descending) => orders.Add(new KeyValuePair<Func<object[], object>, bool>(Lambda.Value<object>(lambda), descending));
        internal void GroupBy(LambdaExpression lambda) => groupKey = Lambda.Value<object>(lambda);

        IEnumerable<object[]> Rows()
        {
            int width = joins.Count + 1;
            IEnumerable<object[]> rows = (source != null ? source() : client.Load(first)).Select(e => { var r = new object[width]; r[0] = e; return r; }).ToList();
            for (int i = 0; i < joins.Count; i++)
            {
                int slot = i + 1;
                var table = client.Load(joins[i].Key);
                var on = joins[i].Value;
                rows = rows.SelectMany(r =>
                {
                    var matched = table.Select(e => { var c = (object[])r.Clone(); c[slot] = e; return c; }).Where(on).ToList();
                    return matched.Count > 0 ? matched : new List<object[]> { r };
                }).ToList();
            }
            // Past the conditions, a side that found no match reads as its table's row of NULL columns.
            rows = rows.Where(r => wheres.All(w => w(r))).Select(r => r.Select((e, i) => e ?? (i == 0 ? null : Activator.CreateInstance(joins[i - 1].Key))).ToArray());
            if (groupKey != null) rows = rows.GroupBy(groupKey).Select(g => g.First());
            var comparer = Comparer<object>.Create(Comparer.Default.Compare);
            IOrderedEnumerable<object[]> ordered = null;
            foreach (var o in orders)
            {
                var key = o.Key;
                ordered = ordered == null
                    ? (o.Value ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer))
                    : (o.Value ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer));
            }
            return ordered ?? rows;
        }

        internal List<T> Items<T>()
        {
            var items = Rows().Select(r => (T)r[0]);
            // Distinct here uses the element type's own equality, so entity classes that don't
            // override Equals compare by reference. SqlSugar instead emits SQL DISTINCT, which
            // compares column values.
            return (IsDistinct ? items.Distinct() : items).ToList();
        }

        internal SugarQueryable<TResult> Select<TResult>(LambdaExpression selector)
        {
            var f = Lambda.Value<TResult>(selector);
            return new SugarQueryable<TResult>(new QueryCore(client, typeof(TResult), () => Rows().Select(r => (object)f(r)).ToList()));
        }

        internal List<T> Page<T>(int pageIndex, int pageSize, ref int totalNumber)
        {
            var all = Items<T>();
            totalNumber = all.Count;
            return all.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
        }
    }

    public class SugarQueryable<T>
    {
        readonly QueryCore core;
        internal SugarQueryable(QueryCore core) { this.core = core; }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression) { core.Where(expression); return this; }
        public SugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
        public SugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { core.OrderBy(expression, type == OrderByType.Desc); return this; }
        public SugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) => OrderBy(expression, OrderByType.Desc);
        public SugarQueryable<T> Distinct() { core.IsDistinct = true; return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) => core.Select<TResult>(expression);
        public SugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression)
        {
            core.Join(typeof(T2), Lambda.Condition(joinExpression));
            return new SugarQueryable<T, T2>(core);
        }

        public List<T> ToList() => core.Items<T>();
        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber) => core.Page<T>(pageIndex, pageSize, ref totalNumber);
        public T First() => ToList().FirstOrDefault();
        public TResult Max<TResult>(Expression<Func<T, TResult>> expression)
        {
            var f = Lambda.Value<TResult>(expression);
            var values = ToList().Select(e => f(new object[] { e })).Where(v => v != null).ToList();
            return values.Count == 0 ? default(TResult) : values.Max();
        }
    }

    public class SugarQueryable<T, T2>
    {
        readonly QueryCore core;
        internal SugarQueryable(QueryCore core) { this.core = core; }

        public SugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression) { core.Where(expression); return this; }
        public SugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression) { core.Where(expression); return this; }
        public SugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
        public SugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) => isWhere ? Where(expression) : this;
        public SugarQueryable<T, T2> OrderByDescending(Expression<Func<T, object>> expression) { core.OrderBy(expression, true); return this; }
        public SugarQueryable<T, T2> OrderByDescending(Expression<Func<T, T2, object>> expression) { core.OrderBy(expression, true); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => core.Select<TResult>(expression);
        public List<T> ToList() => core.Items<T>();
        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber) => core.Page<T>(pageIndex, pageSize, ref totalNumber);
    }

    public class SugarQueryable<T, T2, T3>
    {
        readonly QueryCore core;
        internal SugarQueryable(QueryCore core) { this.core = core; }

        public SugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression) { core.Where(expression); return this; }
        public SugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) => isWhere ? Where(expression) : this;
        public SugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, T3, object>> expression) { core.GroupBy(expression); return this; }
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => core.Select<TResult>(expression);
    }

    public class Expressionable<T>
    {
        readonly List<Expression<Func<T, bool>>> parts = new List<Expression<Func<T, bool>>>();

        public Expressionable<T> And(Expression<Func<T, bool>> expression) { parts.Add(expression); return this; }

        /// <summary>All the parts ANDed; true when there are none.</summary>
        public Expression<Func<T, bool>> ToExpression()
        {
            var p = Expression.Parameter(typeof(T), "it");
            Expression body = Expression.Constant(true);
            foreach (var part in parts) body = Expression.AndAlso(body, Expression.Invoke(part, p));
            return Expression.Lambda<Func<T, bool>>(body, p);
        }
    }

    public static class Expressionable
    {
        public static Expressionable<T> Create<T>() => new Expressionable<T>();
    }
}
