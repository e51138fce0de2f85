namespace Sitecore.ExpressMigration.Core.Pipelines
{
  /// <summary>
  /// Wraps the value a pipeline produces, so a set result with a null value can be told from no result.
  /// </summary>
  public class PipelineResult<T>
  {
    public PipelineResult([CanBeNull] T value)
    {
      this.Value = value;
    }

    [CanBeNull]
    public T Value { get; }
  }
}
