// CAP SQL Server stand-in.
//
// SQL Server cannot be had on the project's machines, so this small console program stands in for it:
// it speaks TDS 7.4 (the SQL Server wire protocol, as Mono's System.Data.SqlClient uses it) on
// loopback, and hands every statement on to MariaDB through MySqlConnector. MariaDB does the real
// work: the stand-in only translates.
//   - PRELOGIN is answered with "encryption not supported"; LOGIN7 opens a MariaDB connection as
//     the login's user, with its password, to its database (refused: error 18456).
//   - SQL batches and sp_executesql: T-SQL spellings turned into MariaDB's (SqlText.cs).
//   - RPC calls of stored procedures: @X -> the procedure's p_X, left-out parameters NULL, output
//     parameters as OUT/INOUT, sent back as RETURNVALUE; a missing procedure is error 2812.
//   - Transaction requests (begin/commit/rollback/save), SqlBulkCopy (insert bulk + BULKLOAD).
//   - Errors: MariaDB 1062 -> 2627, 1451/1452 -> 547, 1305 -> 2812, others pass their message (50000).
// One MariaDB connection per TDS connection.
//
// Usage: dotnet CapSqlServerStub.dll [port]      (port also from CAP_TDS_PORT; default 1433)
// MariaDB: CAP_MARIADB_SOCKET (a Unix socket), else CAP_MARIADB_HOST (127.0.0.1) and
// CAP_MARIADB_PORT (3306). CAP_TDS_TRACE=1 logs every request.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;

namespace CapSqlServerStub
{
    static class Program
    {
        public static bool Trace;
        static readonly object s_logLock = new object();

        public static void Log(string msg)
        {
            lock (s_logLock) Console.Out.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {msg}");
        }

        public static string MariaDbConnectionString(string user, string password, string database)
        {
            var b = new MySqlConnectionStringBuilder
            {
                UserID = user, Password = password, Database = database,
                AllowUserVariables = true, GuidFormat = MySqlGuidFormat.None, ConvertZeroDateTime = true,
                TreatTinyAsBoolean = true, Pooling = false, SslMode = MySqlSslMode.None, CharacterSet = "utf8mb4",
                DefaultCommandTimeout = 0, AllowPublicKeyRetrieval = true,
            };
            string socket = Environment.GetEnvironmentVariable("CAP_MARIADB_SOCKET");
            if (!string.IsNullOrEmpty(socket)) { b.Server = socket; b.ConnectionProtocol = MySqlConnectionProtocol.UnixSocket; }
            else
            {
                b.Server = Environment.GetEnvironmentVariable("CAP_MARIADB_HOST") ?? "127.0.0.1";
                b.Port = uint.TryParse(Environment.GetEnvironmentVariable("CAP_MARIADB_PORT"), out var p) ? p : 3306;
            }
            return b.ConnectionString;
        }

        static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Trace = Environment.GetEnvironmentVariable("CAP_TDS_TRACE") == "1";
            int port = 1433;
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CAP_TDS_PORT");
            if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
            {
                Console.Error.WriteLine("usage: CapSqlServerStub [port]");
                return 2;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log($"SQL Server stand-in listening on 127.0.0.1:{port}, MariaDB at " +
                (Environment.GetEnvironmentVariable("CAP_MARIADB_SOCKET") ??
                 (Environment.GetEnvironmentVariable("CAP_MARIADB_HOST") ?? "127.0.0.1") + ":" + (Environment.GetEnvironmentVariable("CAP_MARIADB_PORT") ?? "3306")));
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
