/*
 * Marker attribute with no members, kept on its targets only when DEBUG is defined.
 */
using System;
using System.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
  [Conditional("DEBUG")]
  public class PipelineProcessorAttribute : Attribute
  {
  }
}
