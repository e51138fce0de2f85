/*
 * Content wrapper that keeps WPF validation state in step with the validation mixin of the request
 * in its DataContext. The constructor gives it its own BindingGroup with
 * ReadErrorFromValidationMixinRule. On each DataContext change it drops the old subscriptions and
 * subscribes to the new mixin's CurrentError. Every error change then re-validates the group and
 * updates HasError. A validation also runs at once, so the displayed state matches the new
 * context.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using ReactiveUI;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.UI
{
    [ExcludeFromCodeCoverage]
    public class ValidationWrapper : ContentControl
    {
        #region Dependency props
        public static readonly DependencyProperty ApplyGroupBoxMarginFixProperty = DependencyProperty.Register(
            "ApplyGroupBoxMarginFix", typeof(bool), typeof(ValidationWrapper),
            new PropertyMetadata(false));

        /// <summary>
        /// True while the mixin's current error is non-null; it is updated only from the error
        /// subscription.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register("HasError", typeof(bool), typeof(ValidationWrapper), new PropertyMetadata(false));

        public bool ApplyGroupBoxMarginFix
        {
            get { return this.GetValueSafe<bool>(ApplyGroupBoxMarginFixProperty); }
            set { this.SetValue(ApplyGroupBoxMarginFixProperty, value); }
        }

        public bool HasError
        {
            get { return this.GetValueSafe<bool>(HasErrorProperty); }
            set { this.SetValue(HasErrorProperty, value); }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds both subscriptions for the current DataContext; they are disposed when the context
        /// changes.
        /// </summary>
        private IDisposable PreviousDataContextSubscription { get; set; }
        #endregion

        #region Constructors
        static ValidationWrapper()
        {
            FocusableProperty.OverrideMetadata(typeof(ValidationWrapper), new FrameworkPropertyMetadata(false));
        }

        public ValidationWrapper()
        {
            this.BindingGroup = new BindingGroup();
            this.BindingGroup.ValidationRules.Add(new ReadErrorFromValidationMixinRule());

            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Disposed first, so errors from the previous request stop updating this wrapper.
            this.PreviousDataContextSubscription?.Dispose();

            var validationMixin = GetValidationMixin(args.NewValue);

            // Observed on the UI scheduler because the BindingGroup and the HasError dependency
            // property must be touched on the UI thread.
            var error = validationMixin?.CurrentError.ObserveOn(RxApp.MainThreadScheduler);
            if (error != null)
            {
                var etvSubscription = error.Subscribe(_ => this.ReValidate());
                // A second subscription to the same observable; a null error clears HasError.
                var markSubscription = error.Subscribe(v => this.HasError = v != null);
                this.PreviousDataContextSubscription =
                    new CompositeDisposable(etvSubscription, markSubscription);
            }

            // This runs even when the new context has no mixin. The rule then reports valid and
            // clears any error shown for the old context.
            this.ReValidate();
        }
        #endregion

        #region Methods
        private static IRequestValidationMixin GetValidationMixin(object requestCandidate)
        {
            var request = requestCandidate as IUserDataRequest;
            if (request == null)
            {
                return null;
            }

            return request.GetExistingMixin<IRequestValidationMixin>();
        }

        private void ReValidate()
        {
            // Runs the group's rules without pushing any bound values back to their sources.
            this.BindingGroup.ValidateWithoutUpdate();
        }
        #endregion
    }
}
