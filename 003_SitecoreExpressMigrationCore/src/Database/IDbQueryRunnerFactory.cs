/*
 * Creates an IDbQueryRunner bound to one connection string, with connections obtained from the
 * supplied IDbConnectionFactory.
 */
namespace Sitecore.ExpressMigration.Core.Database
{
    public interface IDbQueryRunnerFactory
    {
        IDbQueryRunner CreateRunner(string connectionString, IDbConnectionFactory connectionFactory);
    }
}
