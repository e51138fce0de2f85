using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories
{
    /// <summary>
    /// Represents default factory of difference generators.
    /// </summary>
    public class DifferenceGeneratorFactory : IDifferenceGeneratorFactory
    {
        #region Fields

        /// <summary>
        /// Operation to inject xml comment and insert it into result document.
        /// </summary>
        private readonly IXmlCommentInjector commentInjector;

        /// <summary>
        /// Resolver of differences between elements.
        /// </summary>
        private readonly IElementDifferenceResolver elementDifferenceResolver;

        /// <summary>
        /// The name of unique attribute to mark <c>delete</c> and <c>replace</c> patch elements.
        /// </summary>
        private readonly string uniqueAttributeName;

        #endregion Fields 

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DifferenceGeneratorFactory"/> class.
        /// </summary>
        /// <param name="elementDifferenceResolver">Resolver of differences between elements.</param>
        /// <param name="commentInjector">Operation to inject xml comment and insert it into result document.</param>
        /// <param name="uniqueAttributeName">Unique attribute name to mark patch elements.</param>
        public DifferenceGeneratorFactory(
            IElementDifferenceResolver elementDifferenceResolver,
            IXmlCommentInjector commentInjector,
            string uniqueAttributeName)
        {
            Assert.ArgumentNotNull(elementDifferenceResolver, "elementDifferenceResolver");
            Assert.ArgumentNotNull(commentInjector, "commentInjector");
            // The name must not be empty, because the patch generator uses it to mark delete and
            // replace elements.
            Assert.ArgumentNotNullOrEmpty(uniqueAttributeName, "uniqueAttributeName");

            this.elementDifferenceResolver = elementDifferenceResolver;
            this.commentInjector = commentInjector;
            this.uniqueAttributeName = uniqueAttributeName;
        }

        #endregion Constructors 

        #region Public methods

        /// <summary>
        /// Creates <see cref="IDiffGenerator"/>.
        /// </summary>
        /// <returns>Diff generator instance.</returns>
        public IDiffGenerator CreateDiffGenerator()
        {
            // The diff generator needs no dependencies; a new instance is returned on each call.
            return new DefaultDiffGenerator();
        }

        /// <summary>
        /// Creates <see cref="IPatchGenerator"/>.
        /// </summary>
        /// <returns>Patch generator instance.</returns>
        public IPatchGenerator CreatePatchGenerator()
        {
            // Each call returns a new patch generator that shares the same resolver, comment
            // injector and marker name.
            return new DefaultPatchGenerator(this.elementDifferenceResolver, this.commentInjector, this.uniqueAttributeName);
        }

        #endregion Public methods 
    }
}
