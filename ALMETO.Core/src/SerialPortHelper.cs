/*
 * Finds a serial port by trying each port in turn: it opens the port, writes the command, waits
 * 100 ms, reads whatever has arrived and tests that text with the predicate. The first matching
 * port is returned still open, and the caller owns it and must close it. If no port matches, the
 * method returns null.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace ALMETO.Core
{
    public static class SerialPortHelper
    {
        public static SerialPort DiscoverPort(string command, string response)
        {
            return DiscoverPort(command, n => n == response);
        }

        public static SerialPort DiscoverPort(string command, Func<string, bool> predicate)
        {
            string[] ports = SerialPort.GetPortNames();
            SerialPort port = null;
            string response = string.Empty;
            foreach (string name in ports)
            {
                try
                {
                    port = new SerialPort(name);
                    port.Open();
                    port.Write(command);
                    // The wait is fixed, so a device that answers more slowly does not match.
                    Thread.Sleep(100);
                    response = port.ReadExisting();

                    if (predicate(response))
                        return port;

                    port.Close();
                }
                catch (Exception ex)
                {
                    // Failures, such as a port that is already in use, are printed and the scan
                    // moves on to the next port.
                    Console.WriteLine(ex.ToString());
                }
            }
            return null;
        }
    }
}
