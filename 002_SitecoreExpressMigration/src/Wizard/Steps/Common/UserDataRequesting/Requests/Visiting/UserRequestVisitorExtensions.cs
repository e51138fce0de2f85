/*
 * Visits any value: candidates that accept visitors are visited, and anything else, including
 * null, is ignored.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public static class UserRequestVisitorExtensions
  {
    public static void AcceptVisitorIfSupports<T>(this IUserRequestVisitor visitor, T candidate)
    {
      if (candidate is IRequestVisitorAcceptor visitorAcceptor)
      {
        visitorAcceptor.AcceptVisitor(visitor);
      }
    }
  }
}
