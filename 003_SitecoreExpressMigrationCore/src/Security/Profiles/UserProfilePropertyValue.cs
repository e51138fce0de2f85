/*
 * One decoded profile property: a name, a kind, and either a string or a byte value depending on
 * that kind.
 */
namespace Sitecore.ExpressMigration.Core.Security.Profiles
{
    public class UserProfilePropertyValue
    {
        public enum PropertyKind
        {
            Unknown,
            String,
            Binary
        }

        public byte[] BinaryValue { get; set; }

        public PropertyKind Kind { get; set; }

        public string Name { get; set; }

        public string StringValue { get; set; }
    }
}
