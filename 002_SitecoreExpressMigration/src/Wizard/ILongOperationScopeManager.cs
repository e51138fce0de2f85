/*
 * Declares paired Enter and Exit calls that mark the bounds of a long operation.
 */
namespace Sitecore.ExpressMigration.Wizard
{
    public interface ILongOperationScopeManager
    {
        void Enter();

        void Exit();
    }
}
