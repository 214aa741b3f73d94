/*
 * Tests the model classes built on ModelBase. A value outside its range records a
 * RangeValidationError and raises ErrorsChanged and PropertyChanged, and the error is cleared when
 * the value comes back in range. Changing the unit moves the limits without changing the value,
 * which can put the value out of range. Choice and enum checks record ChoiceValidationError, and
 * AppendError adds errors one after another. The rpm and injection-time calculations are checked
 * with worked numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALMETO.Core;
using ALMETO.Core.Resources.Strings;
using ValidationHelpers;
using Xunit;

namespace Tests
{
    public class ModelosTests
    {
        [Fact]
        public void ValorForaDaFaixaEhReportadoELimpoQuandoVolta()
        {
            var tps = new TPS();
            var errosAlterados = new List<string>();
            var propriedades = new List<string>();
            tps.ErrorsChanged += (s, e) => errosAlterados.Add(e.PropertyName);
            tps.PropertyChanged += (s, e) => propriedades.Add(e.PropertyName);

            // 120 is above TPS's 0 to 100 range.
            tps.Porcentagem = 120;

            Assert.True(tps.HasErrors);
            var erro = Assert.IsType<RangeValidationError>(Assert.Single(tps.GetErrors("Porcentagem").Cast<object>()));
            Assert.Equal(ErrorLevel.Failure, erro.Level);
            Assert.Equal(ValidationStrings.AboveRangeErrorDescription, erro.Description);
            // The limits and value come back as boxed decimals, so TPS keeps them as decimal.
            Assert.Equal(new object[] { 0m, 100m, 120m }, new[] { erro.Minimum, erro.Maximum, erro.Value });
            Assert.Contains("Porcentagem", errosAlterados);
            // Changing Porcentagem also notifies HasErrors and Value.
            Assert.Contains("HasErrors", propriedades);
            Assert.Contains("Value", propriedades);

            // Back in range, the error list for Porcentagem is removed and GetErrors returns an
            // empty sequence.
            tps.Porcentagem = 50;

            Assert.False(tps.HasErrors);
            Assert.Empty(tps.GetErrors("Porcentagem"));

            // The constructor validates too: -30 is below the minimum. GetErrors also accepts a
            // property expression.
            var ponto = new PontoIgnicao(-30);
            var abaixo = Assert.IsType<RangeValidationError>(Assert.Single(ponto.GetErrors(() => ponto.Ponto).Cast<object>()));
            Assert.Equal(ValidationStrings.BelowRangeErrorDescription, abaixo.Description);
        }

        [Fact]
        public void TempoDeInjecaoAcimaDe100PorCentoFalhaEAcimaDe80Avisa()
        {
            // A 5000 rpm o ciclo completo de 2 giros dura 24 ms.
            Assert.Equal(ErrorLevel.Failure, new TempoInjecao(25).ValidateAgainst(5000).Level);
            // 20 ms is about 83 % of the 24 ms cycle at 5000 rpm, above 80 %, so it warns; 25 ms
            // is over 100 % and fails; 12 ms is 50 % and gives null.
            Assert.Equal(ErrorLevel.Warning, new TempoInjecao(20).ValidateAgainst(5000).Level);
            Assert.Null(new TempoInjecao(12).ValidateAgainst(5000));
            // Setting Tempo by itself also records a Failure for 60 ms.
            Assert.Equal(ErrorLevel.Failure, new TempoInjecao { Tempo = 60 }.GetErrors("Tempo").Cast<ValidationError>().Single().Level);
        }

        [Fact]
        public void LimitesDaSondaEDaTemperaturaSeguemAUnidade()
        {
            // In AFR the limits are 7.8 to 18.3 with step 0.15, so 14.7 is valid.
            var sonda = new Sonda(Sonda.Unit.Afr);
            sonda.Valor = 14.7m;
            Assert.False(sonda.HasErrors);
            Assert.Equal(new[] { 7.8m, 18.3m, 0.15m }, new[] { sonda.Minimo, sonda.Maximo, sonda.Step });

            // Lambda's limits are 0.54 to 1.25, but the value stays 14.7, so it is now out of
            // range.
            sonda.ValueUnit = Sonda.Unit.Lambda;
            Assert.True(sonda.HasErrors);
            Assert.Equal(new[] { 0.54m, 1.25m, 0.01m }, new[] { sonda.Minimo, sonda.Maximo, sonda.Step });

            // 300 is within the Fahrenheit limits; switching to Celsius keeps 300 against a
            // maximum of 180.
            var temperatura = new Temperatura { ValueUnit = Temperatura.Unit.Farenheit, Graus = 300 };
            Assert.False(temperatura.HasErrors);
            temperatura.ValueUnit = Temperatura.Unit.Celsius;
            Assert.True(temperatura.HasErrors);
            Assert.Equal(180m, temperatura.Maximo);

            // Through IOperable, 70000 is clamped to 65535 and the error is still recorded.
            IOperable rpm = new RPM();
            rpm.Value = 70000;
            Assert.Equal(65535m, rpm.Value);
            Assert.True(((RPM)rpm).HasErrors);
        }

        [Fact]
        public void CalculosDeRotacaoEDeTempoDeInjecao()
        {
            // The period is 1 / rpm: 4000 gives 0.00025, and FromPeriodo turns it back into 4000.
            var rpm = new RPM(4000);
            Assert.Equal(0.00025m, rpm.GetPeriodo());
            Assert.Equal(4000, RPM.FromPeriodo(rpm.GetPeriodo()).Rotacoes);
            // 1000 / 0.5 = 2000, and 4000 × 2 = 8000.
            Assert.Equal(2000, RPM.GetRotacoes(1000, 0.5m));
            Assert.Equal(8000m, rpm.GetRotacoesIn(2));
            // Zero rpm makes the round trip back to zero without throwing.
            Assert.Equal(0, RPM.FromPeriodo(new RPM(0).GetPeriodo()).Rotacoes);

            // 50 % of the 24 ms cycle at 5000 rpm is 12 ms; a third argument of 2 halves it to 6
            // ms.
            Assert.Equal(12m, TempoInjecao.CalcularTempo(50, 5000, 1));
            Assert.Equal(6m, TempoInjecao.CalcularTempo(50, 5000, 2));
            Assert.Equal(50m, TempoInjecao.GetPercentage(12, 5000));

            // With a dead time of 1, 50 % at 5000 rpm sets 12 − 1 = 11 ms, and the percentage read
            // back is 50 again.
            var tempo = new TempoInjecao { DeadTime = 1 };
            tempo.SetTempoFromPorcentageRelativeTo(50, 5000);
            Assert.Equal(11m, tempo.Tempo);
            Assert.Equal(50m, tempo.GetPercentageRelativeTo(5000));
            Assert.Equal(40m, tempo.FromPorcentagem(40, 5000, 2).GetPercentageRelativeTo(5000));
        }

        [Fact]
        public void EscolhaEnumEErroAcrescentado()
        {
            var modelo = new Modelo();

            // 5 is not one of 4, 6 and 8, so a Warning lists the allowed values as boxed ints; 6
            // clears it.
            modelo.ValidarCilindros(5);
            var escolha = Assert.IsType<ChoiceValidationError>(Assert.Single(modelo.GetErrors("Cilindros").Cast<object>()));
            Assert.Equal(ErrorLevel.Warning, escolha.Level);
            Assert.Equal(new object[] { 4, 6, 8 }, escolha.Choices);
            modelo.ValidarCilindros(6);
            Assert.False(modelo.HasErrors);

            // 7 is not a declared Sonda.Unit, so the choices are the enum's members, Lambda then
            // Afr.
            modelo.ValidarUnidade((Sonda.Unit)7);
            var enumerado = Assert.IsType<ChoiceValidationError>(Assert.Single(modelo.GetErrors("Unidade").Cast<object>()));
            Assert.Equal(new object[] { Sonda.Unit.Lambda, Sonda.Unit.Afr }, enumerado.Choices);
            modelo.ValidarUnidade(Sonda.Unit.Afr);
            Assert.False(modelo.HasErrors);

            // AppendError keeps earlier errors, so both stay in the order they were added.
            modelo.AppendError("Cilindros", new ValidationError(ErrorLevel.Warning, "primeiro"));
            modelo.AppendError("Cilindros", new ValidationError(ErrorLevel.Failure, "segundo"));
            Assert.Equal(new[] { "primeiro", "segundo" }, modelo.GetErrors("Cilindros").Cast<ValidationError>().Select(n => n.Description));
        }

        /// <summary>
        /// Test-only model. Its properties only name the errors through expressions; the value
        /// under test is passed in separately.
        /// </summary>
        private class Modelo : ModelBase
        {
            public int Cilindros { get; set; }

            public Sonda.Unit Unidade { get; set; }

            public void ValidarCilindros(int valor)
            {
                ValidateChoice(() => Cilindros, valor, new[] { 4, 6, 8 }, ErrorLevel.Warning);
            }

            public void ValidarUnidade(Sonda.Unit valor)
            {
                ValidateEnum(() => Unidade, valor, ErrorLevel.Failure);
            }
        }
    }
}
