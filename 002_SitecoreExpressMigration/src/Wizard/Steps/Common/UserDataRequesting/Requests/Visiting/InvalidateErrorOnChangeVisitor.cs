/*
 * Wires each validation mixin in a request tree so its error is cleared when something related
 * changes. For each validation mixin it gathers the mixin's request with the requests beneath it
 * and all its ancestors. From each of these it collects change streams for read-only, visibility
 * and, on value requests, the value. These streams are merged into one subscription that resets
 * the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
    public class InvalidateErrorOnChangeVisitor :
        UserRequestVisitorBase,
        IInvalidateErrorOnChangeVisitor
    {
        /// <summary>
        /// Both helper visitors are reused, and each clears its list at the start of a call, so a
        /// returned list holds only the latest call's results.
        /// </summary>
        private CollectChildRequestsVisitor SelfAndChildrenCollector { get; } = new CollectChildRequestsVisitor();
        private CollectChangeSourcesForRequestVisitor ChangeSourceCollector { get; } = 
            new CollectChangeSourcesForRequestVisitor();

        #region IInvalidateErrorOnChangeVisitor

        public void SetupGraph(IUserDataRequest request)
        {
            Assert.ArgumentNotNull(request, nameof(request));

            request.AcceptVisitor(this);
        }

        #endregion

        #region IUserRequestVisitor

        public override void VisitValidationMixin(IRequestValidationMixin mixin)
        {
            base.VisitValidationMixin(mixin);

            // Example: for a field inside group G inside group R, the set is the field and its
            // inner requests, then G, then R, so hiding R also clears the field's error.
            var changeEvents = CollectHierarchyRequests(mixin.Request)
                .SelectMany(r => this.ChangeSourceCollector.GetChangeSources(r));

            // Subscribe enumerates the lazy sequence right away, so the shared lists are read
            // before the next validation mixin reuses them.
            changeEvents.Merge().Subscribe(_ => mixin.ResetError());
        }

        #endregion

        private IEnumerable<IUserDataRequest> CollectHierarchyRequests(IUserDataRequest request)
        {
            foreach (var child in this.SelfAndChildrenCollector.Collect(request))
            {
                yield return child;
            }

            // Ancestors are followed until ParentRequest is null; the request itself already came
            // from the collector, so it is not repeated.
            var parent = request.ParentRequest;
            while (parent != null)
            {
                yield return parent;
                parent = parent.ParentRequest;
            }
        }

        private class CollectChangeSourcesForRequestVisitor : UserRequestVisitorBase
        {
            private List<IObservable<Unit>> ChangeSources { get; } = new List<IObservable<Unit>>();

            /// <summary>
            /// Visits only the given request, with inner requests and mixins turned off, so each
            /// request in the hierarchy adds just its own streams.
            /// </summary>
            public IReadOnlyList<IObservable<Unit>> GetChangeSources(IUserDataRequest request)
            {
                ChangeSources.Clear();
                request.AcceptVisitor(this);
                return ChangeSources;
            }

            public override void VisitRequest(IUserDataRequest request)
            {
                base.VisitRequest(request);

                // Values are mapped to Unit because only the fact of a change matters to the
                // reset.
                ChangeSources.Add(
                    request.Behavior.IsReadOnlyMut.Select(_ => Unit.Default));

                ChangeSources.Add(
                    request.Behavior.VisibilityMut.Select(_ => Unit.Default));
            }

            public override void VisitRequestWithValue<TValue>(IRequestWithValue<TValue> request)
            {
                base.VisitRequestWithValue(request);

                ChangeSources.Add(request.ValueMut.Select(_ => Unit.Default));
            }

            protected override bool ShouldVisitInnerRequests() => false;

            protected override bool ShouldVisitMixins() => false;
        }

        private class CollectChildRequestsVisitor : UserRequestVisitorBase
        {
            private List<IUserDataRequest> Result { get; } = new List<IUserDataRequest>();

            /// <summary>
            /// The starting request is included, because VisitRequest runs for it as well as for
            /// the inner requests the base visitor walks into.
            /// </summary>
            public IEnumerable<IUserDataRequest> Collect(IUserDataRequest current)
            {
                this.Result.Clear();
                current.AcceptVisitor(this);
                return this.Result;
            }

            public override void VisitRequest(IUserDataRequest request)
            {
                base.VisitRequest(request);

                this.Result.Add(request);
            }

            protected override bool ShouldVisitMixins() => false;
        }
    }
}
