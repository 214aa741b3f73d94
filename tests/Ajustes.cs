/*
 * Helpers for tests. Exemplo builds a sample adjustment in which every field differs from its
 * default. Campos flattens an adjustment into an ordered array: general fields first, then
 * speed-sensor fields, then three values per gear. This lets Assert.Equal compare two adjustments
 * field by field and point to the first one that differs.
 */
using System.Linq;
using EGS_PRO.Domain;

namespace Tests
{
    internal static class Ajustes
    {
        public static AjusteStrainGage Exemplo()
        {
            var geral = new Geral
            {
                StrainGageCalibrado = true,
                TipoExibicao = TipoExibicao.Digital,
                TipoAtuacao = TipoAtuacao.Velocidade,
                NumCilindros = 6,
                BrilhoLCD = 7,
                ValorDca = 512,
                ForcaAtuacao = 12.5m,
                SensibilidadeStrainGage = 20,
                ConfiguracaoSensorVelocidade = new ConfiguracaoSensorVelocidade
                {
                    SensorVelocidadeAtivo = true,
                    PulsosRodaTracao = 4,
                    PulsosRodaLivre = 2,
                    DiametroRodaTracao = 63.5m,
                    DiametroRodaLivre = 60.2m,
                    TipoCambio = TipoCambio.RodaSuperior,
                    TipoSensor = TipoSensor.Potencia
                }
            };
            // Five gears, matching the five in Geral's documentation.
            for (var i = 0; i < 5; i++)
            {
                // Each gear gets distinct values, so a swapped or shifted gear fails the
                // comparison; i = 2 gives TempoCorte 0.12, TempoRearme 0.22 and RotacaoMinima
                // 3200.
                geral.ConfiguracoesMarchas.Add(new ConfiguracaoMarcha { TempoCorte = 0.1m + i / 100m, TempoRearme = 0.2m + i / 100m, RotacaoMinima = (ushort)(3000 + 100 * i) });
            }
            return new AjusteStrainGage { Geral = geral };
        }

        public static object[] Campos(AjusteStrainGage ajuste)
        {
            var geral = ajuste.Geral;
            // The speed sensor must be set, or reading its fields below throws
            // NullReferenceException.
            var sensor = geral.ConfiguracaoSensorVelocidade;
            return new object[]
                {
                    geral.StrainGageCalibrado, geral.TipoExibicao, geral.TipoAtuacao, geral.NumCilindros, geral.BrilhoLCD, geral.ValorDca, geral.ForcaAtuacao, geral.SensibilidadeStrainGage,
                    sensor.SensorVelocidadeAtivo, sensor.PulsosRodaTracao, sensor.PulsosRodaLivre, sensor.DiametroRodaTracao, sensor.DiametroRodaLivre, sensor.TipoCambio, sensor.TipoSensor
                }
                .Concat(geral.ConfiguracoesMarchas.SelectMany(n => new object[] { n.TempoCorte, n.TempoRearme, n.RotacaoMinima }))
                .ToArray();
        }
    }
}
