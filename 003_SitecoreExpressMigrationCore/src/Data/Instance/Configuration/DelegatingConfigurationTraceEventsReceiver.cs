namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
    using System;
    using System.Xml;
    using Sitecore.ExpressMigration.Core.Diagnostics;

    /// <summary>
    /// Forwards messages to delegate.
    /// </summary>
    public class DelegatingConfigurationTraceEventsReceiver : IConfigurationTraceEventsReceiver
    {
        /// <summary>
        /// Occurs when on configuration appended event.
        /// </summary>
        public event EventHandler<XmlDocument> OnConfigurationAppendedEvent;

        /// <summary>
        /// Called when configuration has been appended.
        /// </summary>
        /// <param name="intermediateResult">The intermediate result.</param>
        public void OnConfigurationAppended(XmlDocument intermediateResult)
        {
            // The null check runs before the event is raised, so subscribers can rely on always
            // receiving a document.
            Assert.ArgumentNotNull(intermediateResult, nameof(intermediateResult));

            // With no subscribers the null-conditional makes this a no-op, so appending
            // configuration never fails just because nobody is listening.
            this.OnConfigurationAppendedEvent?.Invoke(this, intermediateResult);
        }
    }
}
