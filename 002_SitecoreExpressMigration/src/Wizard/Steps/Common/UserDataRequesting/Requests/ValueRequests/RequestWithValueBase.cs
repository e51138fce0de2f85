/*
 * The base for requests holding one editable value. It keeps the initial value, a mutable current
 * value that starts at it, and a caption whose text is localized in place. Its visitor hook
 * announces the object as a value request and as a localizable entity, then defers to
 * UserRequestBase.
 */
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests
{
  public abstract class RequestWithValueBase<TValue> :
    UserRequestBase,
    IRequestWithValue<TValue>,
    ILocalizableEntity
  {
    protected RequestWithValueBase(IRequestText caption, TValue initialValue)
    {
      Assert.ArgumentNotNull(caption, nameof(caption));

      this.CaptionText = caption;
      this.InitialValue = initialValue;
      this.ValueMut = MutableProperty.FromValue(initialValue);
    }

    public string Caption
    {
      get
        {
          // The text is read on every access, so the caption reflects the last localization.
          return CaptionText.GetText();
        }
    }

    public TValue InitialValue { get; }

    public MutableProperty<TValue> ValueMut { get; }

    /// <summary>
    /// Exposes the same property as read-only through the interface, so interface users see updates
    /// but cannot assign.
    /// </summary>
    IReadOnlyMutableProperty<TValue> IRequestWithValue<TValue>.ValueMut
    {
      get
        {
          return this.ValueMut;
        }
    }

    protected override void AcceptVisitor(
      IUserRequestVisitor visitor,
      IRequestVisitorScope scope)
    {
      visitor.VisitRequestWithValueBase(this);
      visitor.VisitRequestWithValue(this);
      visitor.VisitLocalizableEntity(this);

      base.AcceptVisitor(visitor, scope);
    }

    void ILocalizableEntity.Localize(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.CaptionText.Localize(localizationService);
    }

    private IRequestText CaptionText { get; }
  }
}
