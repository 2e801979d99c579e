// Stand-in for the AWS SDK for Unity's Amazon.DynamoDBv2.DataModel: the mapping attributes and DynamoDBContext's
// LoadAsync/SaveAsync in the Unity SDK's callback form. A model class maps to the table its [DynamoDBTable] names;
// every public field and read-write property is an attribute of the same name ([DynamoDBHashKey] and
// [DynamoDBRangeKey] mark the key): strings as S, numbers as N, bools as N 1/0. Save writes the object's
// attributes into the row (a null member removes its attribute; other attributes of the row stay), Load reads
// the row into a new object (null when there is none). Answers come on the engine loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Amazon.DynamoDBv2.Model;
using UnityEngine;

namespace Amazon.DynamoDBv2
{
    public class AmazonDynamoDBResult
    {
        public AmazonDynamoDBResult(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class AmazonDynamoDBResult<T>
    {
        public AmazonDynamoDBResult(T result, Exception exception)
        {
            Result = result;
            Exception = exception;
        }

        public T Result { get; }
        public Exception Exception { get; }
    }

    public delegate void AmazonDynamoDBCallback(AmazonDynamoDBResult result);

    public delegate void AmazonDynamoDBCallback<T>(AmazonDynamoDBResult<T> result);
}

namespace Amazon.DynamoDBv2.DataModel
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct)]
    public class DynamoDBTableAttribute : Attribute
    {
        public DynamoDBTableAttribute(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }

    /// <summary>
    /// Carries no attribute name here, while the SDK's DynamoDBProperty and its key attributes can
    /// name the stored attribute; in this stub a member is always stored under its own name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DynamoDBPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DynamoDBHashKeyAttribute : DynamoDBPropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DynamoDBRangeKeyAttribute : DynamoDBPropertyAttribute
    {
    }

    // Settings of one context operation; the files use the defaults.
    public class DynamoDBOperationConfig
    {
    }

    public class DynamoDBContext
    {
        readonly AmazonDynamoDBClient client;

        public DynamoDBContext(IAmazonDynamoDB client)
        {
            // Any IAmazonDynamoDB other than AmazonDynamoDBClient fails this cast with
            // InvalidCastException, while the SDK's context works with any implementation of the
            // interface.
            this.client = (AmazonDynamoDBClient)client;
        }

        public void LoadAsync<T>(object hashKey, AmazonDynamoDBCallback<T> callback, Amazon.Runtime.AsyncOptions asyncOptions = null)
        {
            LoadAsync(hashKey, null, callback, asyncOptions);
        }

        public void LoadAsync<T>(object hashKey, object rangeKey, AmazonDynamoDBCallback<T> callback, Amazon.Runtime.AsyncOptions asyncOptions = null)
        {
            AmazonDynamoDBResult<T> result;
            try
            {
                ModelMap map = ModelMap.Of(typeof(T));
                result = new AmazonDynamoDBResult<T>((T)map.Load(InMemoryTables.Table(client.Region, map.TableName), hashKey, rangeKey), null);
            }
            catch (Exception e)
            {
                result = new AmazonDynamoDBResult<T>(default(T), e);
            }
            if (callback != null)
            {
                EngineLoop.Post(() => callback(result));
            }
        }

        public void SaveAsync<T>(T value, AmazonDynamoDBCallback callback, Amazon.Runtime.AsyncOptions asyncOptions = null)
        {
            SaveAsync(value, null, callback, asyncOptions);
        }

        public void SaveAsync<T>(T value, DynamoDBOperationConfig operationConfig, AmazonDynamoDBCallback callback, Amazon.Runtime.AsyncOptions asyncOptions = null)
        {
            AmazonDynamoDBResult result;
            try
            {
                ModelMap map = ModelMap.Of(value == null ? typeof(T) : value.GetType());
                map.Save(InMemoryTables.Table(client.Region, map.TableName), value);
                result = new AmazonDynamoDBResult(null);
            }
            catch (Exception e)
            {
                result = new AmazonDynamoDBResult(e);
            }
            if (callback != null)
            {
                EngineLoop.Post(() => callback(result));
            }
        }
    }

    // How one model class maps to its table's rows.
    internal class ModelMap
    {
        static readonly Dictionary<Type, ModelMap> maps = new Dictionary<Type, ModelMap>();

        internal string TableName;
        internal string HashKey;
        internal string RangeKey;
        readonly Type type;
        readonly List<MemberInfo> members = new List<MemberInfo>();

        ModelMap(Type type)
        {
            this.type = type;
            DynamoDBTableAttribute table = type.GetCustomAttribute<DynamoDBTableAttribute>(true);
            if (table == null) throw new InvalidOperationException("Type " + type.FullName + " is unsupported, it has no DynamoDBTableAttribute");
            TableName = table.TableName;
            foreach (MemberInfo m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo p = m as PropertyInfo;
                if (!(m is FieldInfo) && (p == null || !p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0)) continue;
                members.Add(m);
                if (m.IsDefined(typeof(DynamoDBHashKeyAttribute), true)) HashKey = m.Name;
                if (m.IsDefined(typeof(DynamoDBRangeKeyAttribute), true)) RangeKey = m.Name;
            }
            if (HashKey == null) throw new InvalidOperationException("No hash key attribute defined for type " + type.FullName);
        }

        internal static ModelMap Of(Type type)
        {
            ModelMap map;
            if (!maps.TryGetValue(type, out map))
            {
                map = new ModelMap(type);
                maps[type] = map;
            }
            return map;
        }

        static readonly Dictionary<string, Type> tableTypes = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        // The model class of the loaded assemblies whose [DynamoDBTable] names this table, or null.
        internal static ModelMap ForTable(string tableName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(assembly)) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    DynamoDBTableAttribute table;
                    try { table = t.GetCustomAttribute<DynamoDBTableAttribute>(false); }
                    catch (Exception) { continue; }
                    if (table != null && !tableTypes.ContainsKey(table.TableName)) tableTypes[table.TableName] = t;
                }
            }
            Type type;
            return tableTypes.TryGetValue(tableName, out type) ? Of(type) : null;
        }

        static Type TypeOf(MemberInfo m)
        {
            return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
        }

        static object Get(MemberInfo m, object target)
        {
            return m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target);
        }

        static void Set(MemberInfo m, object target, object value)
        {
            if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
        }

        static AttributeValue ToAttribute(Type t, object value)
        {
            if (value == null) return null;
            if (t == typeof(string)) return new AttributeValue { S = (string)value };
            if (t == typeof(bool)) return new AttributeValue { N = (bool)value ? "1" : "0" };
            if (t == typeof(float)) return new AttributeValue { N = ((float)value).ToString("R", CultureInfo.InvariantCulture) };
            if (t == typeof(double)) return new AttributeValue { N = ((double)value).ToString("R", CultureInfo.InvariantCulture) };
            if (t == typeof(int) || t == typeof(long) || t == typeof(decimal))
                return new AttributeValue { N = Convert.ToString(value, CultureInfo.InvariantCulture) };
            // Only string, bool, float, double, int, long and decimal members convert here, so a
            // nullable member such as int? throws once it holds a value. The SDK converts those
            // and also types such as DateTime, byte arrays and lists.
            throw new InvalidOperationException("Type " + t.FullName + " is unsupported, it cannot be converted to a DynamoDB attribute");
        }

        static object FromAttribute(Type t, AttributeValue value)
        {
            if (t == typeof(string)) return value.S ?? value.N;
            string n = value.N ?? value.S;
            if (t == typeof(bool)) return n != "0" && !string.Equals(n, "false", StringComparison.OrdinalIgnoreCase);
            // A stored number too large for decimal, such as 1E30, makes decimal.Parse throw
            // OverflowException here, while the SDK reads such a value into a double member.
            return Convert.ChangeType(decimal.Parse(n, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
        }

        Dictionary<string, AttributeValue> Key(object hashKey, object rangeKey)
        {
            Dictionary<string, AttributeValue> key = new Dictionary<string, AttributeValue>();
            key[HashKey] = ToAttribute(TypeOf(members.First(m => m.Name == HashKey)), Convert.ChangeType(hashKey, TypeOf(members.First(m => m.Name == HashKey)), CultureInfo.InvariantCulture));
            if (RangeKey != null)
            {
                if (rangeKey == null) throw new InvalidOperationException("Range key is required for type " + type.FullName);
                key[RangeKey] = ToAttribute(TypeOf(members.First(m => m.Name == RangeKey)), Convert.ChangeType(rangeKey, TypeOf(members.First(m => m.Name == RangeKey)), CultureInfo.InvariantCulture));
            }
            return key;
        }

        internal object Load(InMemoryTable table, object hashKey, object rangeKey)
        {
            if (hashKey == null) throw new InvalidOperationException("Hash key is required for type " + type.FullName);
            Dictionary<string, AttributeValue> row = table.Get(Key(hashKey, rangeKey));
            if (row == null) return null;
            object value = Activator.CreateInstance(type);
            foreach (MemberInfo m in members)
            {
                AttributeValue v;
                if (row.TryGetValue(m.Name, out v)) Set(m, value, FromAttribute(TypeOf(m), v));
            }
            return value;
        }

        internal void Save(InMemoryTable table, object value)
        {
            Dictionary<string, AttributeValue> item = new Dictionary<string, AttributeValue>();
            foreach (MemberInfo m in members)
            {
                AttributeValue v = ToAttribute(TypeOf(m), Get(m, value));
                if (v != null) item[m.Name] = v;
            }
            Dictionary<string, AttributeValue> key = new Dictionary<string, AttributeValue>();
            key[HashKey] = InMemoryTable.Attr(item, HashKey);
            if (RangeKey != null) key[RangeKey] = InMemoryTable.Attr(item, RangeKey);
            int index = table.IndexOfKey(key.Where(k => k.Value != null).ToDictionary(k => k.Key, k => k.Value));
            Dictionary<string, AttributeValue> row = index > -1 ? InMemoryTable.Copy(table.Items[index]) : new Dictionary<string, AttributeValue>();
            foreach (MemberInfo m in members)
            {
                if (item.ContainsKey(m.Name)) row[m.Name] = item[m.Name]; else row.Remove(m.Name);
            }
            table.Put(row);
        }
    }
}
