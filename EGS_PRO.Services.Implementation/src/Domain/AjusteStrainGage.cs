namespace EGS_PRO.Domain
{
    /// <summary>
    /// Ajuste do corte de marcha por strain gage, como a unidade EGS o guarda.
    /// </summary>
    public class AjusteStrainGage
    {
        /// <summary>
        /// Both imports always set this, and Export reads through it with no null check.
        /// </summary>
        public Geral Geral { get; set; }
    }
}
