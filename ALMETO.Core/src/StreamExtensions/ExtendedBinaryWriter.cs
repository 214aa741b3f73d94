using System.IO;
using System.Text;

namespace StreamExtensions
{
    /// <summary>
    /// ASCII writer. Characters outside ASCII become '?' and numbers are written little-endian.
    /// </summary>
    public class ExtendedBinaryWriter : BinaryWriter
    {
        public ExtendedBinaryWriter(Stream output)
            : base(output, Encoding.ASCII)
        {
        }

        /// <summary>
        /// Escreve os caracteres ASCII, sem prefixo de tamanho.
        /// </summary>
        public void WriteString(string value)
        {
            Write(Encoding.ASCII.GetBytes(value));
        }
    }
}
