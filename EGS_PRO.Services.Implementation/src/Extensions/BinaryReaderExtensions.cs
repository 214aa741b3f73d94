using System;
using System.IO;

namespace Services.Extensions
{
    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Lê e descarta o que a unidade ainda envia, até o fim do stream ou até passar o tempo limite de leitura.
        /// </summary>
        public static void ReadToEnd(this BinaryReader reader)
        {
            var buffer = new byte[256];
            try
            {
                // The loop returns at end of stream. A read timeout or IO error also ends the
                // drain, without throwing.
                while (reader.BaseStream.Read(buffer, 0, buffer.Length) > 0)
                {
                }
            }
            catch (TimeoutException)
            {
            }
            catch (IOException)
            {
            }
        }
    }
}
