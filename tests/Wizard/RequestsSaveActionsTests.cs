/*
 * Checks that TriggerSaveActionsVisitor runs save actions queue by queue over a whole request
 * tree, and that a saved value is read at save time rather than when the action was registered.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;
using Xunit;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  public class RequestsSaveActionsTests
  {
    [Fact]
    public void TriggerSaveActions_RunsQueueByQueueOverTheTree_AndSavesTheValueAtSaveTime()
    {
      var log = new List<string>();
      var leaf = new RequestsFakeRequest<string>("old");
      leaf.SaveValueTo(value => log.Add("leaf value " + value));
      leaf.OnSave(RequestSaveActionQueue.BeforeNormal, _ => log.Add("leaf before"));
      var root = new RequestsFakeRequest<bool>(true, leaf)
        .OnSave(_ => log.Add("root normal"))
        .OnSave(RequestSaveActionQueue.AfterNormal, _ => log.Add("root after"));
      // The value changes after SaveValueTo was set up, so the log must show new.
      leaf.ValueMut.Value = "new";

      new TriggerSaveActionsVisitor().TriggerSaveForAllRequests(root);

      // The leaf's BeforeNormal action runs before any Normal action. Within Normal, the root's
      // own action comes before the leaf's value, following the mixins-before-children walk, and
      // AfterNormal comes last.
      Assert.Equal(new[] { "leaf before", "root normal", "leaf value new", "root after" }, log);
    }
  }
}
