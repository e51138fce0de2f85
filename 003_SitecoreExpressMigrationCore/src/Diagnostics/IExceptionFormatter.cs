/*
 * Converts an Exception into a short string report.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
    public interface IExceptionFormatter
    {
        string ToShortReport(Exception exception);
    }
}
