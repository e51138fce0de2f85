/*
 * Decides whether anything in a request tree differs from its initial value. It visits the tree
 * and raises one shared flag, which starts false on each call and is never lowered during a visit.
 * An is-modified override that answers true or false decides for its request and stops that
 * request being visited after its mixins. A null answer lets the value comparison run.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
    public class CheckIsModifiedVisitor
        : UserRequestVisitorBase, ICheckIsModifiedVisitor
    {
        private bool IsModified { get; set; }

        #region ICheckIsModifiedVisitor

        public bool GetIsModified(IUserDataRequest request)
        {
            Assert.ArgumentNotNull(request, nameof(request));

            // Reset here because the same visitor instance keeps the flag between calls.
            IsModified = false;
            request.AcceptVisitor(this);

            return IsModified;
        }

        #endregion

        #region IUserRequestVisitor

        public override void VisitIsModifiedOverrideMixin(IRequestIsModifiedOverrideMixin mixin)
        {
            base.VisitIsModifiedOverrideMixin(mixin);

            var isModified = mixin.GetIsModified();
            if (!isModified.HasValue)
            {
                return;
            }

            SetFlagIfModified(isModified.Value);
            CurrentScopeAsserted.VisitRequestAfterMixins = false;
        }

        public override void VisitRequestWithValue<TValue>(IRequestWithValue<TValue> request)
        {
            base.VisitRequestWithValue(request);

            SetFlagIfModified(request.IsModified());
        }

        #endregion

        private void SetFlagIfModified(bool isModified)
        {
            if (isModified)
            {
                IsModified = true;
            }
        }

    }
}
