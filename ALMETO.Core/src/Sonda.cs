/*
 * Holds a lambda or AFR sensor reading together with its unit. The bounds, step sizes and
 * validation all depend on ValueUnit. Changing either Valor or ValueUnit revalidates against the
 * current unit's range at Failure level, with a default of 1.0 for lambda or 14.7 for AFR. Valor
 * is never converted when the unit changes; the stored number is only checked again.
 */
using System;

namespace ALMETO.Core
{
    /// <summary>
    /// Representa o resultado obtido pela Sonda Lambda/AFR na forma de nº real em lambda/AFR
    /// </summary>
    [Serializable]
    public class Sonda : ModelBase, IOperable
    {
        public const decimal MinimoValorLambda = 0.54M;
        public const decimal MaximoValorLambda = 1.25M;

        public const decimal MinimoValorAfr = 7.8M;
        public const decimal MaximoValorAfr = 18.3M;

        public enum Unit
        {
            Lambda,
            Afr
        }

        private decimal _valor;
        private Unit _unit;

        public Sonda(Unit unit)
        {
            // The unit is set first so that Valor's validation uses that unit's range. Starting at
            // the unit's minimum gives a valid value.
            ValueUnit = unit;
            Valor = (ValueUnit == Unit.Lambda) ? MinimoValorLambda : MinimoValorAfr;
        }

        /// <summary>
        /// The unit remains Lambda, so for example 14.7 gets an above-range error. A value of 0
        /// runs no validation, because the setter returns early when the value is equal.
        /// </summary>
        public Sonda(decimal valor)
        {
            Valor = valor;
        }

        public decimal Valor
        {
            get { return _valor; }
            set
            {
                if (_valor == value) return;
                _valor = value;

                ValidateValor();

                RaisePropertyChanged(() => Valor);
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
                // Because no conversion happens, switching a valid lambda value of 1.0 to Afr
                // flags it as below 7.8.
                ValidateValor();
                RaisePropertyChanged(() => ValueUnit);
            }
        }

        #region IOperable

        public decimal Value
        {
            get
            {
                return Valor;
            }
            set
            {
                Valor = value;
            }
        }

        public decimal Step
        {
            get
            {
                // Both AFR steps are 15 times the lambda steps: 0.15 against 0.01, and 1.5 against
                // 0.1.
                return ValueUnit == Unit.Lambda ? 0.01M : 0.15M;
            }
        }

        public decimal MediumStep
        {
            get
            {
                return ValueUnit == Unit.Lambda ? 0.1M : 1.5M;
            }
        }

        public decimal HighStep
        {
            get
            {
                // HighStep reuses MediumStep, so the two larger steps are always equal.
                return MediumStep;
            }
        }

        public decimal Maximo
        {
            get
            {
                return ValueUnit == Unit.Lambda ? MaximoValorLambda : MaximoValorAfr;
            }
        }

        public decimal Minimo
        {
            get
            {
                return ValueUnit == Unit.Lambda ? MinimoValorLambda : MinimoValorAfr;
            }
        }

        #endregion

        #region Métodos privados

        private void ValidateValor()
        {
            ValidateRange(() => Valor, Valor, Minimo, Maximo, ValueUnit == Unit.Lambda ? 1.0m : 14.7m, ErrorLevel.Failure);
        }

        #endregion
    }
}
