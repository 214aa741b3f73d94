/*
 * Exchanges a strain-gage adjustment record with an EGS1 or EGS2 device over the serial connection
 * inherited from ALMETOSerialPortConnection. Reading goes through Receber, which picks a parser by
 * the nullable model flag. The parser calls ReadBloco, skips a 43-byte header on Reader and
 * decodes a fixed sequence of bytes and 16-bit words. The Converter methods then turn those raw
 * words into a Geral with five gear configurations. Sending goes through Enviar, which packs the
 * Geral back into raw words after the text WRSG in a MemoryStream and hands the finished frame to
 * Writer in one call. Times are scaled by 1000, force and wheel diameters by 10, sensitivity is
 * one lower on the wire than in the model, and diameters also follow
 * EGSSettings.Default.LengthUnit both ways.
 */
using EGS_PRO.Domain;
using EGS_PRO.Services.Iterfaces;
using EGS_PRO.Settings;
using ALMETO.Core;
using Services.Extensions;
using StreamExtensions;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;

namespace EGS_PRO.Services.Implementation
{
    /// <summary>
    /// Reader and Writer used throughout come from the base class; the overrides near the end
    /// supply the read command and 1000 ms stream timeouts.
    /// </summary>
    public class ConnectionService : ALMETOSerialPortConnection, IConnectionServices
    {
        /// <summary>
        /// A null flag returns null without touching the port; true selects the EGS2 layout, false
        /// the EGS1 layout.
        /// </summary>
        public AjusteStrainGage Receber(bool? isEGS2)
        {
            return isEGS2 != null ? isEGS2 != true ? ReceberMapaEGS1() : ReceberMapaEGS2() : null;
        }

        /// <summary>
        /// Any exception thrown while reading or converting is swallowed and null is returned, so
        /// callers must treat null as a failed read.
        /// </summary>
        public AjusteStrainGage ReceberMapaEGS1()
        {
            try
            {

                // Passes map 0, block 0 and no password; CreateReadCommand in this class ignores
                // all three.
                this.ReadBloco(0, 0, null);

                // The first 43 bytes of the reply are not used; every field offset below depends
                // on this count.
                Reader.SkipBytes(43);
                byte brilhoLCD = Reader.ReadByte();
                // Despite its name this word is a bit field: bit 0 calibrated, bit 1 display type,
                // bit 2 actuation type, decoded in ConverterGeralEGS1.
                var strainGageCalibrado = Reader.ReadUInt16();
                var valorDac = Reader.ReadUInt16(); var forcaAtuacao = Reader.ReadUInt16();
                var sensibilidadeStrainGage = Reader.ReadUInt16();
                // Three groups of five words follow, one word per gear: all cut times, then all
                // rearm times, then all minimum rotations.
                var g_Marcha1_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha2_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha3_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha4_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha5_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha1_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha2_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha3_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha4_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha5_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha1_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha2_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha3_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha4_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha5_RotacaoMinimaMarcha = Reader.ReadUInt16();
                // Read only to advance the position; the model's force comes from forcaAtuacao
                // above.
                var forcaAtuacao_st_calibragem = Reader.ReadUInt16();
                var numCilindro = Reader.ReadByte();

                // Consumes whatever the reply holds after the last parsed field.
                Reader.ReadToEnd();

                var geral = ConverterGeralEGS1(strainGageCalibrado, numCilindro, brilhoLCD, valorDac, forcaAtuacao, sensibilidadeStrainGage);
                // EGS1 replies carry no speed-sensor data, so the returned Geral gets a
                // default-constructed speed-sensor configuration.
                geral.ConfiguracaoSensorVelocidade = new ConfiguracaoSensorVelocidade();
                var Mcfg1 = ConverterConfig(g_Marcha1_TempoCorteMarcha, g_Marcha1_TempoRearmeMarcha, g_Marcha1_RotacaoMinimaMarcha);
                var Mcfg2 = ConverterConfig(g_Marcha2_TempoCorteMarcha, g_Marcha2_TempoRearmeMarcha, g_Marcha2_RotacaoMinimaMarcha);
                var Mcfg3 = ConverterConfig(g_Marcha3_TempoCorteMarcha, g_Marcha3_TempoRearmeMarcha, g_Marcha3_RotacaoMinimaMarcha);
                var Mcfg4 = ConverterConfig(g_Marcha4_TempoCorteMarcha, g_Marcha4_TempoRearmeMarcha, g_Marcha4_RotacaoMinimaMarcha);
                var Mcfg5 = ConverterConfig(g_Marcha5_TempoCorteMarcha, g_Marcha5_TempoRearmeMarcha, g_Marcha5_RotacaoMinimaMarcha);
                // Gears are added in order 1 to 5; the send methods read them back as indices 0 to
                // 4.
                geral.ConfiguracoesMarchas.Add(Mcfg1);
                geral.ConfiguracoesMarchas.Add(Mcfg2);
                geral.ConfiguracoesMarchas.Add(Mcfg3);
                geral.ConfiguracoesMarchas.Add(Mcfg4);
                geral.ConfiguracoesMarchas.Add(Mcfg5);
                return new AjusteStrainGage { Geral = geral };

            }
            catch (Exception)
            {
                return null;
            }
        }



        /// <summary>
        /// Same layout as EGS1 up to the cylinder count, followed by speed-sensor fields and an
        /// actuation mode byte; exceptions are swallowed and null returned.
        /// </summary>
        public AjusteStrainGage ReceberMapaEGS2()
        {
            try
            {

                this.ReadBloco(0, 0, null);


                Reader.SkipBytes(43);
                byte brilhoLCD = Reader.ReadByte();
                var strainGageCalibrado = Reader.ReadUInt16();
                var valorDac = Reader.ReadUInt16(); var forcaAtuacao = Reader.ReadUInt16();
                var sensibilidadeStrainGage = Reader.ReadUInt16();
                var g_Marcha1_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha2_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha3_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha4_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha5_TempoCorteMarcha = Reader.ReadUInt16();
                var g_Marcha1_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha2_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha3_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha4_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha5_TempoRearmeMarcha = Reader.ReadUInt16();
                var g_Marcha1_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha2_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha3_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha4_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var g_Marcha5_RotacaoMinimaMarcha = Reader.ReadUInt16();
                var forcaAtuacao_st_calibragem = Reader.ReadUInt16();
                var numCilindro = Reader.ReadByte();
                // Pulse counts for the traction and free wheels, one byte each.
                var pulsosRodaTracao = Reader.ReadByte();
                var pulsosRodaLivre = Reader.ReadByte();

                // One byte between the pulse counts and the diameters is skipped; EnviarEGS2
                // writes a zero there.
                Reader.SkipBytes(1);

                // Diameters are tenths, treated as cm, and become inches only when the setting is
                // inches: raw 254 gives 25.4, then 25.4 × 0.3937 = 9.99998, rounded to 10.0.
                var diametroRodaTracao = VerefyUnitRead(ConvertUShortToDecimal(Reader.ReadUInt16()));
                var diametroRodaLivre = VerefyUnitRead(ConvertUShortToDecimal(Reader.ReadUInt16()));
                // In EGS2 this byte, not bit 2 of the config word, sets TipoAtuacao.
                var modoAtuacao = Reader.ReadByte();

                Reader.ReadToEnd();

                // The same config word feeds the speed-sensor flags here and the calibrated and
                // display flags in ConverterGeralEGS2.
                var configuracaoSensorVelocidade = ConverterConfiguracaoSensorVelocidade(strainGageCalibrado, pulsosRodaTracao, pulsosRodaLivre, diametroRodaTracao, diametroRodaLivre);

                var geral = ConverterGeralEGS2(strainGageCalibrado, numCilindro, brilhoLCD, valorDac, forcaAtuacao, sensibilidadeStrainGage, modoAtuacao, configuracaoSensorVelocidade);
                var Mcfg1 = ConverterConfig(g_Marcha1_TempoCorteMarcha, g_Marcha1_TempoRearmeMarcha, g_Marcha1_RotacaoMinimaMarcha);
                var Mcfg2 = ConverterConfig(g_Marcha2_TempoCorteMarcha, g_Marcha2_TempoRearmeMarcha, g_Marcha2_RotacaoMinimaMarcha);
                var Mcfg3 = ConverterConfig(g_Marcha3_TempoCorteMarcha, g_Marcha3_TempoRearmeMarcha, g_Marcha3_RotacaoMinimaMarcha);
                var Mcfg4 = ConverterConfig(g_Marcha4_TempoCorteMarcha, g_Marcha4_TempoRearmeMarcha, g_Marcha4_RotacaoMinimaMarcha);
                var Mcfg5 = ConverterConfig(g_Marcha5_TempoCorteMarcha, g_Marcha5_TempoRearmeMarcha, g_Marcha5_RotacaoMinimaMarcha);
                geral.ConfiguracoesMarchas.Add(Mcfg1);
                geral.ConfiguracoesMarchas.Add(Mcfg2);
                geral.ConfiguracoesMarchas.Add(Mcfg3);
                geral.ConfiguracoesMarchas.Add(Mcfg4);
                geral.ConfiguracoesMarchas.Add(Mcfg5);
                return new AjusteStrainGage { Geral = geral };

            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// BitConverter.GetBytes uses host byte order, so on a little-endian host BitArray index n
        /// is bit n of the word, matching the 1 &lt;&lt; n masks in ConfiguracaoEGS1. Force is in
        /// tenths, raw 125 giving 12.5; sensitivity is shifted up by one, raw 2 giving 3.
        /// </summary>
        private Geral ConverterGeralEGS1(UInt16 strainGageCalibrado, byte numeroCilindros, byte brilhoLcd, UInt16 valorDac, UInt16 forcaAtuacao, UInt16 sensibilidadeStrainGage)
        {
            var config = new BitArray(BitConverter.GetBytes(strainGageCalibrado));
            return new Geral()
            {
                StrainGageCalibrado = config[0],
                TipoExibicao = config[1] ? TipoExibicao.Emsg : TipoExibicao.ADC,
                TipoAtuacao = config[2] ? TipoAtuacao.Eletro : TipoAtuacao.Hidraulico,
                NumCilindros = numeroCilindros,
                BrilhoLCD = brilhoLcd,
                ValorDca = valorDac,
                ForcaAtuacao = forcaAtuacao / 10m,
                SensibilidadeStrainGage = (byte)(sensibilidadeStrainGage + 1),
            };
        }

        /// <summary>
        /// Unlike ConverterGeralEGS1, TipoAtuacao comes from the mode byte: Enum.Parse of its
        /// decimal text yields the member with that numeric value, and an unnamed value for an
        /// unlisted number rather than failing. Bit 2 is not read here.
        /// </summary>
        private Geral ConverterGeralEGS2(UInt16 strainGageCalibrado, byte numeroCilindros, byte brilhoLcd, UInt16 valorDac, UInt16 forcaAtuacao, UInt16 sensibilidadeStrainGage, byte modoAtuacao, ConfiguracaoSensorVelocidade configuracaoSensorVelocidade)
        {
            var config = new BitArray(BitConverter.GetBytes(strainGageCalibrado));
            return new Geral()
            {
                StrainGageCalibrado = config[0],
                TipoExibicao = config[1] ? TipoExibicao.Emsg : TipoExibicao.ADC,
                TipoAtuacao = (TipoAtuacao)Enum.Parse(typeof(TipoAtuacao), modoAtuacao.ToString()),
                NumCilindros = numeroCilindros,
                BrilhoLCD = brilhoLcd,
                ValorDca = valorDac,
                ForcaAtuacao = forcaAtuacao / 10m,
                SensibilidadeStrainGage = (byte)(sensibilidadeStrainGage + 1),
                ConfiguracaoSensorVelocidade = configuracaoSensorVelocidade
            };
        }

        /// <summary>
        /// Raw words are thousandths: 1500 becomes 1.5. ConverteTempoWrite does the reverse.
        /// </summary>
        private Decimal ConverteTempo(UInt16 valor)
        {
            return valor / 1000m;
        }

        /// <summary>
        /// Only the two times are rescaled; rotation is copied as the raw word.
        /// </summary>
        private ConfiguracaoMarcha ConverterConfig(UInt16 tempoCorte, UInt16 tempoRearme, UInt16 rotacaoMinima)
        {
            return new ConfiguracaoMarcha()
            {
                TempoCorte = ConverteTempo(tempoCorte),
                TempoRearme = ConverteTempo(tempoRearme),
                RotacaoMinima = rotacaoMinima
            };
        }

        /// <summary>
        /// Bit 2 is read here as the speed-sensor switch, bit 3 as automatic gearbox and bit 6 as
        /// ABS sensor; ConfiguracaoEGS2 sets the same bits on write. Bits 4 and 5 are not read.
        /// </summary>
        private ConfiguracaoSensorVelocidade ConverterConfiguracaoSensorVelocidade(ushort strainGageCalibrado, byte pulsosRodaTracao, byte pulsosRodaLivre
       , decimal diametroRodaTracao, decimal diametroRodaLivre)
        {
            var config = new BitArray(BitConverter.GetBytes(strainGageCalibrado));

            return new ConfiguracaoSensorVelocidade
            {
                SensorVelocidadeAtivo = config[2],
                PulsosRodaTracao = pulsosRodaTracao,
                PulsosRodaLivre = pulsosRodaLivre,
                DiametroRodaTracao = diametroRodaTracao,
                DiametroRodaLivre = diametroRodaLivre,
                TipoCambio = config[3] ? TipoCambio.Automatico : TipoCambio.Manual,
                TipoSensor = config[6] ? TipoSensor.ABS : TipoSensor.Real
            };
        }

        /// <summary>
        /// A null flag sends nothing. Unlike the read methods, exceptions from the send methods are
        /// not caught here.
        /// </summary>
        public void Enviar(AjusteStrainGage ajuste, bool? isEGS2)
        {

            if (isEGS2 != null)
            {
                if (isEGS2 == true)
                    EnviarEGS2(ajuste);
                else
                    EnviarEGS1(ajuste);
            }
        }

        /// <summary>
        /// ConfiguracoesMarchas must hold at least five entries and only the first five are sent.
        /// Every conversion is done before anything reaches the port, so an out-of-range value
        /// throws before any byte is sent.
        /// </summary>
        public void EnviarEGS1(AjusteStrainGage ajuste)
        {
            var ms = new MemoryStream();
            var writer = new ExtendedBinaryWriter(ms);

            var brilholcd = ajuste.Geral.BrilhoLCD;
            // Only bits 0 to 2 are set, from calibration, display and actuation type.
            var config = ConfiguracaoEGS1(ajuste.Geral.StrainGageCalibrado, ajuste.Geral.TipoExibicao, ajuste.Geral.TipoAtuacao);
            var valordca = ajuste.Geral.ValorDca;
            // Undoes the +1 applied on read: model 3 goes out as 2.
            var sensibilidade = (UInt16)(ajuste.Geral.SensibilidadeStrainGage - 1);
            var m1_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[0].TempoCorte);
            var m2_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[1].TempoCorte);
            var m3_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[2].TempoCorte);
            var m4_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[3].TempoCorte);
            var m5_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[4].TempoCorte);

            var m1_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[0].TempoRearme);
            var m2_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[1].TempoRearme);
            var m3_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[2].TempoRearme);
            var m4_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[3].TempoRearme);
            var m5_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[4].TempoRearme);

            var m1_rotacao = ajuste.Geral.ConfiguracoesMarchas[0].RotacaoMinima;
            var m2_rotacao = ajuste.Geral.ConfiguracoesMarchas[1].RotacaoMinima;
            var m3_rotacao = ajuste.Geral.ConfiguracoesMarchas[2].RotacaoMinima;
            var m4_rotacao = ajuste.Geral.ConfiguracoesMarchas[3].RotacaoMinima;
            var m5_rotacao = ajuste.Geral.ConfiguracoesMarchas[4].RotacaoMinima;
            // Force goes out in tenths, truncated: 12.57 becomes 125. The explicit
            // decimal-to-UInt16 conversion throws OverflowException when the truncated result lies
            // outside 0 to 65535.
            var ForcaCalibragem = (UInt16)(ajuste.Geral.ForcaAtuacao * 10m);
            var numeroCilindros = ajuste.Geral.NumCilindros;

            // Frame order: WRSG, brightness byte, config word, DAC word, sensitivity word, five
            // cut times, five rearm times, five rotations, force word, cylinder count byte.
            writer.WriteString("WRSG");
            writer.Write(brilholcd);
            writer.Write(config);
            writer.Write(valordca);
            writer.Write(sensibilidade);
            writer.Write(m1_tempoCorte);
            writer.Write(m2_tempoCorte);
            writer.Write(m3_tempoCorte);
            writer.Write(m4_tempoCorte);
            writer.Write(m5_tempoCorte);
            writer.Write(m1_tempoRearme);
            writer.Write(m2_tempoRearme);
            writer.Write(m3_tempoRearme);
            writer.Write(m4_tempoRearme);
            writer.Write(m5_tempoRearme);
            writer.Write(m1_rotacao);
            writer.Write(m2_rotacao);
            writer.Write(m3_rotacao);
            writer.Write(m4_rotacao);
            writer.Write(m5_rotacao);
            writer.Write(ForcaCalibragem);
            writer.Write(numeroCilindros);


            // Buffering in the MemoryStream lets the whole frame reach the port through one
            // Writer.Write call.
            var bytes = ms.ToArray();
            Writer.Write(bytes);

        }

        /// <summary>
        /// Needs ConfiguracaoSensorVelocidade set and at least five gear entries; as in EnviarEGS1,
        /// all values are converted before the port is written.
        /// </summary>
        public void EnviarEGS2(AjusteStrainGage ajuste)
        {
            var ms = new MemoryStream();
            var writer = new ExtendedBinaryWriter(ms);

            var brilholcd = ajuste.Geral.BrilhoLCD;
            // Bit 2 here carries the speed-sensor switch, not the actuation type, which travels
            // separately as the final mode byte.
            var config = ConfiguracaoEGS2(ajuste.Geral.StrainGageCalibrado, ajuste.Geral.TipoExibicao, ajuste.Geral.ConfiguracaoSensorVelocidade.SensorVelocidadeAtivo, ajuste.Geral.ConfiguracaoSensorVelocidade.TipoCambio, ajuste.Geral.ConfiguracaoSensorVelocidade.TipoSensor);
            var valordca = ajuste.Geral.ValorDca;
            var sensibilidade = (UInt16)(ajuste.Geral.SensibilidadeStrainGage - 1);
            var m1_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[0].TempoCorte);
            var m2_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[1].TempoCorte);
            var m3_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[2].TempoCorte);
            var m4_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[3].TempoCorte);
            var m5_tempoCorte = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[4].TempoCorte);

            var m1_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[0].TempoRearme);
            var m2_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[1].TempoRearme);
            var m3_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[2].TempoRearme);
            var m4_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[3].TempoRearme);
            var m5_tempoRearme = ConverteTempoWrite(ajuste.Geral.ConfiguracoesMarchas[4].TempoRearme);

            var m1_rotacao = ajuste.Geral.ConfiguracoesMarchas[0].RotacaoMinima;
            var m2_rotacao = ajuste.Geral.ConfiguracoesMarchas[1].RotacaoMinima;
            var m3_rotacao = ajuste.Geral.ConfiguracoesMarchas[2].RotacaoMinima;
            var m4_rotacao = ajuste.Geral.ConfiguracoesMarchas[3].RotacaoMinima;
            var m5_rotacao = ajuste.Geral.ConfiguracoesMarchas[4].RotacaoMinima;
            var ForcaCalibragem = (UInt16)(ajuste.Geral.ForcaAtuacao * 10m);
            var numeroCilindros = ajuste.Geral.NumCilindros;
            var pulsosRodaTracao = ajuste.Geral.ConfiguracaoSensorVelocidade.PulsosRodaTracao;
            var pulsosRodaLivre = ajuste.Geral.ConfiguracaoSensorVelocidade.PulsosRodaLivre;
            // Reverse of the read path: inches are converted to cm when the setting is inches,
            // then scaled to tenths and truncated, so 10.0 in becomes 25.40 cm and then 254.
            var diametroRodaTracao = ConvertDecimalToUShort(VerefyUnitWriter(ajuste.Geral.ConfiguracaoSensorVelocidade.DiametroRodaTracao));
            var diametroRodaLivre = ConvertDecimalToUShort(VerefyUnitWriter(ajuste.Geral.ConfiguracaoSensorVelocidade.DiametroRodaLivre));
            // The enum's numeric value is sent as the mode byte, the inverse of the Enum.Parse in
            // ConverterGeralEGS2.
            var modoAtuacao = (byte)ajuste.Geral.TipoAtuacao;

            writer.WriteString("WRSG");
            writer.Write(brilholcd);
            writer.Write(config);
            writer.Write(valordca);
            writer.Write(sensibilidade);
            writer.Write(m1_tempoCorte);
            writer.Write(m2_tempoCorte);
            writer.Write(m3_tempoCorte);
            writer.Write(m4_tempoCorte);
            writer.Write(m5_tempoCorte);
            writer.Write(m1_tempoRearme);
            writer.Write(m2_tempoRearme);
            writer.Write(m3_tempoRearme);
            writer.Write(m4_tempoRearme);
            writer.Write(m5_tempoRearme);
            writer.Write(m1_rotacao);
            writer.Write(m2_rotacao);
            writer.Write(m3_rotacao);
            writer.Write(m4_rotacao);
            writer.Write(m5_rotacao);
            writer.Write(ForcaCalibragem);
            writer.Write(numeroCilindros);
            // After the EGS1 fields come both pulse counts, a zero byte, the two diameter words
            // and the mode byte.
            writer.Write(pulsosRodaTracao);
            writer.Write(pulsosRodaLivre);
            writer.Write((byte)0);
            writer.Write(diametroRodaTracao);
            writer.Write(diametroRodaLivre);
            writer.Write(modoAtuacao);

            var bytes = ms.ToArray();
            Writer.Write(bytes);
        }

        /// <summary>
        /// Inverse of ConverteTempo, truncating: 1.2345 becomes 1234; a result above 65535 throws
        /// OverflowException.
        /// </summary>
        private UInt16 ConverteTempoWrite(decimal valor)
        {
            return (UInt16)(valor * 1000m);
        }

        /// <summary>
        /// Builds the word ConverterGeralEGS1 decodes: bit 0 calibrated, bit 1 Emsg display, bit 2
        /// electro actuation; all three set gives 7.
        /// </summary>
        private UInt16 ConfiguracaoEGS1(Boolean calibrado, TipoExibicao tipoExibicao, TipoAtuacao tipoAtuacao)
        {
            UInt16 config = 0;
            if (calibrado)
                config |= 1 << 0;
            if (tipoExibicao == TipoExibicao.Emsg)
                config |= 1 << 1;
            if (tipoAtuacao == TipoAtuacao.Eletro)
                config |= 1 << 2;

            return config;
        }

        /// <summary>
        /// Bits 0 and 1 as in EGS1, bit 2 speed sensor on, bit 3 automatic gearbox, bit 6 ABS
        /// sensor; all set gives 1 + 2 + 4 + 8 + 64 = 79.
        /// </summary>
        private UInt16 ConfiguracaoEGS2(Boolean calibrado, TipoExibicao tipoExibicao, Boolean sensorVelocidadeAtivo, TipoCambio tipoCambio, TipoSensor tipoSensor)
        {
            UInt16 config = 0;
            if (calibrado)
                config |= 1 << 0;
            if (tipoExibicao == TipoExibicao.Emsg)
                config |= 1 << 1;
            if (sensorVelocidadeAtivo)
                config |= 1 << 2;
            if (tipoCambio == TipoCambio.Automatico)
                config |= 1 << 3;
            if (tipoSensor == TipoSensor.ABS)
                config |= 1 << 6;

            return config;
        }

        /// <summary>
        /// Thin wrappers over the base connection calls.
        /// </summary>
        public bool Conectar()
        {
            return this.Connect();
        }

        public bool IsConectado { get { return this.IsConnected; } }

        public void Desconectar()
        {
            this.Disconnect();
        }

        /// <summary>
        /// Ignores map, block and password and always returns RD encoded with ConnectionEnconding,
        /// so every read request has the same bytes.
        /// </summary>
        protected override byte[] CreateReadCommand(byte mapa, byte bloco, byte[] senha)
        {
            return ConnectionEnconding.GetBytes("RD");
        }

        /// <summary>
        /// Sets a 1000 ms read timeout on the raw stream before the base class builds the read
        /// stream; a null base stream is passed on unchanged.
        /// </summary>
        protected override Stream OnCreateReadStream(Stream baseStream)
        {
            if (baseStream != null)
            {
                baseStream.ReadTimeout = 1000;
            }
            return base.OnCreateReadStream(baseStream);
        }

        /// <summary>
        /// Here the timeout is set on the stream the base class returns, not on the raw stream.
        /// </summary>
        protected override Stream OnCreateWriteStream(Stream baseStream)
        {
            var writeStream = base.OnCreateWriteStream(baseStream);
            if (writeStream != null)
            {
                writeStream.WriteTimeout = 1000;
            }

            return writeStream;
        }

        #region Auxiliar

        /// <summary>
        /// One-decimal fixed point, truncated: 25.46 becomes 254; out-of-range results throw
        /// OverflowException.
        /// </summary>
        static UInt16 ConvertDecimalToUShort(decimal valor)
        {
            return (UInt16)(valor * 10.0m);
        }

        /// <summary>
        /// Inverse of ConvertDecimalToUShort: 254 becomes 25.4.
        /// </summary>
        static decimal ConvertUShortToDecimal(UInt16 valor)
        {

            return valor / 10m;
        }
        /// <summary>
        /// Model diameters are in the configured unit while the device values are treated as cm, so
        /// inches are converted to cm before writing.
        /// </summary>
        static decimal VerefyUnitWriter(decimal valor)
        {
            if (EGSSettings.Default.LengthUnit == LengthUnits.Inches)
            {
                return ConvertInchesToCm(valor);
            }
            return valor;
        }
        /// <summary>
        /// Read side of the same rule: cm become inches only when the setting is inches.
        /// </summary>
        static decimal VerefyUnitRead(decimal valor)
        {
            if (EGSSettings.Default.LengthUnit == LengthUnits.Inches)
            {
                return ConvertCmToInches(valor);
            }
            return valor;
        }

        /// <summary>
        /// Rounds to one decimal with decimal.Round's default banker's rounding, so 25.4 cm gives
        /// 10.0 in.
        /// </summary>
        static decimal ConvertCmToInches(decimal valor)
        {
            return decimal.Round(valor * 0.3937m, 1);
        }
        /// <summary>
        /// No rounding here; the truncation in ConvertDecimalToUShort limits the sent value to
        /// tenths.
        /// </summary>
        static decimal ConvertInchesToCm(decimal valor)
        {
            return valor * 2.54m;
        }

        #endregion
    }
}
