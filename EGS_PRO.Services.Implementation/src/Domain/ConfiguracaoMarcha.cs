namespace EGS_PRO.Domain
{
    public class ConfiguracaoMarcha
    {
        /// <summary>
        /// Tempo de corte, em segundos.
        /// </summary>
        public decimal TempoCorte { get; set; }

        /// <summary>
        /// Tempo de rearme, em segundos.
        /// </summary>
        public decimal TempoRearme { get; set; }

        /// <summary>
        /// Read and written as the raw ushort, with no scaling, unlike the two times.
        /// </summary>
        public ushort RotacaoMinima { get; set; }
    }
}
