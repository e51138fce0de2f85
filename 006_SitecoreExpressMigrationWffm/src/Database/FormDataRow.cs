/*
 * Holds one source form row. SessionId is source-only, while InteractionId and ContactId belong to
 * the target shape; the fixer fills InteractionId from SessionId.
 */
using System;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public class FormDataRow : ITargetFormDataRow
    {
        public Guid Id { get; set; }
        public Guid FormItemId { get; set; }
        public Guid SessionId { get; set; }
        public DateTime Timestamp { get; set; }
        public string Data { get; set; }
        public Guid InteractionId { get; set; }
        public Guid ContactId { get; set; }
    }
}
