/*
 * Represents a named role as a value object whose identity is its name string. Five predefined
 * roles are exposed as shared static instances, and other roles can be made through the public
 * constructor. Equality, hashing and the operators all compare the name, so a role built
 * separately still matches the predefined one with the same name.
 */
namespace Sitecore.Configuration.Building
{
  using Sitecore.Configuration.Building.Diagnostics;

  public class SitecoreRole
  {
    /// <summary>
    /// Created once per AppDomain; every read of the matching property returns this same instance.
    /// </summary>
    private static readonly SitecoreRole ContentDeliveryRole = new SitecoreRole("ContentDelivery");

    private static readonly SitecoreRole ContentManagementRole = new SitecoreRole("ContentManagement");

    private static readonly SitecoreRole ProcessingRole = new SitecoreRole("Processing");

    private static readonly SitecoreRole ReportingRole = new SitecoreRole("Reporting");

    private static readonly SitecoreRole StandaloneRole = new SitecoreRole("Standalone");

    private readonly string name;

    /// <summary>
    /// Assert rejects a null or empty name.
    /// </summary>
    public SitecoreRole(string roleName)
    {
      Assert.ArgumentNotNullOrEmpty(roleName, "roleName");
      this.name = roleName;
    }

    public static SitecoreRole ContentDelivery
    {
      get
      {
        return SitecoreRole.ContentDeliveryRole;
      }
    }

    public static SitecoreRole ContentManagement
    {
      get
      {
        return SitecoreRole.ContentManagementRole;
      }
    }

    public static SitecoreRole Processing
    {
      get
      {
        return SitecoreRole.ProcessingRole;
      }
    }

    public static SitecoreRole Reporting
    {
      get
      {
        return SitecoreRole.ReportingRole;
      }
    }

    public static SitecoreRole Standalone
    {
      get
      {
        return SitecoreRole.StandaloneRole;
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
    }

    /// <summary>
    /// object.Equals returns true when both sides are null and false when only one is; otherwise it
    /// calls the Equals override on the left side.
    /// </summary>
    public static bool operator ==(SitecoreRole left, SitecoreRole right)
    {
      return object.Equals(left, right);
    }

    public static bool operator !=(SitecoreRole left, SitecoreRole right)
    {
      return !object.Equals(left, right);
    }

    public override string ToString()
    {
      return this.Name;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (object.ReferenceEquals(this, obj))
      {
        return true;
      }

      // Requires the exact same runtime type, so a subclass instance never equals a base
      // SitecoreRole with the same name.
      if (obj.GetType() != this.GetType())
      {
        return false;
      }

      return this.Equals((SitecoreRole)obj);
    }

    /// <summary>
    /// Hashes the same name that Equals compares, so equal roles share a hash code.
    /// </summary>
    public override int GetHashCode()
    {
      if (this.name == null)
      {
        return 0;
      }

      return this.name.GetHashCode();
    }

    /// <summary>
    /// string.Equals is ordinal and case-sensitive, so "processing" does not equal
    /// SitecoreRole.Processing.
    /// </summary>
    protected bool Equals(SitecoreRole other)
    {
      return string.Equals(this.name, other.name);
    }
  }
}
