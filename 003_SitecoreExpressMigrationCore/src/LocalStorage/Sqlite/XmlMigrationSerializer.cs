/*
 * Converts a Migration to and from an XML string with XmlSerializer, creating a new serializer for
 * each call. Serialize writes through a StringWriter, so the XML declaration names UTF-16;
 * Deserialize expects XML of the same shape.
 */
using System.IO;
using System.Xml.Serialization;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
    public class XmlMigrationSerializer : IMigrationSerializer
    {
        public LocalStorage.Migrations.Migration Deserialize(string content)
        {
            var serializer = new XmlSerializer(typeof(LocalStorage.Migrations.Migration));

            using (var reader = new StringReader(content))
            {
                return (LocalStorage.Migrations.Migration)serializer.Deserialize(reader);
            }
        }

        public string Serialize(LocalStorage.Migrations.Migration migration)
        {
            var serializer = new XmlSerializer(typeof(LocalStorage.Migrations.Migration));

            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, migration);
                return writer.ToString();
            }
        }
    }
}
