using System.IO;
using System.Text;

namespace StreamExtensions
{
    /// <summary>
    /// Chars and strings decode as ASCII. Multi-byte numbers are read little-endian, as in
    /// BinaryReader.
    /// </summary>
    public class ExtendedBinaryReader : BinaryReader
    {
        public ExtendedBinaryReader(Stream input)
            : base(input, Encoding.ASCII)
        {
        }

        /// <summary>
        /// Lê count caracteres ASCII, sem prefixo de tamanho.
        /// </summary>
        public string ReadString(int count)
        {
            // If the stream ends early, ReadBytes returns fewer bytes and the string is shorter
            // than count.
            return Encoding.ASCII.GetString(ReadBytes(count));
        }

        /// <summary>
        /// Descarta até count bytes; para no fim do stream sem lançar exceção.
        /// </summary>
        public void SkipBytes(int count)
        {
            ReadBytes(count);
        }
    }
}
