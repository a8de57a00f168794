// Stands in for SqlSugar (not served by any registry here): the configuration, attribute and
// parameter types that this project uses, written from its calls.
using System;

namespace SqlSugar
{
    /// <summary>
    /// Only MySql here; SqlSugar's DbType names many more databases.
    /// </summary>
    public enum DbType { MySql }

    public enum JoinType { Left }

    public enum OrderByType { Asc, Desc }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
    }

    /// <summary>Maps a property: key, identity, left out of inserts, or no column at all.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsOnlyIgnoreInsert { get; set; }
        public bool IsIgnore { get; set; }
        public bool IsNullable { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>The join conditions of a three-table query; only read from the caller's expression.</summary>
    public class JoinQueryInfos
    {
        public JoinQueryInfos(JoinType joinType1, bool condition1, JoinType joinType2, bool condition2) { }
    }
}
