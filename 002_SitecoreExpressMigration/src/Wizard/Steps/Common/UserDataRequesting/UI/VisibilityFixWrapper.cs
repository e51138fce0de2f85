/*
 * Wrapper whose VisibilityFixed property drives its own Visibility. After each change it
 * invalidates measure on each visual ancestor up to, but not including, the nearest
 * UserDataRequestControl, so the enclosing layout is measured again. The default value is Visible.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.UI
{
    [ExcludeFromCodeCoverage]
    public class VisibilityFixWrapper : ContentControl
    {
        #region Properties
        public static readonly DependencyProperty VisibilityFixedProperty =
            DependencyProperty.Register(nameof(VisibilityFixed),
                typeof(Visibility), typeof(VisibilityFixWrapper),
                new PropertyMetadata(Visibility.Visible, OnVisibilityFixChanged));

        public Visibility VisibilityFixed
        {
            get { return this.GetValueSafe<Visibility>(VisibilityFixedProperty); }
            set { this.SetValue(VisibilityFixedProperty, value); }
        }
        #endregion

        #region Constructors
        static VisibilityFixWrapper()
        {
            // The wrapper cannot take focus itself, so focus goes to its content.
            FocusableProperty.OverrideMetadata(typeof(VisibilityFixWrapper), new FrameworkPropertyMetadata(false));
        }
        #endregion

        #region Methods
        private static UIElement GetParent(UIElement child)
        {
            // A parent that is not a UIElement gives null, which ends the walk.
            return VisualTreeHelper.GetParent(child) as UIElement;
        }

        private static void OnVisibilityFixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Assert.ArgumentNotNull(d, nameof(d));

            ((VisibilityFixWrapper)d).OnVisibilityFixChanged((Visibility) e.NewValue);
        }

        private void OnVisibilityFixChanged(Visibility newValue)
        {
            // Set first, so ancestors re-measure with the new visibility.
            this.Visibility = newValue;

            UIElement child = GetParent(this);
            
            // Walk up the visual tree to the request control to invalidate measures.
            while (child != null && child.GetType() != typeof(UserDataRequestControl))
            {
                // The stop test is an exact type match, so a subclass of UserDataRequestControl
                // does not stop it. Without such an ancestor, the walk goes on to the root.
                child.InvalidateMeasure();
                child = GetParent(child);
            }
        }
        #endregion
    }
}
