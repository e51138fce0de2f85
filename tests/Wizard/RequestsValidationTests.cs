/*
 * Checks that RunValidationVisitor reports a tree invalid while any leaf's validation mixin gives
 * an error, writes that error into the leaf's CurrentError, and validates afresh on each call.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;
using Xunit;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  public class RequestsValidationTests
  {
    [Fact]
    public void RunValidation_OneInvalidLeafMakesTheTreeInvalid_UntilItIsFixed()
    {
      var validLeaf = new RequestsFakeRequest<string>("a");
      validLeaf.GetOrAddMixin<IRequestValidationMixin>(r => new RequestsFakeValidationMixin(r));
      var invalidLeaf = new RequestsFakeRequest<string>("b");
      var invalidMixin = invalidLeaf.GetOrAddMixin<IRequestValidationMixin>(
        r => new RequestsFakeValidationMixin(r) { ErrorOnValidation = "wrong" });
      // The root has no validation mixin of its own, so its status comes only from its two leaves.
      var root = new RequestsFakeRequest<bool>(true, validLeaf, invalidLeaf);
      var visitor = new RunValidationVisitor();

      Assert.Equal(ValidationStatus.Invalid, visitor.ValidateRequests(root));
      Assert.Equal("wrong", invalidMixin.CurrentError.Value);

      ((RequestsFakeValidationMixin)invalidMixin).ErrorOnValidation = null;
      // Clearing ErrorOnValidation through the cast to the fake lets the same visitor find the
      // tree valid on a second run.
      Assert.Equal(ValidationStatus.Valid, visitor.ValidateRequests(root));
    }
  }
}
