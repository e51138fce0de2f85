/*
 * Declares a single asynchronous finalization step whose returned task is never null.
 */
namespace Sitecore.ExpressMigration.Wizard
{
    using System.Threading.Tasks;

    using Sitecore.ExpressMigration.Core.Diagnostics;

    public interface IWizardFinalizer
    {
        [NotNull]
        Task FinalizeAsync();
    }
}
