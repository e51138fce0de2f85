using System;
using System.IO.Compression;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	/// <summary>
	/// Scope changes apply to visits made while the scope is open, and disposing it restores the
	/// parent scope's values.
	/// </summary>
	public interface IRequestVisitorScope : IDisposable
	{
		/// <summary>
		/// Gets the parent scope.
		/// </summary>
		/// <value>The parent scope.</value>
		IRequestVisitorScope ParentScope { get; }

		/// <summary>
		/// Gets or sets a value indicating whether visitor should visit inner requests.
		/// </summary>
		/// <value>
		///   <c>true</c> if visit inner requests; otherwise, <c>false</c>.
		/// </value>
		bool VisitInnerRequests { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether visitor should visit mixins.
		/// </summary>
		/// <value>
		///   <c>true</c> if visit mixins; otherwise, <c>false</c>.
		/// </value>
		bool VisitMixins { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether visitor should visit user request after visiting mixins assuming
		/// that request implements mixin itself (<see cref="IRequestMixinSource"/>).
		/// This setting has effect only when <see cref="VisitMixins"/> is <c>true</c>.
		/// </summary>
		/// <value>
		///   <c>true</c> if visit request after mixins; otherwise, <c>false</c>.
		/// </value>
		bool VisitRequestAfterMixins { get; set; }
	}
}
