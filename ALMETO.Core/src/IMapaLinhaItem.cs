/*
 * Represents one linha of the table, indexed by carga to read or write its data and enumerated as
 * its cells.
 */
using System.Collections.Generic;

namespace ALMETO.Core
{
    public interface IMapaLinhaItem : IEnumerable<IMapaItem>
    {
        object Linha { get; }

        object this[object carga]
        {
            get;
            set;
        }
    }

    public interface IMapaLinhaItem<TData, TCarga, TLinha> : IMapaLinhaItem, IEnumerable<IMapaItem>, IEnumerable<IMapaItem<TData, TCarga, TLinha>>
    {
        new TLinha Linha { get; }

        /// <summary>
        /// Typed counterpart of the object-keyed indexer it hides.
        /// </summary>
        new TData this[TCarga carga]
        {
            get;
            set;
        }
    }
}
