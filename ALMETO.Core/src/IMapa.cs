/*
 * Declares a two-key table addressed by linha and carga, enumerated as one IMapaLinhaItem per
 * linha, in untyped and generic forms.
 */
using System.Collections;
using System.Collections.Generic;

namespace ALMETO.Core
{
    public interface IMapa : IEnumerable<IMapaLinhaItem>
    {
        object this[object linha, object carga]
        {
            get;
            set;
        }

        IMapaLinhaItem this[object linha]
        {
            get;
        }
    }

    public interface IMapa<TData, TCarga, TLinha> : IMapa, IEnumerable<IMapaLinhaItem>, IEnumerable<IMapaLinhaItem<TData, TCarga, TLinha>>
    {
        TData this[TLinha linha, TCarga carga]
        {
            get;
            set;
        }

        /// <summary>
        /// Hides the object-keyed indexer, so callers holding only an IMapa reference still reach
        /// that one.
        /// </summary>
        new IMapaLinhaItem<TData, TCarga, TLinha> this[TLinha linha]
        {
            get;
        }
    }
}
