namespace EGS_PRO.Domain
{
    public class ConfiguracaoSensorVelocidade
    {
        /// <summary>
        /// In EGS2 files this is bit 2 of the flags word. EGS1 files use that bit for TipoAtuacao
        /// instead.
        /// </summary>
        public bool SensorVelocidadeAtivo { get; set; }

        public byte PulsosRodaTracao { get; set; }

        public byte PulsosRodaLivre { get; set; }

        /// <summary>
        /// Diâmetro na unidade de EGSSettings.Default.LengthUnit.
        /// </summary>
        public decimal DiametroRodaTracao { get; set; }

        /// <summary>
        /// Diâmetro na unidade de EGSSettings.Default.LengthUnit.
        /// </summary>
        public decimal DiametroRodaLivre { get; set; }

        public TipoCambio TipoCambio { get; set; }

        public TipoSensor TipoSensor { get; set; }
    }
}
