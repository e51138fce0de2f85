/*
 * Reports whether a parameter's selection has changed, by comparing the selection it started with
 * against the current value of its mutable flag.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    public static class AdditionalParameterModelEx
    {
        public static bool IsModified([NotNull] this IAdditionalParameterModel model)
        {
            return model.IsSelectedOriginal != model.IsSelectedMut.Value;
        }
    }
}
