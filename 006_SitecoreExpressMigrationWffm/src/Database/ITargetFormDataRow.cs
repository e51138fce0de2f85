/*
 * Shape of a form row written to the target FormData table. FormDataRow implements it.
 */
using System;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public interface ITargetFormDataRow
    {
        Guid ContactId { get; set; }
        string Data { get; set; }
        Guid FormItemId { get; set; }
        Guid Id { get; set; }
        Guid InteractionId { get; set; }
        DateTime Timestamp { get; set; }
    }
}
