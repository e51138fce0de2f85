/*
 * Splits a stored profile row into property values. It also rebuilds a row from such values plus
 * the last update date and the user id, the reverse direction.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Security;

namespace Sitecore.ExpressMigration.Core.Security.Profiles
{
    public interface IUserProfileSettingsParser
    {
        IEnumerable<UserProfilePropertyValue> ParseProfileRow(ProfileRow profileRow);

        ProfileRow ReAssembleProfileRow(IEnumerable<UserProfilePropertyValue> propertyValues, DateTime lastUpdatedDate,
                                        Guid userId);
    }
}
