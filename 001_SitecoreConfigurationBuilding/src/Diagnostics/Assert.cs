namespace Sitecore.Configuration.Building.Diagnostics
{
  using System;

  /// <summary>
  /// Argument checks of the library; a failure throws the matching Argument*Exception.
  /// </summary>
  public static class Assert
  {
    public static void ArgumentNotNull(object argument, string argumentName)
    {
      if (argument == null)
      {
        throw new ArgumentNullException(argumentName);
      }
    }

    public static void ArgumentNotNullOrEmpty(string argument, string argumentName)
    {
      ArgumentNotNull(argument, argumentName);

      if (argument.Length == 0)
      {
        throw new ArgumentException("The value must not be empty.", argumentName);
      }
    }
  }
}
