/*
 * Holds the general settings of the EGS unit. The constructor creates an empty gear list, and the
 * private setter keeps that list from being replaced, though items can still be added.
 * ConfiguracaoSensorVelocidade stays null until it is set.
 */
using System.Collections.Generic;

namespace EGS_PRO.Domain
{
    public class Geral
    {
        public Geral()
        {
            ConfiguracoesMarchas = new List<ConfiguracaoMarcha>();
        }

        public bool StrainGageCalibrado { get; set; }

        public TipoExibicao TipoExibicao { get; set; }

        public TipoAtuacao TipoAtuacao { get; set; }

        public byte NumCilindros { get; set; }

        public byte BrilhoLCD { get; set; }

        public ushort ValorDca { get; set; }

        public decimal ForcaAtuacao { get; set; }

        public byte SensibilidadeStrainGage { get; set; }

        /// <summary>
        /// Uma configuração por marcha, da primeira à quinta.
        /// </summary>
        public List<ConfiguracaoMarcha> ConfiguracoesMarchas { get; private set; }

        public ConfiguracaoSensorVelocidade ConfiguracaoSensorVelocidade { get; set; }
    }
}
