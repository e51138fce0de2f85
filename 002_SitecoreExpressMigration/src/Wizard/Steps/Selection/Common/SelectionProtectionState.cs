/*
 * Pairs a SelectionProtection level with an optional explanation and compares instances by both
 * values, with one shared instance for each of the three levels.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common
{
    public class SelectionProtectionState : System.IEquatable<SelectionProtectionState>
    {
        /// <summary>
        /// The shared instances have a null Explanation, so a state built from the same level
        /// without an explanation equals them.
        /// </summary>
        public static readonly SelectionProtectionState NoAccess = new SelectionProtectionState(SelectionProtection.NoAccess);

        public static readonly SelectionProtectionState Readonly = new SelectionProtectionState(SelectionProtection.Readonly);

        public static readonly SelectionProtectionState ReadWrite = new SelectionProtectionState(SelectionProtection.ReadWrite);

        public string Explanation { get; }

        public bool IsNoAccess => State == SelectionProtection.NoAccess;

        public bool IsReadonly => State == SelectionProtection.Readonly;

        public bool IsReadWrite => State == SelectionProtection.ReadWrite;

        public SelectionProtection State { get; }

        public SelectionProtectionState(SelectionProtection state, string explanation = null)
        {
            this.State = state;
            this.Explanation = explanation;
        }

        public override bool Equals(object other)
        {
            // An argument of any other type becomes null through the as cast and compares unequal.
            return this.Equals(other as SelectionProtectionState);
        }

        public bool Equals(SelectionProtectionState other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Explanations compare ordinally and two nulls match, so Readonly with "x" differs
            // from Readonly with null.
            return this.State == other.State && string.Equals(this.Explanation, other.Explanation);
        }

        public override int GetHashCode()
        {
            // Only State is hashed; equal objects share State, so hashes stay consistent.
            return this.State.GetHashCode();
        }
    }
}
