namespace Sitecore.ExpressMigration.Wffm
{
    /// <summary>
    /// A database type as offered in the wizard's option list, which shows its title.
    /// </summary>
    public class DatabaseTypeOption
    {
        public DatabaseTypeOption(DatabaseType type, string title)
        {
            Type = type;
            Title = title;
        }

        public string Title { get; }

        public DatabaseType Type { get; }

        public override string ToString()
        {
            return Title;
        }
    }
}
