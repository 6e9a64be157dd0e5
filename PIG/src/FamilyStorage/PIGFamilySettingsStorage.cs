using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PIG.Settings;
using System;
using System.IO;
using System.Xml.Serialization;

namespace PIG.FamilyStorage
{
    /// <summary>
    /// Keeps a family's own PIG settings inside the family document, as XML in an extensible
    /// storage entity on the family element. The GUID is the schema identity and must stay fixed.
    /// </summary>
    internal class PIGFamilySettingsStorage : IDisposable
    {
        private const string settingsFieldName = "PIGSettings";
        private static readonly Guid schemaGuid = new Guid("2B7D6C1E-5F0A-4E83-9C2D-8A41F6B3E957");
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(PIGSettings));

        /// <summary>
        /// Kept settings replace the global ones, so they are marked as an override.
        /// </summary>
        public void Save(Document doc, PIGSettings settings)
        {
            settings.IsOverride = true;
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, settings);
                Entity entity = new Entity(GetSchema());
                entity.Set<string>(settingsFieldName, writer.ToString());
                doc.OwnerFamily.SetEntity(entity);
            }
        }

        /// <summary>
        /// The settings kept in the family, or null where none are kept.
        /// </summary>
        public PIGSettings Load(Document doc)
        {
            Schema schema = Schema.Lookup(schemaGuid);
            Entity entity = schema == null ? null : doc.OwnerFamily.GetEntity(schema);
            if (entity == null || !entity.IsValid())
                return null;

            using (StringReader reader = new StringReader(entity.Get<string>(settingsFieldName)))
            {
                return (PIGSettings)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Like Load, but unreadable settings also give null.
        /// </summary>
        public PIGSettings TryLoadSettings(Document doc)
        {
            try
            {
                return Load(doc);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Reset(Document doc)
        {
            Schema schema = Schema.Lookup(schemaGuid);
            if (schema != null)
                doc.OwnerFamily.DeleteEntity(schema);
        }

        private static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(schemaGuid);
            if (schema != null)
                return schema;

            SchemaBuilder builder = new SchemaBuilder(schemaGuid);
            builder.SetSchemaName("PIGFamilySettings");
            builder.AddSimpleField(settingsFieldName, typeof(string));
            return builder.Finish();
        }

        public void Dispose()
        {
        }
    }
}
