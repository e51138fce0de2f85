/*
 * Creates the validators used on instance parameter inputs. It holds one file-system abstraction,
 * the real one by default or an injected one, and hands it to each validator it creates.
 * WebsitePath returns a new WebsiteDirectoryValidator on every call.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters.Validation
{
  public class InstanceParameterValidators : IInstanceParameterValidators
  {
    #region Properties

    private IFileSystem FileSystem { get; }

    #endregion

    #region Constructors and Destructors

    [ExcludeFromCodeCoverage]
    public InstanceParameterValidators() : this(new FileSystem())
    {
    }

    public InstanceParameterValidators([NotNull] IFileSystem fileSystem)
    {
      Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));

      this.FileSystem = fileSystem;
    }

    #endregion

    #region Public Methods

    public IRequestValidator WebsitePath()
    {
      return new WebsiteDirectoryValidator(this.FileSystem);
    }

    #endregion
  }
}
