/*
 * Describes one selectable extra parameter: its display text, its key in the migration, its
 * selection at load time and a mutable current selection.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    using Sitecore.ExpressMigration.Common;

    public interface IAdditionalParameterModel
    {
        [NotNull]
        MutableProperty<bool> IsSelectedMut { get; }

        bool IsSelectedOriginal { get; }

        [NotNull]
        string MigrationKey { get; }

        [NotNull]
        string Text { get; }
    }
}
