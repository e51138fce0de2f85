/*
 * Builds validators for the wizard's user-data requests, passing each connection-string validator
 * the connection factory for its database kind and a localized error message. The parameterless
 * constructor takes the SQL Server factory from the service locator and creates a new SQLite
 * factory. The other constructor lets callers supply both factories. Every method returns a new
 * validator instance.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Database.Sqlite;
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
    public class CommonRequestValidators : ICommonRequestValidators
    {
        private IDbConnectionFactory SqLiteConnectionFactory { get; }

        private IDbConnectionFactory SqlServerConnectionFactory { get; }

        [ExcludeFromCodeCoverage]
        public CommonRequestValidators() : this(ServiceLocator.SqlServerConnectionFactory, new SqliteConnectionFactory())
        {
        }

        /// <summary>
        /// Both factories are checked with Assert.ArgumentNotNull before assignment, so the
        /// validators built later never receive a null factory.
        /// </summary>
        public CommonRequestValidators(IDbConnectionFactory sqlServerConnectionFactory,
            IDbConnectionFactory sqliteConnectionFactory)
        {
            Assert.ArgumentNotNull(sqlServerConnectionFactory, nameof(sqlServerConnectionFactory));
            Assert.ArgumentNotNull(sqliteConnectionFactory, nameof(sqliteConnectionFactory));
            SqlServerConnectionFactory = sqlServerConnectionFactory;
            SqLiteConnectionFactory = sqliteConnectionFactory;
        }

        public IRequestValidator OptionShouldBeChosen()
        {
            return new OptionShouldBeChosenValidator();
        }

        /// <summary>
        /// The isRequired flag is passed to the validator unchanged, and the message is looked up
        /// through RequestText.Loc on each call.
        /// </summary>
        public IRequestValidator SqLiteConnectionString(bool isRequired)
        {
            return new SqLiteConnectionStringValidator(SqLiteConnectionFactory, isRequired,
                RequestText.Loc("Wizard_UserDataRequesting_Validators_SQLiteConnectionStringIsInvalid"));
        }

        public IRequestValidator SqlServerConnectionString(bool isRequired)
        {
            return new SqlConnectionStringValidator(SqlServerConnectionFactory, isRequired,
                RequestText.Loc("Wizard_UserDataRequesting_Validators_SqlServerConnectionStringIsInvalid"));
        }
    }
}
