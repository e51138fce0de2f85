using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Configuration.Factory;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
  /// <summary>
  /// Reads a pipeline from the factory configuration at pipelines/group/name: each child element
  /// is a processor, created by the factory in document order. On a processor node, mode="off"
  /// leaves it out and runIfAborted="true" runs it after an abort; the node's attributes are the
  /// parameters of an <see cref="IInitializeProcessor"/>.
  /// </summary>
  public class ConfigurationBasedPipelinesFactory : IPipelinesFactory
  {
    private readonly IFactory factory;

    public ConfigurationBasedPipelinesFactory([NotNull] IFactory factory)
    {
      Assert.ArgumentNotNull(factory, nameof(factory));

      this.factory = factory;
    }

    public IPipeline CreatePipeline(string pipelineGroup, string pipelineName)
    {
      Assert.ArgumentNotNullOrEmpty(pipelineGroup, nameof(pipelineGroup));
      Assert.ArgumentNotNullOrEmpty(pipelineName, nameof(pipelineName));

      var pipelineNode = this.factory.Configuration.Element("pipelines")?.Element(pipelineGroup)?.Element(pipelineName);
      Assert.IsNotNull(pipelineNode, n => $"Could not find configuration of pipeline: {n}.", pipelineGroup + "." + pipelineName);

      var processors = pipelineNode.Elements()
        .Where(node => !IsTrue(node, "mode", "off"))
        .Select(this.CreateProcessor)
        .ToList();

      return new Pipeline(processors);
    }

    private ICoreProcessor CreateProcessor(XElement processorNode)
    {
      var processorObject = this.factory.CreateObject<object>(processorNode);

      if (processorObject is IInitializeProcessor initializeProcessor)
      {
        IReadOnlyDictionary<string, string> parameters = processorNode.Attributes()
          .ToDictionary(attribute => attribute.Name.LocalName, attribute => attribute.Value);
        initializeProcessor.Initialize(parameters);
      }

      return new CoreProcessor(processorObject, IsTrue(processorNode, "runIfAborted", "true"));
    }

    private static bool IsTrue(XElement node, string attributeName, string value)
    {
      return string.Equals(node.Attribute(attributeName)?.Value, value, StringComparison.OrdinalIgnoreCase);
    }
  }
}
