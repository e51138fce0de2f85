/*
 * Control that shows one root user-data request. When its template is applied, it finds the
 * PART_RootRequestHolder presenter and gives it DataRequest as a one-item sequence.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.UI
{
    [ExcludeFromCodeCoverage]
    [TemplatePart(Name = PART_ROOT_REQUEST_HOLDER)]
    public partial class UserDataRequestControl : Control
    {
        #region Consts
        private const string PART_ROOT_REQUEST_HOLDER = "PART_RootRequestHolder";
        #endregion

        #region Properties
        /// <summary>
        /// No change callback is registered, so setting DataRequest after the template is applied
        /// does not refresh the presenter.
        /// </summary>
        public static readonly DependencyProperty DataRequestProperty =
            DependencyProperty.Register("DataRequest", typeof(IUserDataRequest), typeof(UserDataRequestControl), new PropertyMetadata(null));

        public IUserDataRequest DataRequest
        {
            get { return (IUserDataRequest) GetValue(DataRequestProperty); }
            set { SetValue(DataRequestProperty, value); }
        }
        #endregion
        #region Constructors
        public UserDataRequestControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A part of another type makes this cast throw; a missing part gives null, which the
            // assertion rejects.
            var rootRequestHolder = (UserDataRequestPresenter) GetTemplateChild(PART_ROOT_REQUEST_HOLDER);
            Assert.IsNotNull(rootRequestHolder, $"Unable to find template part: {PART_ROOT_REQUEST_HOLDER}");

            // A null DataRequest sets ItemsSource to null, so nothing is shown.
            rootRequestHolder.ItemsSource = this.DataRequest?.ToEnumerable();
        }
        #endregion
    }
}
