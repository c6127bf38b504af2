using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// One record of a Dao (a row of a master table or of the player's data), read from the
    /// server's JSON by Init. Its Dao keys it by DictionaryKey, its ID as text.
    /// </summary>
    public abstract class DaoEntry
    {
        protected DaoEntry()
        {
        }

        protected DaoEntry(IDictionary dict)
        {
            // The game's own seed data (UserModel's and CityModel's) names the columns as the
            // properties are named; Init reads each under its snake-case name, as the saves hold it.
            var columns = new Hashtable();
            foreach (DictionaryEntry column in dict)
                columns[column.Key is string name ? ColumnName(name) : column.Key] = column.Value;
            this.source = columns;
            this.Init(columns);
        }

        /// <summary> The JSON object the entry was read from, if any. </summary>
        private readonly IDictionary source;

        public uint ID { get; protected internal set; }

        public virtual string DictionaryKey
        {
            get { return this.ID.ToString(); }
        }

        /// <summary> A column holding a list of ids, read as uints; an empty list when the column holds none. </summary>
        protected static System.Collections.Generic.List<uint> IDs(object column)
        {
            var ids = new System.Collections.Generic.List<uint>();
            foreach (object id in (column as IList) ?? new object[0])
            {
                ids.Add(Convert.ToUInt32(id));
            }
            return ids;
        }

        /// <summary>
        /// A column read back as ToSaveData writes it, as the given type: a list or dictionary (a
        /// list or dictionary interface as List or Dictionary), a nested record by its properties'
        /// snake-case names, an enum from its number; a JSON object or array held as an object as
        /// Dictionary&lt;string, object&gt; or List&lt;object&gt;, the forms the game's MiniJSON gives.
        /// </summary>
        protected static T Read<T>(object column)
        {
            return (T)Read(column, typeof(T));
        }

        private static object Read(object value, Type type)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            Type[] args = plain.IsGenericType ? plain.GetGenericArguments() : Type.EmptyTypes;
            var dict = value as IDictionary;
            var list = value as IList;
            if (value == null)
            {
                return plain == type && type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (plain == typeof(object))
            {
                return dict != null ? Read(value, typeof(Dictionary<string, object>)) : list != null ? Read(value, typeof(List<object>)) : value;
            }
            if (plain.IsEnum)
            {
                return Enum.ToObject(plain, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (dict != null && args.Length == 2)
            {
                var read = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                foreach (DictionaryEntry item in dict)
                {
                    read[Read(item.Key, args[0])] = Read(item.Value, args[1]);
                }
                return read;
            }
            if (dict != null)
            {
                object record = plain.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(plain) : FormatterServices.GetUninitializedObject(plain);
                foreach (PropertyInfo property in plain.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    string name = ColumnName(property.Name);
                    if (property.CanWrite && property.GetIndexParameters().Length == 0 && dict.Contains(name))
                    {
                        property.SetValue(record, Read(dict[name], property.PropertyType), null);
                    }
                }
                return record;
            }
            if (list != null && args.Length == 1)
            {
                var read = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
                foreach (object item in list)
                {
                    read.Add(Read(item, args[0]));
                }
                return read;
            }
            return Convert.ChangeType(value, plain, CultureInfo.InvariantCulture);
        }

        /// <summary> Reads the record from the server's JSON object. </summary>
        public virtual void Init(IDictionary dict)
        {
        }

        /// <summary>
        /// The entry as a JSON object for the save data, in the shape Init reads: the object it
        /// was read from, with each data property (one with a setter) written over it under its
        /// name in snake case (AreaID as "area_id", TypeIDs as "type_ids").
        /// </summary>
        internal Hashtable ToSaveData()
        {
            var dict = this.source != null ? new Hashtable(this.source) : new Hashtable();
            foreach (DictionaryEntry column in Columns(this))
            {
                dict[column.Key] = column.Value;
            }
            return dict;
        }

        /// <summary> A record's data properties as a JSON object, each by its snake-case name. </summary>
        private static Hashtable Columns(object record)
        {
            var dict = new Hashtable();
            foreach (PropertyInfo property in record.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // A setter that a base class keeps private is seen only through the class that declares it.
                if (property.CanRead && property.GetIndexParameters().Length == 0
                    && property.DeclaringType.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).CanWrite)
                {
                    dict[ColumnName(property.Name)] = Column(property.GetValue(record, null));
                }
            }
            return dict;
        }

        /// <summary>
        /// A value as JSON holds it: an enum as its number, a list as a list, a dictionary as an
        /// object keyed by its keys' text, a nested record as its columns.
        /// </summary>
        private static object Column(object value)
        {
            if (value == null || value is string || value is decimal || value.GetType().IsPrimitive)
            {
                return value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value);
            }
            var dict = value as IDictionary;
            if (dict != null)
            {
                var columns = new Hashtable();
                foreach (DictionaryEntry item in dict)
                {
                    columns[Convert.ToString(Column(item.Key), CultureInfo.InvariantCulture)] = Column(item.Value);
                }
                return columns;
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                var items = new ArrayList();
                foreach (object item in list)
                {
                    items.Add(Column(item));
                }
                return items;
            }
            return Columns(value);
        }

        /// <summary> A property's name as its column is named: snake case (AreaID as "area_id", TypeIDs as "type_ids"). </summary>
        private static string ColumnName(string name)
        {
            return SnakeCase.Replace(name, "_").ToLowerInvariant();
        }

        private static readonly Regex SnakeCase = new Regex("(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])(?![A-Z]s(?![a-z]))");
    }
}
