using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Security.Migration;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities
{
    /// <summary>
    /// Arguments for "ProcessSecurityEntitiesPipeline".
    /// </summary>
    public abstract class ProcessSecurityEntitiesArgs : PipelineArgs, IVersionArgs
    {
        /// <summary>
        /// Items loaded from the source database.
        /// </summary>
        public abstract IEnumerable<object> Bulk { get; set; }

        /// <summary>
        /// Gets the migration context.
        /// </summary>
        public SecurityMigrationContext Context { get; }

        /// <summary>
        /// Gets the operation kind.
        /// </summary>
        public SecurityBulkOperationKind Operation { get; }

        /// <summary>
        /// Gets the source database version.
        /// </summary>
        public SitecoreVersion SourceVersion => Context.SourceVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessSecurityEntitiesArgs"/> class.
        /// </summary>
        /// <param name="operation">The operation kind.</param>
        /// <param name="context">The migration context.</param>
        /// <exception cref="ArgumentNullException">Some of the arguments are <c>null</c>.</exception>
        public ProcessSecurityEntitiesArgs(SecurityBulkOperationKind operation, SecurityMigrationContext context)
        {
            // The operation is an enum value and needs no null check.
            Assert.ArgumentNotNull(context, nameof(context));

            Operation = operation;
            Context = context;
        }
    }

    /// <summary>
    /// Typed arguments for "ProcessSecurityEntitiesPipeline".
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    /// <seealso cref="Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities.ProcessSecurityEntitiesArgs" />
    public class ProcessSecurityEntitiesArgs<T> : ProcessSecurityEntitiesArgs
        where T : class
    {
        private IEnumerable<T> bulk;

        /// <summary>
        /// Items loaded from the source database.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value" /> is <c>null</c>.</exception>
        public override IEnumerable<object> Bulk
        {
            get
            {
                return bulk;
            }

            set
            {
                Assert.ArgumentNotNull(value, nameof(value));
                // The cast throws InvalidCastException if the value is not an IEnumerable of T, so
                // processors that filter a bulk must keep its element type, for example by using
                // Where or Select on the typed sequence.
                bulk = (IEnumerable<T>)value;
            }
        }

        /// <summary>
        /// Gets the typed <see cref="Bulk"/> collection.
        /// </summary>
        public IEnumerable<T> TypedBulk
        {
            get
            {
                // Returns the same sequence as Bulk, so after a processor replaces Bulk this
                // returns the replaced sequence.
                return bulk;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessSecurityEntitiesArgs{T}" /> class.
        /// </summary>
        /// <param name="bulk">The items loaded from the source database.</param>
        /// <param name="operation">The operation kind.</param>
        /// <param name="context">The migration context.</param>
        /// <exception cref="ArgumentNullException">Some of the arguments are <c>null</c>.</exception>
        public ProcessSecurityEntitiesArgs(IEnumerable<T> bulk, SecurityBulkOperationKind operation, SecurityMigrationContext context) : base(operation, context)
        {
            // Unlike the Bulk setter, this constructor does not reject a null bulk.
            this.bulk = bulk;
        }
    }
}
