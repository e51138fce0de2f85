using System.Threading.Tasks;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting
{
    public interface IUserRequestSessionHelper
    {
        void PrepareForDisplay(IUserDataRequest rootRequest);

        /// <summary>
        /// False when the save was aborted, e.g. by invalid input or a declined confirmation.
        /// </summary>
        Task<bool> TrySaveSessionAsync(IUserDataRequest rootRequest, IUserInteraction userInteraction, SessionSaveFlags saveFlags);
    }
}
