/*
 * Shared xUnit fixture that runs a database server process for the tests and resets the working
 * settings between them. The constructor creates a unique temporary folder, writes a seed script
 * for the admin user and company, starts SqlServer.dll under dotnet on a free port with the schema
 * and that script, then waits for the port to accept connections and calls Reset. Reset recopies
 * the settings with the real port, makes the folder current, reloads GLOBAL.CONFIG and empties the
 * data tables and output. Exec, Sat and Pays seed rows; Company builds output paths; Dispose stops
 * the server and deletes the folder. Test parallelization is disabled for the assembly, so tests
 * never touch the shared state at the same time.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NASA.PROCNASA;
using NASA.PROCNASA.BusinessLayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Classes marked [Collection("StandIn")] share the single StandIn instance that xUnit creates
    /// for this collection.
    /// </summary>
    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandIn> { }

    /// <summary>
    /// The repository's settings folder copied to a temporary folder (made the current one), with
    /// the SQL Server stand-in started on a free port for it, a user admin/secreto and the company
    /// AAA010101AAA in every database.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string Rfc = "AAA010101AAA";
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The GUID in "N" format makes the folder name unique for each fixture instance.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "brinotix-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Initialized before the constructor body runs, so the port is known when the server
        /// arguments are built.
        /// </summary>
        public readonly int Port = FreePort();
        private readonly Process server;

        public StandIn()
        {
            Directory.CreateDirectory(Folder);
            string users = Path.Combine(Folder, "users.sql");
            File.WriteAllText(users, $"INSERT INTO Usuarios (Login, Password) VALUES ('admin', 'secreto');\nINSERT INTO Compania (RFC) VALUES ('{Rfc}');\n");
            // Takes the first SqlServer.dll found anywhere under bin; First throws if none is
            // built.
            string serverDll = Directory.GetFiles(Path.Combine(Root, "stubs", "SqlServer", "bin"), "SqlServer.dll", SearchOption.AllDirectories).First();
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" --port {Port} --data \"{Path.Combine(Folder, "data")}\" --init \"{Path.Combine(Root, "db", "schema.sql")}\" --init \"{users}\"") { UseShellExecute = false });
            // Polls up to 100 times at 200 ms, about 20 seconds; if the server never listens, the
            // loop simply ends and the next Exec fails.
            for (int i = 0; i < 100 && !Listening(); i++)
                System.Threading.Thread.Sleep(200);
            Reset();
        }

        /// <summary>The repository's settings, empty data tables and output, CONFIG as read at start.</summary>
        public void Reset()
        {
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "settings")))
                File.WriteAllText(Path.Combine(Folder, Path.GetFileName(file)), File.ReadAllText(file).Replace("127.0.0.1,14330", "127.0.0.1," + Port));
            Environment.CurrentDirectory = Folder;
            GLOBAL.CONFIG = new CLS_Config99("Nasa", Folder);
            GLOBAL.CONFIG.Read();
            GLOBAL.gUsuario = null;
            // Usuarios and Compania are left alone, so the admin user and company from the seed
            // script survive every reset.
            Exec("DELETE FROM gMaestraSAT; DELETE FROM gMaestraEnc; DELETE FROM ComplementosPagosPagoSATEnc; DELETE FROM ComplementosPagosDoctoRelacionadoSATEnc;");
            // Deletes the whole Salida tree so file assertions only see output from the current
            // test.
            if (Directory.Exists(Output)) Directory.Delete(Output, true);
        }

        /// <summary>RutaFolder and RutaFacturas of the settings' company.</summary>
        public string Output => Path.Combine(Folder, "Salida");

        /// <summary>
        /// For example, Company("Complementos_Pago", "a.txt") gives
        /// Folder/Salida/AAA010101AAA/Complementos_Pago/a.txt.
        /// </summary>
        public string Company(params string[] path) => Path.Combine(new[] { Output, Rfc }.Concat(path).ToArray());

        /// <summary>Runs SQL on project 1's system database with the values as @p0, @p1, …</summary>
        public void Exec(string sql, params object[] values)
        {
            using (var connection = new SqlConnection($"server=127.0.0.1,{Port};uid=sa;pwd=sa;database=eBook1"))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]?.ToString() ?? (object)DBNull.Value);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>A gMaestraSAT record; dates as yyyy-MM-dd HH:mm:ss.</summary>
        public void Sat(int numDoc, string uuid, string xml, bool cancelado, string tipo, string origen, DateTime facturacion, DateTime? cambioEstatus) =>
            Exec("INSERT INTO gMaestraSAT (NUM_DOC, UUIDSAT, XmlSAT, CanceladoSAT, IsValidSAT, TipoComprobanteSAT, OrigenSAT, FechaFacturacionSAT, FechaCambioEstatusSAT) VALUES (@p0, @p1, @p2, @p3, 1, @p4, @p5, @p6, @p7)",
                numDoc, uuid, xml, cancelado ? 1 : 0, tipo, origen, facturacion.ToString("yyyy-MM-dd HH:mm:ss"), cambioEstatus?.ToString("yyyy-MM-dd HH:mm:ss"));

        /// <summary>A payment complement numDoc (operation pago) paying the invoices with those UUIDs.</summary>
        public void Pays(int pago, int complement, params string[] invoices)
        {
            // The pago number goes into NUM_DOC and the complement number into OperacionIdSAT,
            // while the related rows are keyed by the pago number.
            Exec("INSERT INTO ComplementosPagosPagoSATEnc (NUM_DOC, OperacionIdSAT) VALUES (@p0, @p1)", pago, complement);
            foreach (string invoice in invoices)
                Exec("INSERT INTO ComplementosPagosDoctoRelacionadoSATEnc (OperacionIdSAT, IdDocumentoSAT) VALUES (@p0, @p1)", pago, invoice);
        }

        /// <summary>
        /// Uuid(4) gives "00000000-0000-0000-0000-000000000004".
        /// </summary>
        public static string Uuid(int n) => $"00000000-0000-0000-0000-{n:D12}";

        /// <summary>Runs BrinoTix.exe under mono in the settings folder (or another); its exit code.</summary>
        public int RunBrinoTix(string arguments, string folder = null)
        {
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrinoTix.exe")}\" {arguments}") { UseShellExecute = false, WorkingDirectory = folder ?? Folder };
            // Points mono's event log to an eventlog folder under the working directory.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(folder ?? Folder, "eventlog");
            using (Process process = Process.Start(start))
            {
                // Waits at most 120000 ms (two minutes) and fails the test if the process is still
                // running.
                Assert.True(process.WaitForExit(120000), "BrinoTix did not exit");
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            // Moves the current directory out of Folder before that folder is deleted.
            Environment.CurrentDirectory = Path.GetTempPath();
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Folder, true);
        }

        private bool Listening()
        {
            // A SocketException means nothing is accepting connections on the port yet.
            try { using (new TcpClient("127.0.0.1", Port)) return true; }
            catch (SocketException) { return false; }
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until it finds the folder that contains
            // db/schema.sql.
            while (!File.Exists(Path.Combine(folder, "db", "schema.sql")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }
    }
}
