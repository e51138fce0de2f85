/*
 * Maps a source account Guid to the matching comparison and target Guids, which are kept as a pair
 * in a private dictionary keyed by source id.
 */
namespace Sitecore.ExpressMigration.Core.Security
{
    using System;
    using System.Collections.Generic;

    public class IdMapping
    {
        public IdPair this[Guid sourceId]
        {
            get
            {
                IdPair value;
                // An unknown source id yields null instead of throwing, so callers must check the
                // result.
                return dictionary.TryGetValue(sourceId, out value) ? value : null;
            }
        }

        public IEnumerable<IdPair> Values => dictionary.Values;

        public void Add(Guid sourceId, Guid comparisonId, Guid targetId)
        {
            // Indexer assignment means adding the same source id again replaces the earlier pair
            // rather than throwing.
            dictionary[sourceId] = new IdPair(comparisonId, targetId);
        }

        private readonly Dictionary<Guid, IdPair> dictionary = new Dictionary<Guid, IdPair>();

        public class IdPair
        {
            public Guid Comparison { get; }

            public Guid Target { get; }

            public IdPair(Guid comparison, Guid target)
            {
                Comparison = comparison;
                Target = target;
            }
        }
    }
}
