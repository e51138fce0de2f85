/*
 * Group with a text label taken from an IRequestText; Label calls GetText on every read, so it
 * shows whatever Localize last applied to the source. Visitors see it as a labeled group and as a
 * localizable entity before the base group visits and its children.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups
{
  public class GroupWithLabel : GroupBase, ILocalizableEntity
  {
    public GroupWithLabel(IRequestText labelSource)
    {
      Assert.ArgumentNotNull(labelSource, nameof(labelSource));
      LabelSource = labelSource;
    }

    public string Label => LabelSource.GetText();

    private IRequestText LabelSource { get; }

    protected override void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitGroupWithLabel(this);
      visitor.VisitLocalizableEntity(this);
      base.AcceptVisitor(visitor, scope);
    }

    void ILocalizableEntity.Localize(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      LabelSource.Localize(localizationService);
    }
  }
}
