// Stands in for SqlSugar: maps an entity class to its table (the class name) and its columns
// (public read/write properties less [SugarColumn(IsIgnore = true)]), and turns the callers'
// lambdas into functions over a row of joined entities.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    internal class EntityInfo
    {
        static readonly ConcurrentDictionary<Type, EntityInfo> Cache = new ConcurrentDictionary<Type, EntityInfo>();

        public string Table;
        public List<PropertyInfo> Columns;
        public PropertyInfo Key;
        public HashSet<string> NotInserted;

        /// <summary>
        /// Unlike SqlSugar, [SugarTable] is not read; the table is always the class name.
        /// </summary>
        public static EntityInfo Of(Type type) => Cache.GetOrAdd(type, t =>
        {
            var info = new EntityInfo { Table = t.Name, Columns = new List<PropertyInfo>(), NotInserted = new HashSet<string>(StringComparer.OrdinalIgnoreCase) };
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite))
            {
                var a = p.GetCustomAttribute<SugarColumn>();
                if (a != null && a.IsIgnore) continue;
                info.Columns.Add(p);
                if (a == null) continue;
                if (a.IsPrimaryKey) info.Key = p;
                if (a.IsIdentity || a.IsOnlyIgnoreInsert) info.NotInserted.Add(p.Name);
            }
            return info;
        });

        public PropertyInfo Column(string name) => Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target);
        }
    }

    internal static class Lambda
    {
        /// <summary>The lambda as a function of a row whose slot i holds the lambda's parameter i.</summary>
        public static Func<object[], TResult> OverRow<TResult>(LambdaExpression lambda, Expression body = null)
        {
            var row = Expression.Parameter(typeof(object[]), "row");
            var slots = lambda.Parameters.Select((p, i) => new KeyValuePair<ParameterExpression, Expression>(p,
                Expression.Convert(Expression.ArrayIndex(row, Expression.Constant(i)), p.Type))).ToDictionary(k => k.Key, k => k.Value);
            var replaced = new Replacer(slots).Visit(body ?? lambda.Body);
            return Expression.Lambda<Func<object[], TResult>>(Expression.Convert(replaced, typeof(TResult)), row).Compile();
        }

        /// <summary>A condition that meets a null on the row is false for that row, as SQL's NULL.</summary>
        public static Func<object[], bool> Condition(LambdaExpression lambda, Expression body = null)
        {
            var f = OverRow<bool>(lambda, new SqlNulls().Visit(body ?? lambda.Body));
            return row => { try { return f(row); } catch (NullReferenceException) { return false; } catch (InvalidOperationException) { return false; } };
        }

        /// <summary>A value that meets a null on the row is the default, as SQL's NULL.</summary>
        public static Func<object[], TResult> Value<TResult>(LambdaExpression lambda)
        {
            var f = OverRow<TResult>(lambda);
            return row => { try { return f(row); } catch (NullReferenceException) { return default(TResult); } };
        }

        /// <summary>The member names of x => x.a or x => new { x.a, x.b }.</summary>
        public static IEnumerable<string> Names(LambdaExpression lambda)
        {
            var body = lambda.Body is UnaryExpression u ? u.Operand : lambda.Body;
            if (body is NewExpression n) return n.Arguments.OfType<MemberExpression>().Select(m => m.Member.Name);
            return new[] { ((MemberExpression)body).Member.Name };
        }

        /// <summary>a == b and a != b are false where either side is null, as in SQL; x == null stays a null test.</summary>
        class SqlNulls : ExpressionVisitor
        {
            protected override Expression VisitBinary(BinaryExpression node)
            {
                var b = (BinaryExpression)base.VisitBinary(node);
                if ((b.NodeType != ExpressionType.Equal && b.NodeType != ExpressionType.NotEqual) || !CanBeNull(b.Left) || !CanBeNull(b.Right)) return b;
                return Expression.AndAlso(Expression.AndAlso(NotNull(b.Left), NotNull(b.Right)), b);
            }

            static bool CanBeNull(Expression e)
            {
                var inner = e is UnaryExpression u && u.NodeType == ExpressionType.Convert ? u.Operand : e;
                if (inner is ConstantExpression c && c.Value == null) return false;
                return !e.Type.IsValueType || Nullable.GetUnderlyingType(e.Type) != null;
            }

            static Expression NotNull(Expression e) => Expression.NotEqual(e, Expression.Constant(null, e.Type));
        }

        class Replacer : ExpressionVisitor
        {
            readonly Dictionary<ParameterExpression, Expression> slots;
            public Replacer(Dictionary<ParameterExpression, Expression> slots) { this.slots = slots; }
            protected override Expression VisitParameter(ParameterExpression node) => slots.TryGetValue(node, out var e) ? e : node;
        }
    }
}
