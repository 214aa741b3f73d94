/*
 * Holds a per-pulse injector open time with a dead time and a pulse count, and converts it to and
 * from the share of a two-revolution cycle that the injector is open. The cycle length in
 * milliseconds is (1 / rpm) × 60 × 1000 × 2. Tempo is validated alone against 0..50.
 * ValidateAgainst checks the resulting percentage against a hard limit of 100 and a recommended
 * limit of 80. All conversions divide by rpm, so an rpm of 0 throws DivideByZeroException.
 */
using System;
using System.Linq.Expressions;
using ALMETO.Core.Resources.Strings;

namespace ALMETO.Core
{
    [Serializable]
    public class TempoInjecao : ModelBase
    {
        public const decimal DefaultTempo = 1;
        public const decimal MaximoTempo = 50;
        public const decimal MinimoTempo = 0;

        public const decimal MaximoPorcentagem = 100;
        public const decimal MinimoPorcentagem = 0;

        public const decimal MaximoRecomendadoPorcentagem = 80;
        public const decimal MinimoRecomendadoPorcentagem = 0;

        private decimal _deadTime;
        /// <summary>
        /// Starts at 1 and runs no validation at construction.
        /// </summary>
        private decimal _tempo = DefaultTempo;
        private int _pulsos = 1;

        public TempoInjecao()
        {
        }

        public TempoInjecao(decimal tempo)
        {
            Tempo = tempo;
        }

        public decimal Tempo
        {
            get
            {
                return _tempo;
            }
            set
            {
                if (_tempo == value) return;
                _tempo = value;
                // The base ValidateTempo reads _tempo directly, while overrides receive the new
                // value as the argument.
                ValidateTempo(_tempo);
                RaisePropertyChanged(() => Tempo);
            }
        }

        protected virtual void ValidateTempo(decimal newValue)
        {
            ValidateRange(() => Tempo, _tempo, MinimoTempo, MaximoTempo, DefaultTempo, ErrorLevel.Failure);
        }

        public decimal DeadTime
        {
            get
            {
                return _deadTime;
            }
            set
            {
                if (_deadTime == value) return;
                _deadTime = value;
                RaisePropertyChanged(() => DeadTime);
            }
        }

        public int Pulsos
        {
            get
            {
                return _pulsos;
            }
            set
            {
                if (_pulsos == value) return;
                _pulsos = value;
                RaisePropertyChanged(() => Pulsos);
            }
        }

        public decimal GetPercentageRelativeTo(ushort rpm)
        {
            // The total open time is Pulsos × (Tempo + DeadTime). For example, with Tempo 4,
            // DeadTime 1 and Pulsos 2 at 3000 rpm, the open time is 10 ms of a 40 ms cycle, which
            // is 25%.
            return GetPercentage((Pulsos * (Tempo + DeadTime)), rpm);
        }

        public void SetTempoFromPorcentageRelativeTo(decimal porcentagemBicoAberto, ushort rpm)
        {
            // This is the inverse of GetPercentageRelativeTo. For 25% at 3000 rpm with 2 pulses,
            // CalcularTempo gives 40 × 25 / 100 / 2 = 5, and subtracting a DeadTime of 1 gives 4.
            // The result is validated by the Tempo setter.
            Tempo = CalcularTempo(porcentagemBicoAberto, rpm, Pulsos) - DeadTime;
        }

        public ValidationHelpers.ValidationError ValidateAgainst(ushort rpm)
        {
            var porcentagem = GetPercentageRelativeTo(rpm);

            // The hard tier is checked first. For example, 90% passes the 0..100 Failure check but
            // fails the 0..80 range, so it returns a Warning. Each error reports 10 as its default
            // value.
            return GetRangeValidationError(porcentagem, MinimoPorcentagem, MaximoPorcentagem, 10m, ErrorLevel.Failure) ??
                   GetRangeValidationError(porcentagem, MinimoPorcentagem, MaximoRecomendadoPorcentagem, 10m, ErrorLevel.Warning);
        }

        #region Métodos de cálculo

        public static decimal CalcularTempo(decimal porcentagemBicoAberto, ushort rpm, int pulsos)
        {
            // For example, 50% at 6000 rpm with 1 pulse gives a 20 ms cycle and therefore 10 ms.
            return ((1 / (decimal)rpm) * 60 * 1000 * 2) * porcentagemBicoAberto / 100 / pulsos;
        }

        public static decimal GetPercentage(decimal tempoBicoAberto, ushort rpm)
        {
            // The cycle length in milliseconds: 3000 rpm gives 40 ms.
            var cicloCompletoDe2Giros = ((1m / rpm) * 60 * 1000 * 2);
            return tempoBicoAberto * 100 / cicloCompletoDe2Giros;
        }

        #endregion

        public TempoInjecao FromPorcentagem(byte porcentagemBicoAberto, ushort rpm, int pulsos)
        {
            // Uses none of this instance's state. The new object's DeadTime is 0, and Tempo is
            // validated before Pulsos is assigned.
            return new TempoInjecao(CalcularTempo(porcentagemBicoAberto, rpm, pulsos)) { Pulsos = pulsos };
        }
    }
}
