/*
 * A special-case handler that checks the configuration for database elements whose type attribute
 * names the old database class. It puts a warning comment before each one it finds.
 */
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges.SpecialCases
{
    public class AddObsoleteDatabaseTypeWarning : ISpecialCaseHandler
    {
        /// <summary>
        /// The path is absolute, so it matches from the document root even though the query is run
        /// on the root element. It selects only database elements that have a type attribute.
        /// </summary>
        private const string DatabaseNodeXpath = "/configuration/sitecore/databases/database[@type]";

        private const string Warning =
            "The 'type' attribute contains broken value. Default database type should be 'Sitecore.Data.DefaultDatabase, Sitecore.Kernel' since Sitecore 8.2 rev. 160729.";

        protected IXmlCommentInjector CommentInjector { get; }

        public AddObsoleteDatabaseTypeWarning(IXmlCommentInjector commentInjector)
        {
            Assert.ArgumentNotNull(commentInjector, nameof(commentInjector));

            CommentInjector = commentInjector;
        }

        public void ProcessConfiguration(XmlElement configurationRoot)
        {
            Assert.ArgumentNotNull(configurationRoot, nameof(configurationRoot));

            var databaseNodes = configurationRoot.SelectNodes(DatabaseNodeXpath);

            if (databaseNodes == null)
            {
                return;
            }

            foreach (XmlNode databaseNode in databaseNodes)
            {
                var dbType = databaseNode.GetAttributeValueOrNull("type");

                // "Sitecore.Data.Database, Sitecore.Kernel" matches this prefix, but
                // "Sitecore.Data.DefaultDatabase, Sitecore.Kernel" does not, because "Default"
                // comes right after "Sitecore.Data.".
                if (dbType != null && dbType.StartsWith("Sitecore.Data.Database"))
                {
                    CommentInjector.AddCommentBeforeNode(Warning, databaseNode);
                }
            }
        }
    }
}
