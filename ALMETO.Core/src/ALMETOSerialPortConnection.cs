/*
 * Opens a serial link to a device by probing ports with a read command that the subclass builds,
 * then wraps the chosen port's stream in an ASCII reader and writer. Connect must succeed before
 * ReadBloco, Reader or Writer are used, because only Connect sets them. Subclasses supply the
 * command bytes and may wrap the stream separately for reading and for writing.
 */
using System.IO;
using System.IO.Ports;
using System.Text;
using StreamExtensions;

namespace ALMETO.Core
{
    /// <summary>
    /// Conexão com um dispositivo ALMETO pela porta serial: a porta é a primeira que responde ao comando de leitura.
    /// </summary>
    public abstract class ALMETOSerialPortConnection
    {
        private SerialPort _port;

        protected Encoding ConnectionEnconding
        {
            get { return Encoding.ASCII; }
        }

        protected ExtendedBinaryReader Reader { get; private set; }

        protected ExtendedBinaryWriter Writer { get; private set; }

        public bool IsConnected
        {
            // False before Connect, when no port was found, and after Disconnect has closed the
            // port.
            get { return _port != null && _port.IsOpen; }
        }

        public bool Connect()
        {
            // The probe is the read command for map 0 and block 0 with a null password, sent as
            // ASCII text.
            var command = ConnectionEnconding.GetString(CreateReadCommand(0, 0, null));
            _port = SerialPortHelper.DiscoverPort(command, n => !string.IsNullOrEmpty(n));
            if (_port == null) return false;

            // Drops bytes already received, so Reader starts only with data that arrives after
            // connecting.
            _port.DiscardInBuffer();
            Reader = new ExtendedBinaryReader(OnCreateReadStream(_port.BaseStream));
            Writer = new ExtendedBinaryWriter(OnCreateWriteStream(_port.BaseStream));
            return true;
        }

        public void Disconnect()
        {
            if (_port != null)
                _port.Close();
        }

        protected void ReadBloco(byte mapa, byte bloco, byte[] senha)
        {
            // Only sends the command; the caller reads the reply from Reader. Writer is still null
            // if Connect has not succeeded.
            Writer.Write(CreateReadCommand(mapa, bloco, senha));
        }

        protected abstract byte[] CreateReadCommand(byte mapa, byte bloco, byte[] senha);

        protected virtual Stream OnCreateReadStream(Stream baseStream)
        {
            return baseStream;
        }

        protected virtual Stream OnCreateWriteStream(Stream baseStream)
        {
            return baseStream;
        }
    }
}
