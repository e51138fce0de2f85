/*
 * Exposes the additional parameter models for one non-null migration, whose items are never null,
 * together with an IsModified flag and a Save operation.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    using System.Collections.Generic;

    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

    public interface IAdditionalParametersManager
    {
        [NotNull]
        [ItemNotNull]
        IEnumerable<IAdditionalParameterModel> AdditionalParameters { get; }

        bool IsModified { get; }

        [NotNull]
        Migration Migration { get; }

        void Save();
    }
}
