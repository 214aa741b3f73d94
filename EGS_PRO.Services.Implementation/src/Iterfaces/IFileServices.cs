/*
 * Reads and writes an AjusteStrainGage at a file path; Extension gives the file suffix.
 */
using EGS_PRO.Domain;

namespace EGS_PRO.Services.Iterfaces
{
    public interface IFileServices
    {
        AjusteStrainGage Import(string caminho);

        void Export(AjusteStrainGage ajuste, string caminho);

        string Extension { get; }
    }
}
