using System;

namespace Sitecore.ExpressMigration.Core.Data.Blobs
{
  /// <summary>
  /// A row of the [Blobs] table: one chunk of a blob's data, ordered by Index.
  /// </summary>
  public class BlobChunk
  {
    public Guid Id { get; set; }

    public Guid BlobId { get; set; }

    public int Index { get; set; }

    public byte[] Data { get; set; }

    public DateTime Created { get; set; }
  }
}
