/*
 * Holds a revolutions-per-minute count as a ushort, validated against 0..20000. It is also exposed
 * through IOperable as a decimal Value with step sizes and bounds. Setting Rotacoes validates the
 * value and raises change notifications for both Rotacoes and Value. Static helpers convert
 * between rpm and the period of one revolution in minutes.
 */
using System;
using ALMETO.Core.Resources.Strings;

namespace ALMETO.Core
{
    /// <summary>
    /// Representação do número de rotações por minuto (RPM), que vai de 0 a 20 mil.
    /// </summary>
    [Serializable]
    public class RPM : ModelBase, IOperable
    {
        public const ushort DefaultRotacao = 400;
        public const ushort MaximoRotacao = 20000;
        public const ushort MinimoRotacao = 0;
        public const ushort MaximoRecomendadoRotacao = 20000;
        /// <summary>
        /// Starts at 400 without running validation. new RPM(400) also runs none, because the
        /// setter returns early on an equal value.
        /// </summary>
        private ushort _rotacoes = DefaultRotacao;

        #region Construtores

        /// <summary>
        /// FromPeriodo(0.5) calls GetRotacoes(1, 0.5), which gives 2 rpm. A period of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static RPM FromPeriodo(decimal minutos)
        {
            return new RPM(1, minutos);
        }

        public RPM()
        {
        }

        public RPM(ushort rotacoes)
        {
            Rotacoes = rotacoes;
        }

        public RPM(ushort rotacoes, decimal minutos)
            : this(GetRotacoes(rotacoes, minutos))
        {
        }

        #endregion

        /// <summary>
        /// Nº de rotações por minuto.
        /// </summary>
        public ushort Rotacoes
        {
            get { return _rotacoes; }
            set
            {
                if (_rotacoes == value) return;
                _rotacoes = value;
                // The recommended range equals the hard range, so only the Failure tier can ever
                // produce an error.
                ValidateRange(() => Rotacoes, Rotacoes, MinimoRotacao, MaximoRotacao, MinimoRotacao, MaximoRecomendadoRotacao, DefaultRotacao, ErrorLevel.Failure, ErrorLevel.Unknown);
                RaisePropertyChanged(() => Rotacoes);
                // Value is raised too because it mirrors Rotacoes.
                RaisePropertyChanged(() => Value);
            }
        }

        #region Métodos

        public decimal GetPeriodo()
        {
            return GetPeriodo(_rotacoes);
        }

        public decimal GetRotacoesIn(decimal minutos)
        {
            // For example, 3000 rpm over 0.5 minutes gives 1500 revolutions.
            return Rotacoes * minutos;
        }

        public static decimal GetPeriodo(ushort rpm)
        {
            // 0 rpm returns decimal.MaxValue instead of dividing by zero.
            if (rpm == 0) return decimal.MaxValue;
            // For example, 400 rpm gives 0.0025 minutes per revolution.
            return 1 / (decimal)rpm;
        }

        public static ushort GetRotacoes(ushort rpm, decimal minutos)
        {
            // The decimal result is truncated toward zero, so 100 / 3 = 33.33 becomes 33. A result
            // above 65535 throws OverflowException, because decimal conversions are checked.
            return (ushort)(rpm / minutos);
        }

        #endregion

        #region IOperable

        public decimal Value
        {
            get
            {
                return Rotacoes;
            }
            set
            {
                var actual = value;
                // The value is clamped to the ushort range before rounding so the cast cannot
                // overflow. For example, 70000 becomes 65535, which validation then flags as above
                // 20000, and a negative value becomes 0.
                if (actual > ushort.MaxValue)
                    actual = ushort.MaxValue;
                else if (actual < 0)
                    actual = 0;
                // Math.Round on a decimal rounds halves to even, so 2.5 becomes 2 and 3.5 becomes
                // 4.
                Rotacoes = (ushort)Math.Round(actual);
            }
        }

        public decimal Step
        {
            get { return 100; }
        }

        public decimal MediumStep
        {
            get { return 1000; }
        }

        public decimal HighStep
        {
            // HighStep is the same as MediumStep.
            get { return 1000; }
        }

        public decimal Maximo
        {
            get { return MaximoRotacao; }
        }

        public decimal Minimo
        {
            get { return MinimoRotacao; }
        }

        #endregion

        #region OVERRIDES

        public override string ToString()
        {
            return Rotacoes.ToString();
        }

        #endregion
    }
}
