/*
 * Holds a temperature in Celsius or Farenheit, with the range chosen by ValueUnit. The two ranges,
 * -20..180 °C and -4..356 °F, describe the same span in each scale. Changing Graus or ValueUnit
 * revalidates at Failure level. Graus is never converted when the unit changes, so the same number
 * is simply checked against the other range.
 */
using System;
using ALMETO.Core.Resources.Strings;

namespace ALMETO.Core
{
    /// <summary>
    /// Representa uma temperatura em ° Celsius ou Farenheit
    /// </summary>
    [Serializable]
    public class Temperatura : ModelBase, IOperable
    {
        public const decimal DefaultGraus = 0;
        public const decimal MaximoGrausCelsius = 180;
        public const decimal MinimoGrausCelsius = -20;

        public const decimal MaximoGrausFarenheit = 356;
        public const decimal MinimoGrausFarenheit = -4;
        private decimal _graus;

        public enum Unit
        {
            Celsius,
            Farenheit
        }
  
        /// <summary>
        /// Defaults to Celsius, the first enum member.
        /// </summary>
        private Unit _unit;

        public Temperatura()
        {
        }

        public Temperatura(decimal graus)
        {
            // The number is validated against the Celsius range, because the unit has not been set
            // yet.
            Graus = graus;
        }

        public decimal Graus
        {
            get { return _graus; }
            set
            {
                if (_graus == value) return;
                _graus = value;
                // Validation runs before the notifications, so listeners that read errors see the
                // new state.
                ValidateGraus();
                RaisePropertyChanged(() => Graus);
                RaisePropertyChanged(() => Value);

            }
        }

        public Unit ValueUnit
        {
            get { return _unit; }
            set
            {
                if (_unit == value) return;
                _unit = value;
                 // For example, 200 is invalid in Celsius, and switching to Farenheit makes it
                 // valid without changing the number.
                 ValidateGraus();
                RaisePropertyChanged(() => ValueUnit);
            }
        }

        #region IOperable
        public decimal Value
        {
            get
            {
                return Graus;
            }
            set
            {
                Graus = value;
            }
        }

        public decimal Step
        {
            get
            {
                return 1;
            }
        }

        public decimal MediumStep
        {
            get { return 10; }
        }

        public decimal HighStep
        {
            get
            {
                return 20;
            }
        }

        public decimal Maximo
        {
            get
            {
                return ValueUnit == Unit.Celsius ? MaximoGrausCelsius : MaximoGrausFarenheit;
            }
        }

        public decimal Minimo
        {
            get
            {
                return ValueUnit == Unit.Celsius ? MinimoGrausCelsius : MinimoGrausFarenheit;
            }
        }
        #endregion

        private void ValidateGraus()
        {
            // The default of 0 is used for both units.
            ValidateRange(() => Graus, Graus, Minimo, Maximo, DefaultGraus, ErrorLevel.Failure);
        }
    }
}
