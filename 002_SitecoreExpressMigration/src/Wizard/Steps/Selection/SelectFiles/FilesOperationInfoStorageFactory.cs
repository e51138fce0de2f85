/*
 * Creates a new FilesOperationInfoStorage on each Create call, and every storage shares one
 * reader. The parameterless constructor uses a FileOperationInfoReader built on the
 * service-located localization service.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FilesOperationInfoStorageFactory : IFilesOperationInfoStorageFactory
  {
    private IFileOperationInfoReader OperationInfoReader { get; }

    public FilesOperationInfoStorageFactory()
      : this(new FileOperationInfoReader())
    {
    }

    public FilesOperationInfoStorageFactory(IFileOperationInfoReader operationInfoReader)
    {
      Assert.ArgumentNotNull(operationInfoReader, nameof(operationInfoReader));

      this.OperationInfoReader = operationInfoReader;
    }

    public IFilesOperationInfoStorage Create()
    {
      return new FilesOperationInfoStorage(this.OperationInfoReader);
    }
  }
}
