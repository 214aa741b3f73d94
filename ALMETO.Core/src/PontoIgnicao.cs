using System;

namespace ALMETO.Core
{
    /// <summary>
    /// Indica o ponde do Distribuidor (um dispositivo eletromecânico) do sistema de ignição. Varia entre -20° e +60°.
    /// </summary>
    [Serializable]
    public class PontoIgnicao : ModelBase
    {
        public const decimal DefaultPonto = 0;
        public const decimal MaximoPonto = 60;
        public const decimal MinimoPonto = -20;
        /// <summary>
        /// The recommended bounds equal the hard bounds, so an out-of-range value is always
        /// reported as Failure and the Warning level is never reached.
        /// </summary>
        public const decimal MaximoRecomendadoPonto = 60;
        public const decimal MinimoRecomendadoPonto = -20;

        private decimal _ponto;
        private decimal _ajusteRapido;

        public PontoIgnicao()
        {
        }

        public PontoIgnicao(decimal ponto)
        {
            Ponto = ponto;
        }

        /// <summary>
        /// Indica a diferença do PMS em relação ao cruzamento do zero. Varia de -20 a 60, discretos.
        /// </summary>
        public decimal Ponto
        {
            get { return _ponto; }
            set
            {
                // Equality guard: an unchanged value is neither revalidated nor notified.
                // Constructing with 0 therefore runs no validation.
                if (_ponto == value) return;
                _ponto = value;
                // The out-of-range value is still stored; the problem is only reported through the
                // errors container.
                ValidateRange(() => Ponto, Ponto, MinimoPonto, MaximoPonto, MinimoRecomendadoPonto, MaximoRecomendadoPonto,
                              DefaultPonto,
                              ErrorLevel.Failure, ErrorLevel.Warning);
                RaisePropertyChanged(() => Ponto);
            }
        }

        /// <summary>
        /// Indica o valor do ajuste rápido do ponto.
        /// </summary>
        public decimal AjusteRapido
        {
            get { return _ajusteRapido; }
            set
            {
                // No range check is applied to this value.
                if (_ajusteRapido == value) return;
                _ajusteRapido = value;
                RaisePropertyChanged(() => AjusteRapido);
            }
        }
    }
}
