/*
 * Holds a pedal position as a percentage from 0 to 100 and exposes it through IOperable. Setting
 * Porcentagem validates it at Failure level and raises change notifications for both Porcentagem
 * and Value. Value passes values straight through without clamping, so an out-of-range number is
 * stored and flagged rather than rejected.
 */
using System;
using ALMETO.Core.Resources.Strings;

namespace ALMETO.Core
{
    /// <summary>
    /// Representa o percentual do Pedal de determinado carro
    /// </summary>
    [Serializable]
    public class TPS : ModelBase, IOperable
    {
        public const decimal DefaultPorcentagem = 0;
        public const decimal MaximoPorcentagem = 100;
        public const decimal MinimoPorcentagem = 0;
        /// <summary>
        /// Starts at 0, which is within range, so skipping validation at construction leaves no
        /// error missed.
        /// </summary>
        private decimal _porcentagem;

        public TPS()
        {
        }

        public TPS(decimal porcentagem)
            : this()
        {
            // new TPS(0) runs no validation, because the setter returns early when the value is
            // equal.
            Porcentagem = porcentagem;
        }

        public decimal Porcentagem
        {
            get { return _porcentagem; }
            set
            {
                if (_porcentagem == value) return;
                _porcentagem = value;
                // Only one tier is used, and the error's default is 0.
                ValidateRange(() => Porcentagem, Porcentagem, MinimoPorcentagem, MaximoPorcentagem, DefaultPorcentagem,
                              ErrorLevel.Failure);
                RaisePropertyChanged(() => Porcentagem);
                RaisePropertyChanged(() => Value);
            }
        }

        #region IOperable

        public decimal Value
        {
            get
            {
                return Porcentagem;
            }
            set
            {
                Porcentagem = value;
            }
        }

        public decimal Step
        {
            get
            {
                // Step, MediumStep and HighStep are 0.1, 1 and 10 percentage points.
                return .1M;
            }
        }

        public decimal MediumStep
        {
            get { return 1M; }
        }

        public decimal HighStep
        {
            get { return 10M; }
        }

        public decimal Maximo
        {
            get
            {
                return MaximoPorcentagem;
            }
        }

        public decimal Minimo
        {
            get
            {
                return MinimoPorcentagem;
            }
        }

        #endregion
    }
}
