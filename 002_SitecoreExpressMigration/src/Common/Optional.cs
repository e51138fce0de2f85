/*
 * Wraps a value so callers can tell a missing result from a present one, using one shared empty
 * instance for each type argument.
 */
namespace Sitecore.ExpressMigration.Common
{
    public class Optional<T>
    {
        public static Optional<T> Empty { get; } = new Optional<T>(default(T));

        /// <summary>
        /// This compares references with Empty, so Optional.New(default(T)) still reports true,
        /// because only that shared instance counts as empty.
        /// </summary>
        public bool HasValue => this != Empty;

        public T Value { get; }

        public Optional(T value)
        {
            Value = value;
        }
    }

    public static class Optional
    {
        public static Optional<T> New<T>(T value) => new Optional<T>(value);
    }
}
