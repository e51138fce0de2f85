using System;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting
{
    /// <summary>
    /// What a session save does. Steps clear <see cref="SaveSecretValues"/> (which
    /// <see cref="ForwardMoveOnly"/> names too) on a backward move.
    /// </summary>
    [Flags]
    public enum SessionSaveFlags
    {
        TriggerSaveActions = 1,
        SaveSecretValues = 2,
        ForwardMoveOnly = SaveSecretValues,
        Default = TriggerSaveActions | SaveSecretValues
    }
}
