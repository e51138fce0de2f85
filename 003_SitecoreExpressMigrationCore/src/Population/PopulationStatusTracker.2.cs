namespace Sitecore.ExpressMigration.Core.Population
{
}
