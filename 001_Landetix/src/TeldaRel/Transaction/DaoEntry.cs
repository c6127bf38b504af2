using System;
using System.Collections;
using System.Reflection;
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
                columns[column.Key is string name ? SnakeCase.Replace(name, "_").ToLowerInvariant() : column.Key] = column.Value;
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

        /// <summary> Reads the record from the server's JSON object. </summary>
        public virtual void Init(IDictionary dict)
        {
        }

        /// <summary>
        /// The entry as a JSON object for the save data, in the shape Init reads: the object it
        /// was read from, with each data property (one with a setter) written over it under its
        /// name in snake case (AreaID as "area_id").
        /// </summary>
        internal Hashtable ToSaveData()
        {
            var dict = this.source != null ? new Hashtable(this.source) : new Hashtable();
            foreach (PropertyInfo property in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)))
                {
                    object value = property.GetValue(this, null);
                    dict[SnakeCase.Replace(property.Name, "_").ToLowerInvariant()] = value != null && type.IsEnum ? Convert.ToInt64(value) : value;
                }
            }
            return dict;
        }

        private static readonly Regex SnakeCase = new Regex("(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])");
    }
}
