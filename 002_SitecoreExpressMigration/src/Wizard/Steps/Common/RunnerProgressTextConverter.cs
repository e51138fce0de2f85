/*
 * Builds progress text for a runner from five bound values: an analyze-stage flag, the analyzed
 * count, and the total, processed and failed counts. In the analyze stage it fills the
 * AnalyzingFormat template; otherwise it fills ProcessingFormat, replacing the $name$ placeholders
 * with the numbers. A null or empty template yields DependencyProperty.UnsetValue, so the binding
 * falls back to its own fallback value.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
    public class RunnerProgressTextConverter : IMultiValueConverter
    {
        private const ulong ONE_HUNDRED_PERCENT = 100;
        /// <summary>
        /// Whole-number output with at least one digit; the value is already floored before
        /// formatting.
        /// </summary>
        private const string PERCENTAGE_FORMAT = "##0";

        public string AnalyzingFormat { get; set; }
        public string ProcessingFormat { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A wrong number of bindings produces visible marker text instead of an exception.
            if (values.Length != 5)
            {
                return "[INVALID PARAMETERS COUNT. CHECK MARKUP.]";
            }

            // These are unboxing casts, so the bound values must be exactly bool and ulong. A
            // boxed int, for example, throws InvalidCastException.
            bool isAnalyzeStage = (bool) values[0];

            if (isAnalyzeStage)
            {
                var analyzedCount = (ulong) values[1];
                return this.BuildAnalyzingFormatValue(analyzedCount);
            }

            // Read only outside the analyze stage; in the analyze stage only values[0] and
            // values[1] are used.
            var totalCount     = (ulong) values[2];
            var processedCount = (ulong) values[3];
            var failedCount    = (ulong) values[4];
            return this.BuildProcessingFormatValue(totalCount, processedCount, failedCount);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private object BuildAnalyzingFormatValue(ulong analyzedCount)
        {
            if (this.AnalyzingFormat.IsNullOrEmpty())
            {
                return DependencyProperty.UnsetValue;
            }

            return this.AnalyzingFormat.Replace("$analyzed$", analyzedCount.ToString());
        }

        private object BuildProcessingFormatValue(ulong totalCount, ulong processedCount, ulong failedCount)
        {
            if (this.ProcessingFormat.IsNullOrEmpty())
            {
                return DependencyProperty.UnsetValue;
            }

            // For example, total 8 and processed 3 give 300 / 8 = 37.5, which floors to "37". A
            // total of 0 gives 0% instead of dividing by zero.
            double percentage = totalCount > 0
                ? (double)(ONE_HUNDRED_PERCENT * processedCount) / totalCount
                : 0;
            // Each placeholder is replaced at every occurrence; a placeholder missing from the
            // template is simply skipped.
            return this.ProcessingFormat
                .Replace("$percentage$", Math.Floor(percentage).ToString(PERCENTAGE_FORMAT))
                .Replace("$processed$", processedCount.ToString())
                .Replace("$total$", totalCount.ToString())
                .Replace("$failed$", failedCount.ToString());
        }
    }
}
