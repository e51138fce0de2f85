/*
 * Wraps an integer entry index as a value-type key, with -1 reserved as the invalid marker.
 * Equality, operators, hashing and the string form all depend only on that index.
 */
using System;
using System.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
    [DebuggerDisplay("Ind: {EntryIndex}")]
    public struct StorageKey : IEquatable<StorageKey>
    {
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            // The type test runs before the unboxing cast, so a boxed value of any other type
            // gives false instead of throwing.
            return obj is StorageKey && Equals((StorageKey) obj);
        }

        public override int GetHashCode()
        {
            // Hashing only the index keeps equal keys in the same hash bucket.
            return EntryIndex.GetHashCode();
        }

        private const int InvalidEntryIndex = -1;
        public static StorageKey Invalid { get { return new StorageKey(InvalidEntryIndex); } }
        /// <summary>
        /// A default StorageKey has index 0, so it counts as valid; only -1 is invalid.
        /// </summary>
        public bool IsValid { get { return EntryIndex != InvalidEntryIndex; } }

        public StorageKey(int entryIndex) : this()
        {
            EntryIndex = entryIndex;
        }

        public int EntryIndex { get; }

        public static bool operator ==(StorageKey first, StorageKey second)
        {
            return first.EntryIndex == second.EntryIndex;
        }

        public static bool operator !=(StorageKey first, StorageKey second)
        {
            return !(first == second);
        }

        public bool Equals(StorageKey other)
        {
            return EntryIndex == other.EntryIndex;
        }

        /// <summary>
        ///     Returns string representation of EntryIndex.
        /// </summary>
        public override string ToString()
        {
            return EntryIndex.ToString();
        }
    }
}
