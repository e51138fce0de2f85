/*
 * Turns the source instance's config file location into an IInstanceConfiguration by wrapping
 * args.ConfigurationLocation in a DefaultInstanceConfigurationReader built with the injected
 * builder. RegisterLocationContainer and CreateInstance both require the result.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;

  /// <summary>
  /// Registers <see cref="IInstanceConfiguration"/> in <see cref="InitializeInstanceArgs"/>.
  /// </summary>
  public class RegisterConfiguration : IPipelineProcessor<InitializeInstanceArgs>
  {
    private readonly IConfigurationBuilder configurationBuilder;

    public RegisterConfiguration(IConfigurationBuilder configurationBuilder)
    {
      Assert.ArgumentNotNull(configurationBuilder, "configurationBuilder");

      this.configurationBuilder = configurationBuilder;
    }

    public virtual void Process(InitializeInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      // ConfigurationLocation comes from RegisterConfigurationLocation, which must therefore run
      // earlier.
      Assert.PipelineArgsMemberIsNotNull(args.ConfigurationLocation, nameof(args.ConfigurationLocation));

      args.InstanceConfiguration = new DefaultInstanceConfigurationReader(args.ConfigurationLocation, this.configurationBuilder);
    }
  }
}
