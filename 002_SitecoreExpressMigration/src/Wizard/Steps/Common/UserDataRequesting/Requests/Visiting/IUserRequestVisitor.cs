using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	/// <summary>
	/// <para>
	/// Visitor for <see cref="IUserDataRequest"/> hierarchies.
	/// </para>
	/// <para>
	/// Through handling of different method arguments visitor visits:
	/// </para>
	/// <list type="bullet">
	/// <item>
	/// <description><see cref="IUserDataRequest"/></description>
	/// </item>
	/// <item>
	/// <description><see cref="IRequestMixinSource"/></description>
	/// </item>
	/// <item>
	/// <description><see cref="ILocalizableEntity"/></description>
	/// </item>
	/// </list>
	/// <para>
	/// Interfaces items there are not implicitly specified as method args are visited through
	/// <see cref="VisitRequest"/> method in case that interfaces are derived from <see cref="IUserDataRequest"/>.
	/// To see full abilities of the router please see corresponding value types there are derived from <see cref="IUserDataRequest"/>.
	/// </para>
	/// </summary>
	public interface IUserRequestVisitor
	{
		/// <summary>
		/// Changes visitor's scope. Items below this call will be routed according to new scope.
		/// All changes on the scope will be reverted to the "upper" values on scope release (see <see cref="IRequestVisitorScope.Dispose"/>).
		/// </summary>
		/// <returns>Regression scope object.</returns>
		/// <remarks>
		/// Usage of "using" block as follows is the expected way perform scope changes in visitor:
		/// <code language="c#">
		/// using( var scope = visitor.EnterScope() ) {
		/// 	scope.VisitInnerRequests = false;
		/// }
		/// </code>
		/// </remarks>
		IRequestVisitorScope EnterScope();

		/// <summary>
		/// Visits <see cref="BoolRequest"/>.
		/// </summary>
		/// <param name="request"></param>
		void VisitBoolRequest( BoolRequest request );

		/// <summary>
		/// Visits <see cref="IChildrenRequestsDisabler"/>.
		/// </summary>
		/// <param name="disabler"></param>
		void VisitChildrenRequestsDisabler( IChildrenRequestsDisabler disabler );

		/// <summary>
		/// Visits <see cref="IGroup"/>.
		/// </summary>
		/// <param name="group"></param>
		void VisitGroup( IGroup group );

		/// <summary>
		/// Visits <see cref="GroupWithLabel"/>.
		/// </summary>
		/// <param name="group"></param>
		void VisitGroupWithLabel( GroupWithLabel group );

		/// <summary>
		/// Visits <see cref="IRequestIsModifiedOverrideMixin"/>.
		/// </summary>
		/// <param name="mixin"></param>
		void VisitIsModifiedOverrideMixin( IRequestIsModifiedOverrideMixin mixin );

		/// <summary>
		/// Visits <see cref="LabelBlock"/>.
		/// </summary>
		/// <param name="label"></param>
		void VisitLabelBlock( LabelBlock label );

		/// <summary>
		/// Visits <see cref="ILocalizableEntity"/>.
		/// </summary>
		/// <param name="entity"></param>
		void VisitLocalizableEntity( ILocalizableEntity entity );

		/// <summary>
		/// Visits <see cref="ILoggerConsumer"/>.
		/// </summary>
		/// <param name="consumer"></param>
		void VisitLoggerConsumer( ILoggerConsumer consumer );

		/// <summary>
		/// Visits <see cref="IRequestMixinSource"/>.
		/// </summary>
		/// <param name="source"></param>
		void VisitMixinSource( IRequestMixinSource source );

		/// <summary>
		/// Visits <see cref="OptionRequest{TOption}"/> of <c>TOption</c>.
		/// </summary>
		/// <typeparam name="TOption">The type of the option enum.</typeparam>
		/// <param name="request">The option request.</param>
		void VisitOptionRequest<TOption>( OptionRequest<TOption> request );

		/// <summary>
		/// Visits <see cref="IRequestPreSaveConfirmationMixin"/>.
		/// </summary>
		/// <param name="mixin"></param>
		void VisitPreSaveConfirmationMixin( IRequestPreSaveConfirmationMixin mixin );

		/// <summary>
		/// Visits <see cref="IUserDataRequest"/>.
		/// </summary>
		/// <param name="request"></param>
		void VisitRequest( IUserDataRequest request );

		/// <summary>
		/// Visits <see cref="IRequestWithValue{TValue}"/> of <c>TValue</c>.
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="request">The request.</param>
		void VisitRequestWithValue<TValue>( IRequestWithValue<TValue> request );

		/// <summary>
		/// Visits <see cref="RequestWithValueBase{TValue}"/> of <c>TValue</c>.
		/// </summary>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="request">The request.</param>
		void VisitRequestWithValueBase<TValue>( RequestWithValueBase<TValue> request );

		/// <summary>
		/// Visits <see cref="IRequestSaveActionMixin"/>.
		/// </summary>
		/// <param name="mixin"></param>
		void VisitSaveActionMixin( IRequestSaveActionMixin mixin );

		/// <summary>
		/// Visits <see cref="StringRequest"/>.
		/// </summary>
		/// <param name="request"></param>
		void VisitStringRequest( StringRequest request );

		/// <summary>
		/// Visits <see cref="ToggleGroupWithLabel"/>.
		/// </summary>
		/// <param name="group"></param>
		void VisitToggleGroupWithLabel( ToggleGroupWithLabel group );

		/// <summary>
		/// Visits <see cref="UserControlBlock"/>.
		/// </summary>
		/// <param name="block"></param>
		void VisitUserControlBlock( UserControlBlock block );

		/// <summary>
		/// Visits <see cref="IRequestValidationMixin"/>.
		/// </summary>
		/// <param name="mixin"></param>
		void VisitValidationMixin( IRequestValidationMixin mixin );

		/// <summary>
		/// Visits <see cref="VirtualGroup"/>.
		/// </summary>
		/// <param name="group"></param>
		void VisitVirtualGroup( VirtualGroup group );
	}
}
