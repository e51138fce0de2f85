/*
 * Pairs a file operation with a flag telling whether the entry stands for a directory, plus an
 * optional title that overrides the displayed name.
 */
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FileOperationInfo
  {
    public bool IsDirectory { get; }

    public string KnownTitle { get; set; }

    public FileOperation Operation { get; }

    public FileOperationInfo(FileOperation operation, bool isDirectory)
    {
      Operation = operation;
      IsDirectory = isDirectory;
    }
  }
}
