/*
 * Points at a pooled string as a span inside one chunk; Length -1 means null and 0 means the empty
 * string.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool
{
  public struct StringInternPoolReference
  {
    public int ChunkIndex { get; }

    public int ChunkOffset { get; }

    public int Length { get; }

    public StringInternPoolReference(int chunkIndex, int chunkOffset, int length)
    {
      ChunkIndex = chunkIndex;
      ChunkOffset = chunkOffset;
      Length = length;
    }
  }
}
