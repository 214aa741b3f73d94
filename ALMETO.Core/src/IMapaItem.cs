/*
 * Describes one cell by its Linha, Carga and Data, with a generic form that retypes all three.
 */
namespace ALMETO.Core
{
    public interface IMapaItem
    {
        object Linha { get; }

        object Carga { get; }

        object Data { get; }
    }

    public interface IMapaItem<TData, TCarga, TLinha> : IMapaItem
    {
        new TLinha Linha { get; }

        new TCarga Carga { get; }

        new TData Data { get; }
    }
}
