/*
 * Reads and writes strain-gage adjustment files in a fixed binary layout. Import checks for a
 * four-character "EGS2" header and passes the reader to the EGS2 parser. Without that header, it
 * rewinds and uses the headerless EGS1 parser. Both parsers read raw fields in sequence and build
 * domain objects through shared private helpers: flag-bit decoding, milliseconds to seconds,
 * tenths to decimals and length units. Export writes only the EGS2 layout, packing flags back into
 * one ushort and scaling values to integers. The diameter helpers consult the global EGSSettings
 * length unit, so the same file yields different numbers depending on that setting.
 */
using System;
using System.Collections;
using System.IO;
using EGS_PRO.Domain;
using EGS_PRO.Services.Iterfaces;
using EGS_PRO.Settings;
using StreamExtensions;

namespace EGS_PRO.Services.Implementation
{
    public class FileServices : IFileServices
    {
        /// <summary>
        /// Returns null when the path doesn't exist, when opening or reading raises an IOException,
        /// or when the chosen parser fails. Otherwise it returns an AjusteStrainGage whose Geral
        /// holds five gear configurations.
        /// </summary>
        public AjusteStrainGage Import(string caminho)
        {
            if (!File.Exists(caminho)) return null;

            try
            {
                using (var reader = new ExtendedBinaryReader(new BufferedStream(File.OpenRead(caminho))))
                {
                    // The header decides the layout. An EGS1 file has no header, so these four
                    // characters are really its first data bytes.
                    string cabecalho = reader.ReadString(4);

                    if (cabecalho == "EGS2")
                        return ImportMapaEGS2(reader);

                    // EGS1 data starts at byte zero, so rewinding lets the EGS1 parser re-read the
                    // bytes the header check consumed.
                    reader.BaseStream.Position = 0;
                    return ImportMapaEGS1(reader);
                }
            }
            catch (IOException)
            {
                // Only I/O errors are caught here. Format errors raised during parsing are caught
                // inside the two parsers, which return null themselves.
                return null;
            }
        }

        /// <summary>
        /// Fields are read in fixed order, and each ushort is two bytes. The order is the
        /// brightness byte, the flag word, calibration, the strain gage value, five cut times, five
        /// rearm times, five minimum rpms, force and cylinder count: 40 bytes in all. Any
        /// exception, including a short file, yields null.
        /// </summary>
        public AjusteStrainGage ImportMapaEGS1(ExtendedBinaryReader reader)
        {
            try
            {
                //Geral
                var brilhoLCD = reader.ReadByte();
                // Flag word whose bits are decoded in ConverterGeralEGS1.
                var strainGageCalibrado = reader.ReadUInt16();
                var calibracao = reader.ReadUInt16();
                var valorStrainGage = reader.ReadUInt16();

                // Per-gear values are stored grouped by kind: all five cut times, then the rearm
                // times, then the rpms. ConverterConfig regroups them per gear below.
                var corteComutadorM1 = reader.ReadUInt16();
                var corteComutadorM2 = reader.ReadUInt16();
                var corteComutadorM3 = reader.ReadUInt16();
                var corteComutadorM4 = reader.ReadUInt16();
                var corteComutadorM5 = reader.ReadUInt16();
                var rearmeComutadorM1 = reader.ReadUInt16();
                var rearmeComutadorM2 = reader.ReadUInt16();
                var rearmeComutadorM3 = reader.ReadUInt16();
                var rearmeComutadorM4 = reader.ReadUInt16();
                var rearmeComutadorM5 = reader.ReadUInt16();

                var corteRpmM1 = reader.ReadUInt16();
                var corteRpmM2 = reader.ReadUInt16();
                var corteRpmM3 = reader.ReadUInt16();
                var corteRpmM4 = reader.ReadUInt16();
                var corteRpmM5 = reader.ReadUInt16();

                var forcaAtuacao = reader.ReadUInt16();
                var numCilindros = reader.ReadByte();

                // Consumes the 429-byte block that follows the fields; its contents are not
                // interpreted.
                reader.SkipBytes(429);

                Geral geral = ConverterGeralEGS1(strainGageCalibrado, numCilindros, brilhoLCD, calibracao, forcaAtuacao, valorStrainGage);
                // EGS1 carries no speed-sensor data, so a default-constructed sensor configuration
                // is attached; Export later reads its properties.
                geral.ConfiguracaoSensorVelocidade = new ConfiguracaoSensorVelocidade();

                ConfiguracaoMarcha m1 = ConverterConfig(corteComutadorM1, rearmeComutadorM1, corteRpmM1);
                ConfiguracaoMarcha m2 = ConverterConfig(corteComutadorM2, rearmeComutadorM2, corteRpmM2);
                ConfiguracaoMarcha m3 = ConverterConfig(corteComutadorM3, rearmeComutadorM3, corteRpmM3);
                ConfiguracaoMarcha m4 = ConverterConfig(corteComutadorM4, rearmeComutadorM4, corteRpmM4);
                ConfiguracaoMarcha m5 = ConverterConfig(corteComutadorM5, rearmeComutadorM5, corteRpmM5);

                // Insertion order puts gear 1 at index 0, which Export relies on when it reads
                // indexes 0 to 4.
                geral.ConfiguracoesMarchas.Add(m1);
                geral.ConfiguracoesMarchas.Add(m2);
                geral.ConfiguracoesMarchas.Add(m3);
                geral.ConfiguracoesMarchas.Add(m4);
                geral.ConfiguracoesMarchas.Add(m5);

                return new AjusteStrainGage
                {
                    Geral = geral
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Called after the header is consumed. The first 40 bytes match EGS1, followed by two
        /// pulse counts, one padding byte, two diameters and the mode byte: 48 bytes before the
        /// skipped block.
        /// </summary>
        public AjusteStrainGage ImportMapaEGS2(ExtendedBinaryReader reader)
        {
            try
            {
                //Geral
                var brilhoLCD = reader.ReadByte();
                var strainGageCalibrado = reader.ReadUInt16();
                var calibracao = reader.ReadUInt16();
                var valorStrainGage = reader.ReadUInt16();

                var corteComutadorM1 = reader.ReadUInt16();
                var corteComutadorM2 = reader.ReadUInt16();
                var corteComutadorM3 = reader.ReadUInt16();
                var corteComutadorM4 = reader.ReadUInt16();
                var corteComutadorM5 = reader.ReadUInt16();
                var rearmeComutadorM1 = reader.ReadUInt16();
                var rearmeComutadorM2 = reader.ReadUInt16();
                var rearmeComutadorM3 = reader.ReadUInt16();
                var rearmeComutadorM4 = reader.ReadUInt16();
                var rearmeComutadorM5 = reader.ReadUInt16();

                var corteRpmM1 = reader.ReadUInt16();
                var corteRpmM2 = reader.ReadUInt16();
                var corteRpmM3 = reader.ReadUInt16();
                var corteRpmM4 = reader.ReadUInt16();
                var corteRpmM5 = reader.ReadUInt16();

                var forcaAtuacao = reader.ReadUInt16();
                var numCilindros = reader.ReadByte();
                var pulsosRodaTracao = reader.ReadByte();
                var pulsosRodaLivre = reader.ReadByte();

                // Padding byte. Export writes a zero here so the diameters that follow stay
                // aligned.
                reader.SkipBytes(1);

                // Diameters are stored as tenths of centimetres. Raw 660 becomes 66.0, or 26.0
                // when the setting is inches.
                var diametroRodaTracao = VerefyUnitRead(ConvertUShortToDecimal(reader.ReadUInt16()));
                var diametroRodaLivre = VerefyUnitRead(ConvertUShortToDecimal(reader.ReadUInt16()));
                // Holds the numeric TipoAtuacao value. EGS1 takes the actuation type from a flag
                // bit instead.
                var modoAtuacao = reader.ReadByte();

                reader.SkipBytes(429);

                ConfiguracaoSensorVelocidade sensor = ConverterConfiguracaoSensorVelocidade(strainGageCalibrado, pulsosRodaTracao, pulsosRodaLivre, diametroRodaTracao, diametroRodaLivre);
                // Both converters receive the same flag word but read different bits from it.
                Geral geral = ConverterGeralEGS2(strainGageCalibrado, numCilindros, brilhoLCD, calibracao, forcaAtuacao, valorStrainGage, modoAtuacao, sensor);

                ConfiguracaoMarcha m1 = ConverterConfig(corteComutadorM1, rearmeComutadorM1, corteRpmM1);
                ConfiguracaoMarcha m2 = ConverterConfig(corteComutadorM2, rearmeComutadorM2, corteRpmM2);
                ConfiguracaoMarcha m3 = ConverterConfig(corteComutadorM3, rearmeComutadorM3, corteRpmM3);
                ConfiguracaoMarcha m4 = ConverterConfig(corteComutadorM4, rearmeComutadorM4, corteRpmM4);
                ConfiguracaoMarcha m5 = ConverterConfig(corteComutadorM5, rearmeComutadorM5, corteRpmM5);

                geral.ConfiguracoesMarchas.Add(m1);
                geral.ConfiguracoesMarchas.Add(m2);
                geral.ConfiguracoesMarchas.Add(m3);
                geral.ConfiguracoesMarchas.Add(m4);
                geral.ConfiguracoesMarchas.Add(m5);

                return new AjusteStrainGage
                {
                    Geral = geral
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes the flag word through BitArray: index 0 is calibrated, 1 is digital versus
        /// graphic display, and 2 is speed versus clutch-rotation actuation. Since bits come from
        /// BitConverter.GetBytes, index n is bit n of the value on little-endian machines. Force is
        /// stored in tenths, so 125 becomes 12.5. Sensitivity is cast to byte without the +1
        /// applied for EGS2.
        /// </summary>
        private Geral ConverterGeralEGS1(ushort strainGageCalibrado, byte numCilindros, byte brilhoLcd, ushort valorDac, ushort forcaAtuacao, ushort sensibilidadeStrainGage)
        {
            var array = new BitArray(BitConverter.GetBytes(strainGageCalibrado));
            return new Geral
            {
                StrainGageCalibrado = array[0],
                TipoExibicao = array[1] ? TipoExibicao.Digital : TipoExibicao.Grafico,
                TipoAtuacao = array[2] ? TipoAtuacao.Velocidade : TipoAtuacao.RotacaoEmbreagem,
                NumCilindros = numCilindros,
                BrilhoLCD = brilhoLcd,
                ValorDca = valorDac,
                ForcaAtuacao = forcaAtuacao / 10M,
                SensibilidadeStrainGage = (byte)(sensibilidadeStrainGage),
            };
        }

        /// <summary>
        /// Bits 0 and 1 are decoded as in EGS1, but the actuation type comes from the mode byte.
        /// Enum.Parse on its decimal string maps the number to the member with that underlying
        /// value. Sensitivity is stored zero-based, so raw 4 becomes 5, and Export subtracts 1
        /// again.
        /// </summary>
        private Geral ConverterGeralEGS2(ushort strainGageCalibrado, byte numCilindros, byte brilhoLcd, ushort valorDac, ushort forcaAtuacao, ushort sensibilidadeStrainGage, byte modoAtuacao, ConfiguracaoSensorVelocidade configuracaoSensorVelocidade)
        {
            var array = new BitArray(BitConverter.GetBytes(strainGageCalibrado));
            return new Geral
            {
                StrainGageCalibrado = array[0],
                TipoExibicao = array[1] ? TipoExibicao.Digital : TipoExibicao.Grafico,
                TipoAtuacao = (TipoAtuacao)Enum.Parse(typeof(TipoAtuacao),modoAtuacao.ToString()),
                NumCilindros = numCilindros,
                BrilhoLCD = brilhoLcd,
                ValorDca = valorDac,
                ForcaAtuacao = forcaAtuacao / 10M,
                SensibilidadeStrainGage = (byte)(sensibilidadeStrainGage + 1),
                ConfiguracaoSensorVelocidade = configuracaoSensorVelocidade,
            };
        }

        /// <summary>
        /// Raw times are milliseconds: 1500 becomes 1.5.
        /// </summary>
        private decimal ConverteTempo(ushort valor)
        {
            return valor / 1000m;
        }

        private ConfiguracaoMarcha ConverterConfig(ushort tempoCorte, ushort tempoRearme, ushort rotacaoMinima)
        {
            return new ConfiguracaoMarcha
            {
                TempoCorte = ConverteTempo(tempoCorte),
                TempoRearme = ConverteTempo(tempoRearme),
                RotacaoMinima = rotacaoMinima
            };
        }

        /// <summary>
        /// Here bit 2 means sensor active, the same bit EGS1 reads as actuation type. Bit 3 selects
        /// upper versus lower wheel, and bit 6 selects power versus switch sensor; bits 4 and 5 are
        /// not read.
        /// </summary>
        private ConfiguracaoSensorVelocidade ConverterConfiguracaoSensorVelocidade(ushort strainGageCalibrado, byte pulsosRodaTracao, byte pulsosRodaLivre, decimal diametroRodaTracao, decimal diametroRodaLivre)
        {
            var array = new BitArray(BitConverter.GetBytes(strainGageCalibrado));
            return new ConfiguracaoSensorVelocidade
            {
                SensorVelocidadeAtivo = array[2],

                PulsosRodaTracao = pulsosRodaTracao,

                PulsosRodaLivre = pulsosRodaLivre,

                DiametroRodaTracao = diametroRodaTracao,

                DiametroRodaLivre = diametroRodaLivre,

                TipoCambio = (array[3] ? TipoCambio.RodaSuperior : TipoCambio.RodaInferior),

                TipoSensor = (array[6] ? TipoSensor.Potencia : TipoSensor.Interruptor),
            };
        }

        /// <summary>
        /// Writes the header and then the fields in the order ImportMapaEGS2 reads them, ending at
        /// the mode byte. It needs Geral, its ConfiguracaoSensorVelocidade and at least five
        /// ConfiguracoesMarchas entries. File.Create replaces any existing file.
        /// </summary>
        public void Export(AjusteStrainGage ajuste, string caminho)
        {
            var file = File.Create(caminho);
            var writer = new ExtendedBinaryWriter(file);

            var brilhoLcd = ajuste.Geral.BrilhoLCD;
            // Packs the flags into the bit positions that the EGS2 import helpers decode.
            var strainGageCalibrado = ConfiguracaoEGS2(ajuste.Geral.StrainGageCalibrado, ajuste.Geral.TipoExibicao,
                ajuste.Geral.ConfiguracaoSensorVelocidade.SensorVelocidadeAtivo,
                ajuste.Geral.ConfiguracaoSensorVelocidade.TipoCambio,
                ajuste.Geral.ConfiguracaoSensorVelocidade.TipoSensor);

            var calibracaoAdc = ajuste.Geral.ValorDca;
            // Reverses the +1 applied on EGS2 import, so sensitivity 5 is written as 4.
            var strainGageValue = (ushort)(ajuste.Geral.SensibilidadeStrainGage - 1);

            var corteComutador1 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[0].TempoCorte);
            var corteComutador2 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[1].TempoCorte);
            var corteComutador3 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[2].TempoCorte);
            var corteComutador4 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[3].TempoCorte);
            var corteComutador5 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[4].TempoCorte);

            var rearmeComutador1 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[0].TempoRearme);
            var rearmeComutador2 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[1].TempoRearme);
            var rearmeComutador3 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[2].TempoRearme);
            var rearmeComutador4 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[3].TempoRearme);
            var rearmeComutador5 = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[4].TempoRearme);

            var corteRpm1 = ajuste.Geral.ConfiguracoesMarchas[0].RotacaoMinima;
            var corteRpm2 = ajuste.Geral.ConfiguracoesMarchas[1].RotacaoMinima;
            var corteRpm3 = ajuste.Geral.ConfiguracoesMarchas[2].RotacaoMinima;
            var corteRpm4 = ajuste.Geral.ConfiguracoesMarchas[3].RotacaoMinima;
            var corteRpm5 = ajuste.Geral.ConfiguracoesMarchas[4].RotacaoMinima;

            // Stored in tenths: 12.5 becomes 125, and extra decimals are truncated, so 12.57 also
            // becomes 125. A result above 65535 throws OverflowException.
            var forcaAtuacao = (ushort)(ajuste.Geral.ForcaAtuacao * 10);
            var numCilindros = ajuste.Geral.NumCilindros;

            var pulsosRodaTracao = ajuste.Geral.ConfiguracaoSensorVelocidade.PulsosRodaTracao;
            var pulsosRodaLivre = ajuste.Geral.ConfiguracaoSensorVelocidade.PulsosRodaLivre;
            // Depends on the setting. With inches, 26.0 becomes 66.04 cm and then 660 tenths,
            // matching the read example.
            var diametroRodaTracao = ConvertDecimalToUShort(VerefyUnitWriter(ajuste.Geral.ConfiguracaoSensorVelocidade.DiametroRodaTracao));
            var diametroRodaLivre = ConvertDecimalToUShort(VerefyUnitWriter(ajuste.Geral.ConfiguracaoSensorVelocidade.DiametroRodaLivre));
            // The enum's numeric value, which ConverterGeralEGS2 parses back.
            var modoAtuacao = (byte)ajuste.Geral.TipoAtuacao;

            // The header that Import compares against.
            writer.WriteString("EGS2");
            writer.Write(brilhoLcd);
            writer.Write(strainGageCalibrado);
            writer.Write(calibracaoAdc);
            writer.Write(strainGageValue);
            writer.Write(corteComutador1);
            writer.Write(corteComutador2);
            writer.Write(corteComutador3);
            writer.Write(corteComutador4);
            writer.Write(corteComutador5);
            writer.Write(rearmeComutador1);
            writer.Write(rearmeComutador2);
            writer.Write(rearmeComutador3);
            writer.Write(rearmeComutador4);
            writer.Write(rearmeComutador5);
            writer.Write(corteRpm1);
            writer.Write(corteRpm2);
            writer.Write(corteRpm3);
            writer.Write(corteRpm4);
            writer.Write(corteRpm5);
            writer.Write(forcaAtuacao);
            writer.Write(numCilindros);
            writer.Write(pulsosRodaTracao);
            writer.Write(pulsosRodaLivre);
            // Padding that matches SkipBytes(1) in ImportMapaEGS2.
            writer.Write((byte)0);
            writer.Write(diametroRodaTracao);
            writer.Write(diametroRodaLivre);
            writer.Write(modoAtuacao);
            writer.Close();
        }

        /// <summary>
        /// Converts seconds to milliseconds: 1.5 becomes 1500. Fractions of a millisecond are
        /// truncated, and values above 65.535 throw OverflowException.
        /// </summary>
        private ushort ConverteTempoWrite(decimal valor)
        {
            return (ushort)(valor * 1000);
        }

        /// <summary>
        /// Masks 0x01, 0x02, 0x04, 0x08 and 0x40 are bits 0, 1, 2, 3 and 6, the indexes the import
        /// helpers read. A calibrated digital setup with an active sensor gives 0x0007.
        /// </summary>
        private ushort ConfiguracaoEGS2(bool calibrado, TipoExibicao tipoExibicao, bool sensorVelocidadeAtivo, TipoCambio tipoCambio, TipoSensor tipoSensor)
        {
            ushort ret = 0;
            if (calibrado) ret |= 0x0001;
            if (tipoExibicao == TipoExibicao.Digital) ret |= 0x0002;
            if (sensorVelocidadeAtivo) ret |= 0x0004;
            if (tipoCambio == TipoCambio.RodaSuperior) ret |= 0x0008;
            if (tipoSensor == TipoSensor.Potencia) ret |= 0x0040;
            return ret;
        }

        public string Extension
        {
            get { return ".egs"; }
        }

        /// <summary>
        /// Truncates rather than rounds, so 66.04 becomes 660.
        /// </summary>
        private static ushort ConvertDecimalToUShort(decimal valor)
        {
            return (ushort)(valor * 10);
        }

        private static decimal ConvertUShortToDecimal(ushort valor)
        {
            return valor / 10M;
        }

        /// <summary>
        /// Converts the user's value to centimetres for the file when the setting is inches.
        /// </summary>
        private static decimal VerefyUnitWriter(decimal valor)
        {
            if (EGSSettings.Default.LengthUnit == LengthUnits.Inches)
                return ConvertInchesToCm(valor);
            return valor;
        }

        /// <summary>
        /// Converts file centimetres to inches when the setting is inches; otherwise it returns the
        /// value unchanged.
        /// </summary>
        private static decimal VerefyUnitRead(decimal valor)
        {
            if (EGSSettings.Default.LengthUnit == LengthUnits.Inches)
                return ConvertCmToInches(valor);
            return valor;
        }

        private static decimal ConvertCmToInches(decimal valor)
        {
            // 66.0 times 0.3937 is 25.9842, which rounds to 26.0. Math.Round rounds midpoints to
            // even by default.
            return Math.Round(valor * 0.3937m, 1);
        }

        private static decimal ConvertInchesToCm(decimal valor)
        {
            // This step does not round; ConvertDecimalToUShort truncates afterwards.
            return valor * 2.54m;
        }
    }
}
