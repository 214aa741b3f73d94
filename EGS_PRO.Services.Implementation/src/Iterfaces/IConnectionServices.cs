using EGS_PRO.Domain;

namespace EGS_PRO.Services.Iterfaces
{
    public interface IConnectionServices
    {
        bool Conectar();

        bool IsConectado { get; }

        void Desconectar();

        /// <summary>
        /// Lê o ajuste da unidade: EGS1 (false) ou EGS2 (true); null não lê nada.
        /// </summary>
        AjusteStrainGage Receber(bool? isEGS2);

        /// <summary>
        /// Same format switch as Receber: false means EGS1, true means EGS2.
        /// </summary>
        void Enviar(AjusteStrainGage ajuste, bool? isEGS2);
    }
}
