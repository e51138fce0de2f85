/*
 * Stores strings by copying their characters into large char arrays and returning a chunk index,
 * offset and length; Get builds a new string from that span. Writes go only to the last chunk, and
 * a full chunk is followed by a fresh one, so stored characters are never moved and earlier
 * references keep pointing at the same text.
 */
using System;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool
{
  public class CharArrayBasedStringInternPool : IStringInternPool
  {
    private List<char[]> Chunks { get; }

    private int ChunkSizeInChars { get; }

    private char[] CurrentChunk => Chunks[Chunks.Count - 1];

    /// <summary>
    /// Next write position in the last chunk; it is reset to 0 whenever a chunk is added.
    /// </summary>
    private int CurrentChunkNextFreeSlotIndex { get; set; } = 0;

    public CharArrayBasedStringInternPool(int chunkSizeInChars)
    {
      if (chunkSizeInChars <= 0)
      {
        throw new ArgumentOutOfRangeException(nameof(chunkSizeInChars), "Chunk size should be greater than zero.");
      }

      ChunkSizeInChars = chunkSizeInChars;
      Chunks = new List<char[]> { new char[chunkSizeInChars] };
    }

    public virtual string Get(StringInternPoolReference reference)
    {
      if (reference.Length == -1)
      {
        return null;
      }

      if (reference.Length == 0)
      {
        return string.Empty;
      }

      return new string(Chunks[reference.ChunkIndex], reference.ChunkOffset, reference.Length);
    }

    public virtual StringInternPoolReference Put(string value)
    {
      if (value == null)
      {
        return new StringInternPoolReference(0, 0, -1);
      }

      var length = value.Length;
      if (length == 0)
      {
        return new StringInternPoolReference(0, 0, 0);
      }

      EnsureEnoughCapacityInCurrentChunk(length);
      var chunk = CurrentChunk;
      var chunkIndex = Chunks.Count - 1;
      var chunkOffset = CurrentChunkNextFreeSlotIndex;
      value.CopyTo(0, chunk, chunkOffset, length);
      CurrentChunkNextFreeSlotIndex += length;
      var reference = new StringInternPoolReference(chunkIndex, chunkOffset, length);
      return reference;
    }

    protected virtual void EnsureEnoughCapacityInCurrentChunk(int desiredLength)
    {
      if (CurrentChunk.Length - CurrentChunkNextFreeSlotIndex >= desiredLength)
      {
        return;
      }

      // Example: with chunk size 10, 7 slots used and a 5-char value, only 3 slots are free, so a
      // new 10-char chunk starts and the old 3 slots stay empty; a 25-char value gets its own
      // 25-char chunk.
      var newChunkLength = Math.Max(desiredLength, ChunkSizeInChars);
      Chunks.Add(new char[newChunkLength]);
      CurrentChunkNextFreeSlotIndex = 0;
    }
  }
}
