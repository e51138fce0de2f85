/*
 * ItemsControl for request items; it cannot take focus itself and chooses item templates with
 * OptionRequestSelector.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.UI
{
    [ExcludeFromCodeCoverage]
    public class UserDataRequestPresenter : ItemsControl
    {
        #region Constructors
        static UserDataRequestPresenter()
        {
            // Focus passes to the request editors inside, not to the presenter.
            FocusableProperty.OverrideMetadata(typeof(UserDataRequestPresenter), new FrameworkPropertyMetadata(false));
        }

        public UserDataRequestPresenter()
        {
            this.ItemTemplateSelector = new OptionRequestSelector();
        }
        #endregion
    }
}
