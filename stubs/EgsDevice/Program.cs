// Stand-in for the EGS unit (a device these machines lack): an EGS1 or EGS2 unit talking on its standard
// input and output, which stubs/egs-device.sh puts behind a pseudo-terminal. It holds one settings block,
// blank at the start: "RD" answers it as ConnectionService.ReceberMapaEGS1/EGS2 read it, and "WRSG" followed
// by the block as EnviarEGS1/EGS2 write it stores it.
using System;
using System.IO;
using System.Linq;

namespace EgsDevice
{
    public static class Program
    {
        // Tamanho do bloco escrito depois de "WRSG", e onde fica nele a força de atuação (ushort).
        private const int BlocoEGS1 = 40;
        private const int BlocoEGS2 = 48;
        private const int PosicaoForca = 37;
        // O que a unidade real guarda nos 43 bytes iniciais da resposta não é conhecido: zeros.
        private const int BytesIniciais = 43;

        public static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "egs1" && args[0] != "egs2"))
            {
                Console.Error.WriteLine("uso: EgsDevice.exe egs1|egs2");
                return 2;
            }

            var bloco = new byte[args[0] == "egs2" ? BlocoEGS2 : BlocoEGS1];
            var entrada = Console.OpenStandardInput();
            var saida = Console.OpenStandardOutput();
            var comando = string.Empty;
            int lido;
            while ((lido = entrada.ReadByte()) >= 0)
            {
                comando += (char)lido;
                if (comando.EndsWith("RD"))
                {
                    // A leitura tem a força logo depois do valor do DAC, que a escrita não tem: responde a última escrita.
                    var resposta = new byte[BytesIniciais]
                        .Concat(bloco.Take(5))
                        .Concat(bloco.Skip(PosicaoForca).Take(2))
                        .Concat(bloco.Skip(5))
                        .ToArray();
                    saida.Write(resposta, 0, resposta.Length);
                    saida.Flush();
                    comando = string.Empty;
                }
                else if (comando.EndsWith("WRSG"))
                {
                    var novo = new BinaryReader(entrada).ReadBytes(bloco.Length);
                    if (novo.Length < bloco.Length) break;
                    bloco = novo;
                    comando = string.Empty;
                }
                else if (comando.Length > 4)
                {
                    comando = comando.Substring(1);
                }
            }
            return 0;
        }
    }
}
