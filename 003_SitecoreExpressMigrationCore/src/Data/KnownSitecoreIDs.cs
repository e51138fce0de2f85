namespace Sitecore.ExpressMigration.Core.Data
{
  /// <summary>
  /// Ids of standard items and fields of the CMS.
  /// </summary>
  public static class KnownSitecoreIDs
  {
    public static readonly ID AnalyticsWorkflow = new ID("{689E2994-4656-4C10-9D4C-2A8BE6B8E0F4}");

    /// <summary>
    /// The "Deployed" state of the analytics workflow.
    /// </summary>
    public static readonly ID AnalyticsDeployedWorkflow = new ID("{EDCBB550-BED3-490F-82B8-7B2F14CCD26E}");

    public static class Fields
    {
      public static readonly ID Workflow = new ID("{A4F985D9-98B3-4B52-AAAF-4344F6E747C6}");

      public static readonly ID WorkflowState = new ID("{3E431DE1-525E-47A3-B6B0-1CCBEC3A8C98}");
    }
  }
}
