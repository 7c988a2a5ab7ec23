// Stand-in for the GsmComm GSM modem library, which no registry serves. There is no modem here:
// the "device" writes each message it is handed to send, with its number, to the file named by
// the appSetting "GsmModemOutbox" (default: gsmcomm-outbox.txt in the temp folder), so a run can
// be read. Only the members that SMSProcess calls are here.
using System;
using System.Configuration;
using System.IO;
using GsmComm.PduConverter;

namespace GsmComm.Interfaces
{
    // SMSProcess names this namespace; the modem's interfaces it holds are not used.
    internal interface IStandIn { }
}

namespace GsmComm.PduConverter
{
    public class SmsSubmitPdu
    {
        public SmsSubmitPdu(string userDataText, string destinationAddress)
        {
            UserDataText = userDataText;
            DestinationAddress = destinationAddress;
        }

        public string UserDataText { get; private set; }
        public string DestinationAddress { get; private set; }
    }
}

namespace GsmComm.GsmCommunication
{
    public class GsmCommMain
    {
        private bool open;

        public GsmCommMain(int portNumber, int baudRate, int timeout)
        {
            PortNumber = portNumber;
            BaudRate = baudRate;
            Timeout = timeout;
        }

        public int PortNumber { get; private set; }
        public int BaudRate { get; private set; }
        public int Timeout { get; private set; }

        public static string OutboxPath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["GsmModemOutbox"];
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "gsmcomm-outbox.txt") : path;
            }
        }

        public void Open()
        {
            if (PortNumber <= 0)
                throw new IOException("COM" + PortNumber + " does not exist.");
            open = true;
        }

        public bool IsOpen() { return open; }

        public bool IsConnected() { return open; }

        public void SendMessage(SmsSubmitPdu pdu)
        {
            if (!open)
                throw new InvalidOperationException("Port not open.");
            File.AppendAllText(OutboxPath, string.Format("COM{0}\t{1}\t{2}{3}", PortNumber, pdu.DestinationAddress,
                pdu.UserDataText.Replace("\r", " ").Replace("\n", " "), Environment.NewLine));
        }

        public void Close() { open = false; }
    }
}
