// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private static readonly Type[] SimpleTypes = { typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(float), typeof(double), typeof(string), typeof(Guid), typeof(ElementId), typeof(XYZ) };

        private readonly Guid guid;
        private readonly List<KeyValuePair<string, Type>> fields = new List<KeyValuePair<string, Type>>();
        private string schemaName;

        public SchemaBuilder(Guid guid)
        {
            if (guid == Guid.Empty)
                throw new ArgumentException("The schema GUID must not be empty.", nameof(guid));
            this.guid = guid;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            if (string.IsNullOrWhiteSpace(schemaName))
                throw new ArgumentException("The schema name must not be empty.", nameof(schemaName));
            this.schemaName = schemaName;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (string.IsNullOrWhiteSpace(fieldName) || fields.Any(f => f.Key == fieldName))
                throw new ArgumentException("The field name is empty or already used.", nameof(fieldName));
            if (!SimpleTypes.Contains(fieldType))
                throw new ArgumentException("The field type is not supported.", nameof(fieldType));
            fields.Add(new KeyValuePair<string, Type>(fieldName, fieldType));
            return new FieldBuilder();
        }

        public Schema Finish()
        {
            if (schemaName == null)
                throw new InvalidOperationException("The schema has no name.");
            return Schema.Register(guid, schemaName, fields);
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

        private Schema(Guid guid, string schemaName, IEnumerable<KeyValuePair<string, Type>> fields)
        {
            GUID = guid;
            SchemaName = schemaName;
            this.fields = fields.Select(f => new Field(this, f.Key, f.Value)).ToList();
        }

        public Guid GUID { get; }
        public string SchemaName { get; }

        public static IList<Schema> ListSchemas()
        {
            lock (Registry)
            {
                return Registry.ToList();
            }
        }

        public static Schema Lookup(Guid guid)
        {
            lock (Registry)
            {
                return Registry.FirstOrDefault(s => s.GUID == guid);
            }
        }

        public Field GetField(string fieldName)
        {
            return fields.FirstOrDefault(f => f.FieldName == fieldName);
        }

        public void Dispose()
        {
        }

        internal static Schema Register(Guid guid, string schemaName, IEnumerable<KeyValuePair<string, Type>> fields)
        {
            lock (Registry)
            {
                if (Registry.Any(s => s.GUID == guid))
                    throw new InvalidOperationException("A schema with the GUID " + guid + " already exists.");
                var schema = new Schema(guid, schemaName, fields);
                Registry.Add(schema);
                return schema;
            }
        }
    }

    public class Field : IDisposable
    {
        internal Field(Schema schema, string fieldName, Type valueType)
        {
            Schema = schema;
            FieldName = fieldName;
            ValueType = valueType;
        }

        public string FieldName { get; }
        public Type ValueType { get; }
        internal Schema Schema { get; }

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
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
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
            CheckField<T>(field);
            // An unset field reads as the default of its type.
            return values.TryGetValue(field.FieldName, out object value) ? (T)value : default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            Set(FindField(fieldName), value);
        }

        public void Set<T>(Field field, T value)
        {
            CheckField<T>(field);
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
            return Schema.GetField(fieldName) ?? throw new ArgumentException("The schema has no field \"" + fieldName + "\".", nameof(fieldName));
        }

        private void CheckField<T>(Field field)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            if (field == null)
                throw new ArgumentNullException(nameof(field));
            if (field.Schema.GUID != Schema.GUID)
                throw new ArgumentException("The field belongs to another schema.", nameof(field));
            if (typeof(T) != field.ValueType)
                throw new ArgumentException("The field holds " + field.ValueType.Name + ", not " + typeof(T).Name + ".", nameof(field));
        }
    }
}
