namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool
{
	/// <summary>
	/// Stores strings once and hands out references, so repeated titles share one instance.
	/// </summary>
	public interface IStringInternPool
	{
		/// <summary>
		/// Gets the specified instance through its reference.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <returns></returns>
		string Get( StringInternPoolReference reference );

		/// <summary>
		/// Puts the specified instance to the pool.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		StringInternPoolReference Put( string value );
	}
}
