// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private readonly Guid guid;
        private readonly List<string> fields = new List<string>();

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        /// <summary>
        /// The name is dropped and the schema never gets one, unlike Revit, where SetSchemaName
        /// gives the schema its SchemaName.
        /// </summary>
        public SchemaBuilder SetSchemaName(string schemaName)
        {
            return this;
        }

        /// <summary>
        /// Only the name is kept and fieldType is ignored, unlike Revit, which records each field's
        /// value type; here Get&lt;T&gt; just casts whatever Set stored.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            fields.Add(fieldName);
            return new FieldBuilder();
        }

        public Schema Finish()
        {
            return Schema.Register(guid, fields);
        }
    }

    public class FieldBuilder
    {
        internal FieldBuilder()
        {
        }
    }

    public class Schema : IDisposable
    {
        // Schemas live for the whole session, as in Revit.
        private static readonly List<Schema> Registry = new List<Schema>();

        private readonly List<Field> fields;

        private Schema(Guid guid, IEnumerable<string> fields)
        {
            GUID = guid;
            this.fields = fields.Select(f => new Field(f)).ToList();
        }

        public Guid GUID { get; }

        public static IList<Schema> ListSchemas()
        {
            return Registry.ToList();
        }

        public static Schema Lookup(Guid guid)
        {
            return Registry.FirstOrDefault(s => s.GUID == guid);
        }

        public Field GetField(string fieldName)
        {
            return fields.FirstOrDefault(f => f.FieldName == fieldName);
        }

        public void Dispose()
        {
        }

        internal static Schema Register(Guid guid, IEnumerable<string> fields)
        {
            var schema = new Schema(guid, fields);
            Registry.Add(schema);
            return schema;
        }
    }

    public class Field : IDisposable
    {
        internal Field(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }

        public void Dispose()
        {
        }
    }

    public class Entity : IDisposable
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        internal Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public T Get<T>(string fieldName)
        {
            return Get<T>(FindField(fieldName));
        }

        public T Get<T>(Field field)
        {
            CheckValid();
            // An unset field reads as the default of its type.
            return values.TryGetValue(field.FieldName, out object value) ? (T)value : default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            Set(FindField(fieldName), value);
        }

        public void Set<T>(Field field, T value)
        {
            CheckValid();
            values[field.FieldName] = value;
        }

        public void Dispose()
        {
        }

        internal Entity Copy()
        {
            var copy = (Entity)MemberwiseClone();
            copy.values = new Dictionary<string, object>(values);
            return copy;
        }

        private Field FindField(string fieldName)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            return Schema.GetField(fieldName);
        }

        private void CheckValid()
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
        }
    }
}
