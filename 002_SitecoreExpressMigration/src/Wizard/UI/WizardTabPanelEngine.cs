/*
 * Keeps a wizard's tab captions in line with its step collection and active step. One list holds a
 * caption for each distinct group key, with the title taken from the group manager. The other list
 * holds captions only for the steps in the active step's group. Selection shows through each
 * caption's IsSelectedMut flag. Any change to the step collection rebuilds the group list and
 * forces the step list to be rebuilt.
 */
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Sitecore.ExpressMigration.Wizard.UI
{
  public class WizardTabPanelEngine
  {
    /// <summary>
    /// Captions for the active group's steps; each InternalKey is the step object itself.
    /// </summary>
    private readonly MutableProperty<List<WizardTabCaption>> currentGroupStepsMut;
    /// <summary>
    /// One caption per group; each InternalKey is the group key string, which SetNewActiveGroup
    /// casts back.
    /// </summary>
    private readonly MutableProperty<List<WizardTabCaption>> groupsMut;

    public IWizardStepBasic ActiveWizardStep { get; private set; }

    public IReadOnlyMutableProperty<List<WizardTabCaption>> CurrentGroupStepsMut => currentGroupStepsMut;
    public IReadOnlyMutableProperty<List<WizardTabCaption>> GroupsMut => groupsMut;

    private IWizardGroupManager GroupManager { get; }

    private ObservableCollection<IWizardStepBasic> WizardSteps { get; }

    public WizardTabPanelEngine([NotNull] ObservableCollection<IWizardStepBasic> allWizardSteps, [NotNull] IWizardGroupManager groupManager)
    {
      Assert.ArgumentNotNull(allWizardSteps, nameof(allWizardSteps));
      Assert.ArgumentNotNull(groupManager, nameof(groupManager));

      WizardSteps = allWizardSteps;
      GroupManager = groupManager;

      groupsMut = MutableProperty.FromValue(new List<WizardTabCaption>());
      currentGroupStepsMut = MutableProperty.FromValue(new List<WizardTabCaption>());
      ReInitializeAllGroups();

      WizardSteps.CollectionChanged += OnWizardStepsChanged;
    }

    /// <summary>
    /// A null step is allowed and clears the selection; a non-null step must belong to the step
    /// collection.
    /// </summary>
    public virtual void SetNewActiveStep(IWizardStepBasic newStep)
    {
      if (newStep != null)
      {
        Assert.IsTrue(WizardSteps.Contains(newStep), x => $"Panel engine doesn't contain step with key: {x}", newStep.StepKey);
      }

      SetNewActiveStepImpl(newStep, forceUpdate: false);
    }

    /// <summary>
    /// The group list now holds fresh, unselected captions, so the update is forced even when the
    /// active step is unchanged. A removed active step is set to null first.
    /// </summary>
    protected virtual void OnWizardStepsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ReInitializeAllGroups();

      if (ActiveWizardStep != null && !WizardSteps.Contains(ActiveWizardStep))
      {
        ActiveWizardStep = null;
      }

      SetNewActiveStepImpl(ActiveWizardStep, forceUpdate: true);
    }

    protected virtual void SetNewActiveGroup(string groupKey)
    {
      foreach (var singleGroup in GroupsMut.Value)
      {
        string singleGroupKey = (string)singleGroup.InternalKey;
        singleGroup.IsSelectedMut.Value = singleGroupKey.EqualsOrdinalIgnoreCase(groupKey);
      }
    }

    /// <summary>
    /// Example: steps A and B are in group g1 and C is in g2. Moving from A to B keeps the group,
    /// so only the existing captions' flags change. Moving from A to C selects g2 and rebuilds the
    /// step list as [C]. A null step gives an empty list.
    /// </summary>
    protected virtual void SetNewActiveStepImpl([CanBeNull] IWizardStepBasic newStep, bool forceUpdate)
    {
      if (!forceUpdate && ActiveWizardStep == newStep)
      {
        return;
      }

      string oldGroupKey = ActiveWizardStep?.GroupKey;
      string newGroupKey = newStep?.GroupKey;

      // It makes no sense to update all controls if we can just update selected state of the controls
      if (!String.Equals(oldGroupKey, newGroupKey, StringComparison.OrdinalIgnoreCase) || forceUpdate)
      {
        SetNewActiveGroup(newGroupKey);

        var newGroupSteps = new List<WizardTabCaption>();
        if (newGroupKey != null)
        {
          var targetSteps = WizardSteps.Where(step => step.GroupKey.EqualsOrdinalIgnoreCase(newGroupKey));
          foreach (var stepGroup in targetSteps)
          {
            var caption = new WizardTabCaption(stepGroup.Caption) { InternalKey = stepGroup };
            caption.IsSelectedMut.Value = stepGroup == newStep;

            newGroupSteps.Add(caption);
          }

          // A non-null key here comes from a step in the collection, so at least one caption must
          // have been built.
          Assert.IsTrue(newGroupSteps.Count > 0, $"At least one step should be under the {newGroupKey} group.");
       }

        currentGroupStepsMut.Value = newGroupSteps;
      }
      // Let's just update selected states of each group and to reflect newStep
      else
      {
        // Let's just update selected states of each group and to reflect newStep
        foreach (var singleGroup in CurrentGroupStepsMut.Value)
        {
          var groupStep = (IWizardStepBasic)singleGroup.InternalKey;
          singleGroup.IsSelectedMut.Value = groupStep == newStep;
        }
      }

      ActiveWizardStep = newStep;
    }

    private void ReInitializeAllGroups()
    {
      var orderedCollectionOfKeys = WizardSteps.Select(x => x.GroupKey).Distinct();
      var collectionOfGroups = new List<WizardTabCaption>();

      foreach (string singleGroupKey in orderedCollectionOfKeys)
      {
        string caption = GroupManager.GetTitleByKey(singleGroupKey);
        collectionOfGroups.Add(new WizardTabCaption(caption) { InternalKey = singleGroupKey });
      }

      groupsMut.Value = collectionOfGroups;
    }
  }
}
