/*
 * Builds a log file path by inserting the current local time, formatted with a date pattern,
 * between the base name and the extension, and keeps the directory.
 */
using System;
using System.Globalization;
using System.IO;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Diagnostics
{
  public class DateBasedNameResolveStrategy
  {
    public string GetFileName(string file, string datePattern)
    {
      // If the file or the pattern is null, the file is returned unchanged.
      if (file == null || datePattern == null)
      {
        return file;
      }

      var now = DateTime.Now.ToString(datePattern, DateTimeFormatInfo.InvariantInfo);
      var fileName = Path.GetFileNameWithoutExtension(file);
      var extension = Path.GetExtension(file);
      // Pattern yyyyMMdd turns app.txt into app followed by eight digits, then .txt.
      var newFileName = $"{fileName}{now}{extension}";
      var dir = Path.GetDirectoryName(file);
      return dir.IsNullOrEmpty() ? newFileName : Path.Combine(dir, newFileName);
    }
  }
}
