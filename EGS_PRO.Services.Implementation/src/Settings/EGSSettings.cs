/*
 * Settings shared by the whole process through the single Default instance. LengthUnit starts as
 * Centimeters, the enum's zero value, and tests reset it to that.
 */
namespace EGS_PRO.Settings
{
    public enum LengthUnits
    {
        Centimeters,
        Inches
    }

    /// <summary>
    /// Configurações do EGS PRO.
    /// </summary>
    public class EGSSettings
    {
        private static readonly EGSSettings _default = new EGSSettings();

        public static EGSSettings Default
        {
            get { return _default; }
        }

        public LengthUnits LengthUnit { get; set; }
    }
}
