// Stand-in for the maker's NASA.PROCNASA framework: global state, settings, data access, users,
// event log and the scheduler's response type.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using NASA.PROCNASA.BusinessLayer;
using NASA.PROCNASA.Classes;

namespace NASA.PROCNASA
{
    public static class GLOBAL
    {
        public static string SateliteProductName { get; set; }
        public static string SateliteProductVersion { get; set; }
        /// <summary>Null until the program creates it from its settings.</summary>
        public static CLS_Config99 CONFIG { get; set; }
        public static CLS_USUARIO gUsuario { get; set; }

        /// <summary>Sets each property of target named by a child element of settings to that element's value.</summary>
        internal static void Fill(object target, XElement settings)
        {
            foreach (XElement element in settings.Elements())
            {
                var property = target.GetType().GetProperty(element.Name.LocalName);
                property?.SetValue(target, Convert.ChangeType(element.Value, property.PropertyType, CultureInfo.InvariantCulture));
            }
        }
    }
}

namespace NASA.PROCNASA.BusinessLayer
{
    /// <summary>Settings read from the XML file named after the configuration, in the given folder.</summary>
    public class CLS_Config99
    {
        private readonly string fileName;

        public CLS_Config99(string name, string folder)
        {
            fileName = Path.Combine(folder, name + ".xml");
        }

        public string SystemConnectionString { get; set; }
        public string PassConnectionString { get; set; }
        public string EstuderConnectionString { get; set; }
        public string CONN_STRING_SIST { get; set; }
        public string CONN_STRING_PASS { get; set; }
        public string CONN_STRING_BOOK { get; set; }
        public string CLAVE_SISTEMA { get; set; }
        public string ProjectName { get; set; }
        public string ProjectCode { get; set; }
        public string DbEstuder { get; set; }
        public string DbPass { get; set; }
        public string DbSystem { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string LicenseCode { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }

        public void Read() => GLOBAL.Fill(this, XElement.Load(fileName));
    }

    public static class CLS_EventLog
    {
        public static void WriteToEventLog(string message, string source, EventLogEntryType type, string log)
        {
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, log);
            EventLog.WriteEntry(source, message, type);
        }
    }

    public class CLS_ServerZeroClient
    {
        /// <summary>What a scheduled option hands back to the scheduler.</summary>
        public class Response
        {
            public bool OK { get; set; }
            public string Description { get; set; }
            public string Data { get; set; }
        }
    }
}

namespace NASA.PROCNASA.DataAccess
{
    public static class SqlHelper
    {
        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                    connection.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static DataTable ExecuteDatatable(string query, string connectionString, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var adapter = new SqlDataAdapter(query, connection))
            {
                adapter.SelectCommand.Parameters.AddRange(parameters);
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}

namespace NASA.PROCNASA.Classes
{
    /// <summary>A user of the Usuarios table in the Pass database.</summary>
    public class CLS_USUARIO
    {
        public string Login { get; set; }

        public static bool ExistUsuario_(string login, string password) =>
            DataAccess.SqlHelper.ExecuteDatatable("SELECT Login FROM Usuarios WHERE Login = @Login AND Password = @Password",
                GLOBAL.CONFIG.PassConnectionString, new SqlParameter("@Login", login), new SqlParameter("@Password", password)).Rows.Count > 0;

        public static CLS_USUARIO GetUsuaurioByLogin_(string login)
        {
            DataTable users = DataAccess.SqlHelper.ExecuteDatatable("SELECT Login FROM Usuarios WHERE Login = @Login",
                GLOBAL.CONFIG.PassConnectionString, new SqlParameter("@Login", login));
            return new CLS_USUARIO { Login = users.Rows[0]["Login"].ToString() };
        }
    }
}
