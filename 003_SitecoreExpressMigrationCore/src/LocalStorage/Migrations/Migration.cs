/*
 * Holds one migration's persisted settings: the source, target, etalon and optional comparison
 * instance infos, per-key disabled flags, per-runner string state, per-module data and population
 * status. It is marked serializable and has a public parameterless constructor, which
 * XmlMigrationSerializer needs in order to round-trip it as XML.
 */
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Migrations
{
	/// <summary>
	/// Last error text and population state; a new, empty one is created with each Migration.
	/// </summary>
	public class PopulationStatus
	{
		public string LastError { get; set; }
		public PopulationState State { get; set; }
	}

	[System.Serializable]
	public class Migration : IEntity
	{
		public InstanceInfo ComparisonInstanceInfo { get; set; }
		public SerializableDictionary<string, bool> DisabledMigrationsInfo { get; set; }
		public InstanceInfo EtalonInstanceInfo { get; set; }
		public long Id { get; set; }
		public SerializableDictionary<string, SerializableDictionary<string, string>> MigrationRunnerStates { get; set; }
        public SerializableDictionary<string, ModulePersistentMigrationData> ModuleData { get; set; }
        public PopulationStatus PopulationStatus { get; set; }
		public InstanceInfo SourceInstanceInfo { get; set; }
		public InstanceInfo TargetInstanceInfo { get; set; }
		public bool UseComparisonInstance { get; set; }

		/// <summary>
		/// Same as calling the constructor: returns a new, fully initialized entity.
		/// </summary>
		public static Migration CreateEmptyEntity()
		{
			return new Migration();
		}

		/// <summary>
		/// Fills every collection and instance info, so a new or empty entity has no null members;
		/// MigrationDisablerBase indexes DisabledMigrationsInfo without a null check.
		/// </summary>
		public Migration()
		{
			DisabledMigrationsInfo = new SerializableDictionary<string, bool>();
			MigrationRunnerStates = new SerializableDictionary<string, SerializableDictionary<string, string>>();
			PopulationStatus = new PopulationStatus();
			ComparisonInstanceInfo = new InstanceInfo();
			EtalonInstanceInfo = new InstanceInfo();
			SourceInstanceInfo = new InstanceInfo();
			TargetInstanceInfo = new InstanceInfo();
            ModuleData = new SerializableDictionary<string, ModulePersistentMigrationData>();
		}
	}
}
