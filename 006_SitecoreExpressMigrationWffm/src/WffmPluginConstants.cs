namespace Sitecore.ExpressMigration.Wffm
{
    public static class WffmPluginConstants
    {
        /// <summary>
        /// Names the plugin's entry in the migration's module data.
        /// </summary>
        public const string Key = "Wffm";

        public const string Title = "Web Forms for Marketers";

        /// <summary>
        /// Names of the values kept in the plugin's persistent state.
        /// </summary>
        public static class Properties
        {
            public const string FormDataMigrationStatus = "FormDataMigrationStatus";

            public const string SourceConnectionString = "SourceConnectionString";

            public const string SourceDatabaseType = "SourceDatabaseType";

            public const string TargetConnectionString = "TargetConnectionString";
        }
    }
}
