/*
 * Typed getters and setters over the plugin's string property store for the form data migration
 * status, the source and target connection strings and the source database type. Each method
 * asserts the state is not null, then reads or writes one property keyed by a WffmPluginConstants
 * name. Enums are stored as their names through ToString and parsed back ignoring case, so a value
 * written by a setter round-trips through the matching getter.
 */
using System;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wffm.Database;
using Sitecore.ExpressMigration.Wffm.Strategy;

namespace Sitecore.ExpressMigration.Wffm.Extensions
{
	public static class PersistentStateExtensions
	{
		/// <summary>
		/// An absent or unrecognized stored value yields None, so a fresh state reads as a
		/// migration that has not started; a stored "formrowsmigrated" still parses to
		/// FormRowsMigrated because case is ignored.
		/// </summary>
		public static FormDataMigrationStatus GetFormDataMigrationStatus(this IPluginPersistentState persistentState)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			var property = persistentState.GetProperty(WffmPluginConstants.Properties.FormDataMigrationStatus);
			FormDataMigrationStatus status;
			if (Enum.TryParse(property, true, out status))
			{
				return status;
			}

			return FormDataMigrationStatus.None;
		}

		public static string GetSourceConnectionString(this IPluginPersistentState persistentState)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			return persistentState.GetProperty(WffmPluginConstants.Properties.SourceConnectionString);
		}

		/// <summary>
		/// Returns null both when nothing is stored and when the stored text is not a DatabaseType
		/// name, so callers cannot tell those two cases apart.
		/// </summary>
		public static DatabaseType? GetSourceDatabaseType(this IPluginPersistentState persistentState)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			var str = persistentState.GetProperty(WffmPluginConstants.Properties.SourceDatabaseType);
			if (str.IsNullOrEmpty())
			{
				return null;
			}

			DatabaseType type;
			if (Enum.TryParse(str, true, out type))
			{
				return type;
			}

			return null;
		}

		public static string GetTargetConnectionString(this IPluginPersistentState persistentState)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			return persistentState.GetProperty(WffmPluginConstants.Properties.TargetConnectionString);
		}


		/// <summary>
		/// The enum name is stored, which GetFormDataMigrationStatus parses back into the same
		/// member.
		/// </summary>
		public static void SetFormDataMigrationStatus(this IPluginPersistentState persistentState, FormDataMigrationStatus status)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			persistentState.SetProperty(WffmPluginConstants.Properties.FormDataMigrationStatus, status.ToString());
		}

		public static void SetSourceConnectionString(this IPluginPersistentState persistentState, string connectionString)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			persistentState.SetProperty(WffmPluginConstants.Properties.SourceConnectionString, connectionString);
		}

		public static void SetSourceDatabaseType(this IPluginPersistentState persistentState, DatabaseType? databaseType)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			// A null type writes a null property value instead of a name.
			persistentState.SetProperty(WffmPluginConstants.Properties.SourceDatabaseType, databaseType?.ToString());
		}

		public static void SetTargetConnectionString(this IPluginPersistentState persistentState, string connectionString)
		{
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			persistentState.SetProperty(WffmPluginConstants.Properties.TargetConnectionString, connectionString);
		}
	}
}
