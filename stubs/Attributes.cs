// Stand-in for the outside object-relational mapper's mapping attributes and enumerations,
// written from their callers in src/. It is not the mapper itself: see README.md.
using System;

namespace Nolics.ORMapper.Base
{
    /// <summary>The state of a persistent object.</summary>
    public enum OdbObjectStates
    {
        New = 0,
        Stored = 1,
        Deleted = 2
    }

    public enum NControlPropertyTypes
    {
        PrimaryKey = 0
    }

    /// <summary>What deleting a linked object does to the objects that link to it.</summary>
    public enum ConstraintModes
    {
        Delete,
        cNoIndexConstraint
    }

    public enum QueryCondition
    {
        Equal,
        NotEqual,
        IsNull
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NObjectAttribute : Attribute
    {
        public string ClassName { get; set; }
        public string TableName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DataSourceAttribute : Attribute
    {
    }

    /// <summary>Marks a property that is stored in a column of the type the attribute names.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ValueAttribute : Attribute
    {
        public abstract Type ColumnType { get; }
    }

    public class StringValueAttribute : ValueAttribute
    {
        public int Length { get; set; }
        public override Type ColumnType { get { return typeof(string); } }
    }

    /// <summary>Guid.Empty is stored as null and null reads back as Guid.Empty.</summary>
    public class GuidValueAttribute : ValueAttribute
    {
        public bool AutoGenGUID { get; set; }
        public override Type ColumnType { get { return typeof(Guid); } }

        public static Guid ValueFromDS(object value)
        {
            return value == null ? Guid.Empty : (Guid)value;
        }

        public static object ValueToDS(Guid value)
        {
            return value == Guid.Empty ? null : (object)value;
        }
    }

    public class BooleanValueAttribute : ValueAttribute
    {
        public override Type ColumnType { get { return typeof(bool); } }

        public static bool ValueFromDS(object value)
        {
            return value != null && (bool)value;
        }

        public static object SaveAsBool(bool value)
        {
            return value;
        }
    }

    /// <summary>An enumeration is stored as its int value.</summary>
    public class EnumValueAttribute : ValueAttribute
    {
        public override Type ColumnType { get { return typeof(int); } }

        public static int ValueFromDS(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }
    }

    /// <summary>Marks a primary key property; Ordinal orders the key's parts.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NControlPropertyAttribute : Attribute
    {
        public NControlPropertyAttribute(NControlPropertyTypes type)
        {
            Type = type;
        }

        public NControlPropertyTypes Type { get; private set; }
        public int Ordinal { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool Unique { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RelationToAttribute : Attribute
    {
        public bool Transient { get; set; }
        public string ChildLinkProperty { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class QueryProcedureAttribute : Attribute
    {
        public QueryProcedureAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string ProcedureName { get; set; }
    }

    /// <summary>Declares the condition a query parameter stands for, on ConditionField.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class QueryConditionAttribute : Attribute
    {
        public QueryConditionAttribute(QueryCondition condition)
        {
            Condition = condition;
        }

        public QueryCondition Condition { get; private set; }
        public string ConditionField { get; set; }
    }

    /// <summary>Marks a property that links to another persistent object through LinkFields.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LinkToAttribute : Attribute
    {
        public string LinkFields { get; set; }
        public bool Indexed { get; set; }
        public ConstraintModes Constraint { get; set; }

        /// <summary>
        /// Whether the links of the named group are loaded with the group; a load names no group
        /// of its own, so with no name nothing is preloaded.
        /// </summary>
        public static bool LoadedInGroup(GroupLoader loader, string group)
        {
            return loader != null && group != null;
        }

        /// <summary>The link is already resolved by reading it, which the caller has done.</summary>
        public static void PreloadLink(object link)
        {
        }
    }
}
