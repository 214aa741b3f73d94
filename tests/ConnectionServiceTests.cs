/*
 * Round trip through the emulated EGS2 unit on the serial port. The test sends the sample
 * adjustment, reads it back and compares every field, then checks that a null unit kind reads
 * nothing and that diameters are converted when the length unit is inches.
 */
using System;
using EGS_PRO.Services.Implementation;
using EGS_PRO.Settings;
using Xunit;

namespace Tests
{
    public class ConnectionServiceTests
    {
        [Fact]
        public void ConectaEnviaELeDeVoltaOAjusteDaUnidadeEGS2()
        {
            // Fora de stubs/egs-device.sh a porta serial seria a do console da máquina: não é sondada.
            Assert.True(Environment.GetEnvironmentVariable("EGS_DEVICE") == "egs2", "Rode os testes com stubs/egs-device.sh egs2 dotnet test.");
            var conexao = new ConnectionService();
            Assert.True(conexao.Conectar());
            try
            {
                Assert.True(conexao.IsConectado);
                var ajuste = Ajustes.Exemplo();

                conexao.Enviar(ajuste, true);

                Assert.Equal(Ajustes.Campos(ajuste), Ajustes.Campos(conexao.Receber(true)));
                // With null, Receber returns null instead of an adjustment.
                Assert.Null(conexao.Receber(null));
                EGSSettings.Default.LengthUnit = LengthUnits.Inches;
                // The sample's 63.5 cm traction diameter reads back as 63.5 / 2.54 = 25 when
                // inches are selected.
                Assert.Equal(25m, conexao.Receber(true).Geral.ConfiguracaoSensorVelocidade.DiametroRodaTracao);
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see centimeters and the port
                // is released.
                EGSSettings.Default.LengthUnit = LengthUnits.Centimeters;
                conexao.Desconectar();
            }
            Assert.False(conexao.IsConectado);
        }
    }
}
