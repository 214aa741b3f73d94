/*
 * Imports a settings file, connects to the unit, sends the settings and reads them back, then
 * prints a summary of what was read and exports it to the output path. The connection is opened
 * only after a successful import and is closed in a finally block. Exit code 2 means bad usage; 1
 * means a failed import, connection or read-back; 0 means success.
 */
using System;
using EGS_PRO.Domain;
using EGS_PRO.Services.Implementation;

namespace EgsExample
{
    /// <summary>
    /// Importa um arquivo .egs, envia-o à unidade EGS, lê a unidade de volta e exporta o que leu.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly three arguments are needed, and the first must be "egs1" or "egs2". For
            // example, "egs3 a.egs b.egs" prints the usage line and returns 2.
            if (args.Length != 3 || (args[0] != "egs1" && args[0] != "egs2"))
            {
                Console.Error.WriteLine("uso: EgsExample.exe egs1|egs2 ENTRADA.egs SAIDA.egs");
                return 2;
            }
            // The same flag goes to both Enviar and Receber, so the send and the read use the same
            // unit variant.
            var isEGS2 = args[0] == "egs2";
            var arquivos = new FileServices();

            var ajuste = arquivos.Import(args[1]);
            if (ajuste == null)
            {
                Console.Error.WriteLine("Não foi possível ler o arquivo {0}.", args[1]);
                return 1;
            }

            var conexao = new ConnectionService();
            if (!conexao.Conectar())
            {
                Console.Error.WriteLine("Nenhuma unidade EGS respondeu na porta serial.");
                return 1;
            }
            // Declared outside the try so it can still be checked after the finally block runs.
            AjusteStrainGage lido;
            try
            {
                conexao.Enviar(ajuste, isEGS2);
                lido = conexao.Receber(isEGS2);
            }
            finally
            {
                // Runs even if Enviar or Receber throws, so the connection is released; any
                // exception still leaves Main.
                conexao.Desconectar();
            }
            if (lido == null)
            {
                Console.Error.WriteLine("A unidade não respondeu à leitura.");
                return 1;
            }

            Imprimir(lido.Geral);
            // Exports the settings read back from the unit, not the imported ones.
            arquivos.Export(lido, args[2]);
            Console.WriteLine("Exportado para {0}.", args[2]);
            return 0;
        }

        private static void Imprimir(Geral geral)
        {
            Console.WriteLine("Brilho do LCD: {0}", geral.BrilhoLCD);
            Console.WriteLine("Strain gage calibrado: {0}, sensibilidade: {1}, valor do DAC: {2}", geral.StrainGageCalibrado, geral.SensibilidadeStrainGage, geral.ValorDca);
            Console.WriteLine("Exibição: {0}, atuação: {1}, força de atuação: {2}", geral.TipoExibicao, geral.TipoAtuacao, geral.ForcaAtuacao);
            Console.WriteLine("Cilindros: {0}", geral.NumCilindros);
            for (var i = 0; i < geral.ConfiguracoesMarchas.Count; i++)
            {
                var marcha = geral.ConfiguracoesMarchas[i];
                // Gear numbers are printed 1-based, so index 0 is shown as "Marcha 1".
                Console.WriteLine("Marcha {0}: corte {1} s, rearme {2} s, rotação mínima {3}", i + 1, marcha.TempoCorte, marcha.TempoRearme, marcha.RotacaoMinima);
            }
            var sensor = geral.ConfiguracaoSensorVelocidade;
            Console.WriteLine("Sensor de velocidade ativo: {0}, câmbio: {1}, sensor: {2}", sensor.SensorVelocidadeAtivo, sensor.TipoCambio, sensor.TipoSensor);
            Console.WriteLine("Roda de tração: {0} pulsos, diâmetro {1}; roda livre: {2} pulsos, diâmetro {3}", sensor.PulsosRodaTracao, sensor.DiametroRodaTracao, sensor.PulsosRodaLivre, sensor.DiametroRodaLivre);
        }
    }
}
