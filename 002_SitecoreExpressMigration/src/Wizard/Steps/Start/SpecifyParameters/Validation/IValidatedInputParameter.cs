namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
    /// <summary>
    /// Exposes an input parameter that has a validation rule(s) to be applied on its value.
    /// </summary>
    public interface IValidatedInputParameter
    {
        /// <summary>
        /// Is the input's current value valid?
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Validates the parameter's value.
        /// </summary>
        void ValidateAndSetError();
    }
}
