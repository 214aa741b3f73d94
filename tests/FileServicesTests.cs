/*
 * Tests FileServices Export and Import against a temporary file. xUnit creates a new instance for
 * each test, so each test gets its own file name, and Dispose resets LengthUnit and deletes the
 * file.
 */
using System;
using System.IO;
using System.Linq;
using EGS_PRO.Domain;
using EGS_PRO.Services.Implementation;
using EGS_PRO.Settings;
using Xunit;

// EGSSettings.Default e a unidade na porta serial são um só para todos os testes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class FileServicesTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps names unique between tests; File.Delete does not throw when a test never
        /// created the file.
        /// </summary>
        private readonly string _caminho = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".egs");
        private readonly FileServices _arquivos = new FileServices();

        public void Dispose()
        {
            EGSSettings.Default.LengthUnit = LengthUnits.Centimeters;
            File.Delete(_caminho);
        }

        [Fact]
        public void ExportEImportDevolvemOMesmoAjuste()
        {
            var ajuste = Ajustes.Exemplo();

            _arquivos.Export(ajuste, _caminho);

            var bytes = File.ReadAllBytes(_caminho);
            // An exported file starts with the ASCII header "EGS2" and is 52 bytes long, header
            // included.
            Assert.Equal("EGS2", new string(bytes.Take(4).Select(n => (char)n).ToArray()));
            Assert.Equal(52, bytes.Length);
            Assert.Equal(".egs", _arquivos.Extension);
            Assert.Equal(Ajustes.Campos(ajuste), Ajustes.Campos(_arquivos.Import(_caminho)));
        }

        [Fact]
        public void EmPolegadasOsDiametrosSaoGravadosEmCentimetrosELidosEmPolegadas()
        {
            EGSSettings.Default.LengthUnit = LengthUnits.Inches;
            var ajuste = Ajustes.Exemplo();
            ajuste.Geral.ConfiguracaoSensorVelocidade.DiametroRodaTracao = 25m;

            _arquivos.Export(ajuste, _caminho);

            // 25 in is 63.5 cm, so the file holds 635 (tenths of a centimeter) as a little-endian
            // ushort at offset 47, whatever unit is selected.
            Assert.Equal(635, BitConverter.ToUInt16(File.ReadAllBytes(_caminho), 47));
            // Import converts back: 635 gives 63.5 cm, which gives 25 in.
            Assert.Equal(25m, _arquivos.Import(_caminho).Geral.ConfiguracaoSensorVelocidade.DiametroRodaTracao);
        }

        [Fact]
        public void ImportaArquivoEGS1SemCabecalho()
        {
            // Builds a 469-byte EGS1 file with no header: brightness 5, flags 0x0007, DCA 300,
            // sensitivity 9, fifteen ushorts 1 to 15, force 80, cylinders 4, and 429 zero bytes.
            using (var writer = new BinaryWriter(File.Create(_caminho)))
            {
                writer.Write((byte)5);
                writer.Write((ushort)0x0007);
                writer.Write((ushort)300);
                writer.Write((ushort)9);
                for (var i = 0; i < 15; i++)
                    writer.Write((ushort)(i + 1));
                writer.Write((ushort)80);
                writer.Write((byte)4);
                writer.Write(new byte[429]);
            }

            var geral = _arquivos.Import(_caminho).Geral;

            // Flags 0x0007 set the calibration, display and actuation bits, so all three read as
            // true or 1; the force 80 is read as 8.
            Assert.Equal(new object[] { (byte)5, true, TipoExibicao.Digital, TipoAtuacao.Velocidade, (ushort)300, (byte)9, 8m, (byte)4 },
                new object[] { geral.BrilhoLCD, geral.StrainGageCalibrado, geral.TipoExibicao, geral.TipoAtuacao, geral.ValorDca, geral.SensibilidadeStrainGage, geral.ForcaAtuacao, geral.NumCilindros });
            // The fifteen ushorts are five cut times, then five rearm times, then five speeds, so
            // gear 0 gets 1, 6 and 11, with the times read in thousandths.
            Assert.Equal(new[] { 0.001m, 0.006m, 11 }, new[] { geral.ConfiguracoesMarchas[0].TempoCorte, geral.ConfiguracoesMarchas[0].TempoRearme, geral.ConfiguracoesMarchas[0].RotacaoMinima });
            Assert.Equal(5, geral.ConfiguracoesMarchas.Count);
            Assert.NotNull(geral.ConfiguracaoSensorVelocidade);
        }

        [Fact]
        public void ArquivoInexistenteOuDanificadoDaNull()
        {
            // A missing file gives null rather than an exception, and so do a three-byte file and
            // an "EGS2" header with too few bytes after it.
            Assert.Null(_arquivos.Import(_caminho));

            File.WriteAllBytes(_caminho, new byte[] { 1, 2, 3 });
            Assert.Null(_arquivos.Import(_caminho));

            File.WriteAllBytes(_caminho, new byte[] { (byte)'E', (byte)'G', (byte)'S', (byte)'2', 1, 2, 3 });
            Assert.Null(_arquivos.Import(_caminho));
        }
    }
}
