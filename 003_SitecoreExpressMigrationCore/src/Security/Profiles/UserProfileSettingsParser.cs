/*
 * Converts between a ProfileRow's packed columns and a list of named property values.
 * PropertyNames holds colon-separated groups of four fields: name, kind S or B, start index and
 * length. These point into PropertyValuesString or PropertyValuesBinary. ParseProfileRow slices
 * each value out of those stores, and ReAssembleProfileRow rebuilds all three columns by appending
 * values in order.
 */
namespace Sitecore.ExpressMigration.Core.Security.Profiles
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using Data.Security;
    using Diagnostics;

    public class UserProfileSettingsParser : IUserProfileSettingsParser
    {
        public IEnumerable<UserProfilePropertyValue> ParseProfileRow(ProfileRow profileRow)
        {
            Assert.ArgumentNotNull(profileRow, nameof(profileRow));

            // A trailing colon leaves an empty last element, which the integer division by 4 in
            // the loop drops along with any incomplete group. For example, "Age:S:0:2:" splits
            // into five parts and yields one group.
            var propertyMetas = profileRow.PropertyNames.Split(":".ToCharArray());
            var strValues = profileRow.PropertyValuesString;
            var binValues = profileRow.PropertyValuesBinary;

            var result = new List<UserProfilePropertyValue>(propertyMetas.Length);

            for (var iter = 0; iter < (propertyMetas.Length / 4); iter++)
            {
                var value = new UserProfilePropertyValue
                {
                    Name = lk(0),
                };

                var kind = lk(1); // Kind as 'S' or 'B'
                // int.Parse throws on a non-numeric index or length, so one malformed group fails
                // the whole row.
                var index = int.Parse(lk(2), CultureInfo.InvariantCulture);
                var length = int.Parse(lk(3), CultureInfo.InvariantCulture);

                // Any kind other than S or B leaves Kind at its default, Unknown, so the value is
                // added with neither value field set.
                switch (kind)
                {
                    case "S":
                        value.Kind = UserProfilePropertyValue.PropertyKind.String;
                        break;
                    case "B":
                        value.Kind = UserProfilePropertyValue.PropertyKind.Binary;
                        break;
                }

                // A value is sliced only when it lies fully inside the store. For example, index 3
                // and length 4 need at least 7 characters, or StringValue stays null. A length of
                // 0 or -1 also leaves it null, so an empty string reads back as null.
                if ((value.Kind == UserProfilePropertyValue.PropertyKind.String && index >= 0 && length > 0 && strValues.Length >= index + length))
                {
                    value.StringValue = strValues.Substring(index, length);
                }

                if ((value.Kind == UserProfilePropertyValue.PropertyKind.Binary && index >= 0 && length > 0 && binValues.Length >= index + length))
                {
                    var contents = new byte[length];
                    Buffer.BlockCopy(binValues, index, contents, 0, length);
                    value.BinaryValue = contents;
                }

                result.Add(value);

                // Local function that reads field 0 to 3 of the current group of four.
                string lk(int offset)
                {
                    return propertyMetas[((iter) * 4) + offset];
                }
            }
            return result;
        }

        public ProfileRow ReAssembleProfileRow(IEnumerable<UserProfilePropertyValue> propertyValues, DateTime lastUpdatedDate, Guid userId)
        {
            var result = new ProfileRow
            {
                LastUpdatedDate = lastUpdatedDate,
                UserId = userId
            };

            using (var memStream = new MemoryStream())
            {
                var metaData = new StringBuilder();
                var stringPropertyValues = new StringBuilder();

                foreach (var value in propertyValues)
                {
                    // Unknown values are skipped, so they do not appear in the rebuilt row.
                    if (value.Kind == UserProfilePropertyValue.PropertyKind.Unknown)
                    {
                        continue;
                    }

                    // Only String and Binary reach this point, so anything not String is read from
                    // BinaryValue.
                    var valueObject = value.Kind == UserProfilePropertyValue.PropertyKind.String ? value.StringValue : (object)value.BinaryValue;

                    int length, position;
                    switch (valueObject)
                    {
                        case null:
                            // A null value is recorded as length -1 at position 0 and adds nothing
                            // to either store.
                            length = -1;
                            position = 0;
                            break;
                        case string strValue:
                            length = strValue.Length;
                            // The position is the string store's length before appending. For
                            // example, "ab" then "xyz" get positions 0 and 2 with lengths 2 and 3.
                            position = stringPropertyValues.Length;
                            stringPropertyValues.Append(strValue);
                            break;
                        case byte[] binValue:
                            length = binValue.Length;
                            position = (int)memStream.Position;
                            memStream.Write(binValue, 0, binValue.Length);
                            // Setting Position past the written bytes keeps the stream at its end,
                            // so the next binary value starts right after this one.
                            memStream.Position = position + binValue.Length;
                            break;
                        default:
                            throw new InvalidOperationException($"Invalid property kind: {value.Kind}");
                    }

                    var kindText = value.Kind == UserProfilePropertyValue.PropertyKind.String ? "S" : "B";
                    // Every group ends with a colon, which gives the trailing-colon form that
                    // ParseProfileRow handles by dropping the empty last element.
                    metaData.Append($"{value.Name}:{kindText}:{position.ToString(CultureInfo.InvariantCulture)}:{length.ToString(CultureInfo.InvariantCulture)}:");
                }

                result.PropertyNames = metaData.ToString();
                result.PropertyValuesString = stringPropertyValues.ToString();
                result.PropertyValuesBinary = memStream.ToArray();
            }

            return result;
        }
    }
}
