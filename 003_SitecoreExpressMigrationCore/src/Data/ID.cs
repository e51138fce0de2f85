/*
 * Wraps a Guid as an immutable identity value whose equality, ordering and hash depend only on
 * that Guid. Both Equals methods and != route through the == operator, which handles
 * same-reference and null cases first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.ExpressMigration.Core.Data
{
  /// <summary>
  /// Represents the ID of a database entity. Empty ID is defined as 00000000-0000-0000-0000-000000000000.
  /// </summary>
  [DebuggerDisplay("{Guid}")]
  [TypeConverter(typeof(IDConverter))]
  public class ID : IEquatable<ID>, IComparable<ID>
  {
      public Guid Guid { get; }
      public ID(Guid guid)
      {
          Guid = guid;
      }
      /// <summary>
      /// Invalid or null text makes the Guid constructor throw; TryParse avoids the exception.
      /// </summary>
      public ID(string guid) : this(new Guid(guid))
      {
      }

      public static ID NewId()
      {
          return new ID(Guid.NewGuid());
      }
 
      public static bool TryParse(string value, out ID result)
      {
          Guid guid;
          if (Guid.TryParse(value, out guid))
          {
              result = new ID(guid);
              return true;
          }
          // On failure the result is null, not Empty.
          result = null;
          return false;
      }

      public int CompareTo(ID other)
      {
          if (other is null)
          {
              // A null ID sorts before every ID.
              return 1;
          }
          return Guid.CompareTo(other.Guid);
      }

      public bool Equals(ID other)
      {
          if (other == (ID)null)
          {
              return false;
          }
          return this == other;
      }

      public override bool Equals(object obj)
      {
          ID other = obj as ID;
          return other != null && other == this;
      }

      public override int GetHashCode()
      {
          return Guid.GetHashCode();
      }

      public override string ToString()
      {
          // The "B" format wraps the value in braces, for example
          // {00000000-0000-0000-0000-000000000000}.
          return Guid.ToString("B");
      }

      public static bool operator == (ID id1, ID id2)
      {
          // This also makes two null IDs equal.
          if (ReferenceEquals(id1, id2))
          {
              return true;
          }
          if (id1 is null || id2 is null)
          {
              return false;
          }
          return id1.Guid == id2.Guid;
      }

      public static explicit operator ID(Guid guid)
      {
          return new ID(guid);
      }

      public static bool operator != (ID id1, ID id2)
      {
          return !(id1 == id2);
      }

      /// <summary>
      /// Other instances can hold Guid.Empty too, so test emptiness with == rather than by
      /// reference.
      /// </summary>
      public static ID Empty { get; } = new ID(Guid.Empty);
  }
}
