/*
 * Checks RepopulationBehaviorConfigurator over a fake request and an in-memory population state.
 * For a migration whose population is done, it adds a save action that sets RePopulationRequired
 * only when the request reports a change, and a confirmation whose message exists only then. For a
 * migration not yet populated, it adds no mixin at all. The visitor factory fixes the answer to
 * whether the request was modified.
 */
using System;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Population.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;
using Xunit;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  public class RepopulationBehaviorConfiguratorTests
  {
    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void PopulatedMigration_SaveSetsRePopulationRequiredOnlyWhenModified(bool isModified, bool expected)
    {
      // Done marks a migration that has already been populated, which is the case where the
      // re-population behavior applies.
      var state = CreateState(PopulationState.Done);
      var request = new RequestsFakeRequest<string>("value");

      new RepopulationBehaviorConfigurator(new FakeVisitorFactory(isModified)).SetupRePopulationBehavior(request, state);
      // Only the AfterNormal queue runs, so the configurator must have put its action there.
      // GetExistingMixin returns null when a mixin is absent, so both mixins must exist even when
      // nothing changed.
      request.GetExistingMixin<IRequestSaveActionMixin>().RunSaveActions(RequestSaveActionQueue.AfterNormal);

      Assert.Equal(expected, state.RePopulationRequired);
      // The confirmation's message is null when nothing changed, so comparing against isModified
      // covers both theory rows.
      Assert.Equal(isModified, request.GetExistingMixin<IRequestPreSaveConfirmationMixin>().Confirmations[0].GetConfirmationMessage(request) != null);
    }

    [Fact]
    public void NotYetPopulatedMigration_GetsNoRepopulationBehavior()
    {
      var request = new RequestsFakeRequest<string>("value");

      new RepopulationBehaviorConfigurator(new FakeVisitorFactory(true)).SetupRePopulationBehavior(request, CreateState(PopulationState.None));

      // Mixins stays empty only if nothing called GetOrAddMixin on the request.
      Assert.Empty(request.Mixins);
    }

    private static InMemoryPopulationPersistentStateManager CreateState(PopulationState populationState)
    {
      // Apart from the population state, the migration is an empty entity.
      var migration = Migration.CreateEmptyEntity();
      migration.PopulationStatus.State = populationState;
      return new InMemoryPopulationPersistentStateManager(migration);
    }

    /// <summary>
    /// This class is its own check-is-modified visitor and gives the fixed flag for every request.
    /// Asking it for any other visitor throws, so the configurator may use only this one.
    /// </summary>
    private class FakeVisitorFactory : IRequestVisitorFactory, ICheckIsModifiedVisitor
    {
      private readonly bool isModified;

      public FakeVisitorFactory(bool isModified)
      {
        this.isModified = isModified;
      }

      public bool GetIsModified(IUserDataRequest request) => this.isModified;

      public ICheckIsModifiedVisitor GetCheckIsModifiedVisitor() => this;

      public IInvalidateErrorOnChangeVisitor GetInvalidateErrorOnChangeVisitor() => throw new NotSupportedException();

      public ILocalizeVisitor GetLocalizeVisitor() => throw new NotSupportedException();

      public IPopulateLoggerVisitor GetPopulateLoggerVisitor() => throw new NotSupportedException();

      public IRunPreSaveConfirmationsVisitor GetRunPreSaveConfirmationsVisitor() => throw new NotSupportedException();

      public IRunValidationVisitor GetRunValidationVisitor() => throw new NotSupportedException();

      public ITriggerSaveActionsVisitor GetTriggerSaveActionsVisitor() => throw new NotSupportedException();
    }
  }
}
