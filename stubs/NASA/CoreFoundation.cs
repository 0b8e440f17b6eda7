// Stand-in for the maker's NASA.CONSOFT.CoreFoundation: encoding, the project list (Projects.sys),
// the licence service (always refuses), the company data and the book catalogue.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NASA.PROCNASA;
using NASA.PROCNASA.DataAccess;

namespace NASA.CONSOFT.CoreFoundation
{
    public static class CLS_Encryption
    {
        /// <summary>Base64 of the UTF-8 text: the encoding of the licence service's header.</summary>
        public static string Encrypt(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        /// <summary>Decodes nothing: the text comes back as it was given.</summary>
        public static string AES256_Decrypt(string text) => text;
    }
}

namespace NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects
{
    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public int IdSerial { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string EbookDatabase { get; set; }
        public string PasswordDatabase { get; set; }
        public string EstuderDatabase { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }
    }
}

namespace NASA.CONSOFT.CoreFoundation.Chk_Net.BusinessLayer
{
    using NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects;

    public class CLS_Project
    {
        /// <summary>The project with that Id in Projects.sys of the current folder; null when it is not there.</summary>
        public CLS_ProjectInfo GetProjectFromSys(int id)
        {
            XElement project = XElement.Load(Path.Combine(Environment.CurrentDirectory, "Projects.sys"))
                .Elements().FirstOrDefault(p => (int?)p.Element("Id") == id);
            if (project == null)
                return null;
            var info = new CLS_ProjectInfo();
            GLOBAL.Fill(info, project);
            return info;
        }
    }
}

namespace NASA.CONSOFT.CoreFoundation.ConsoftLicenseService
{
    public class AuthSoapHd
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string EbookDatabase { get; set; }
        public string PasswordDatabase { get; set; }
        public string EstuderDatabsase { get; set; }
        public string LicenseObjectId { get; set; }
    }

    /// <summary>The licence service's stand-in: it contacts nothing and knows no project.</summary>
    public class Service : IDisposable
    {
        public AuthSoapHd AuthSoapHdValue { get; set; }

        public CLS_ProjectInfo GetProject(int id) => null;

        public void Dispose() { }
    }
}

namespace NASA.CONSOFT.CoreFoundation.eBook.EntityObjects.DefaultBooks
{
    public class CLS_CompaniaInfo
    {
        public string Rfc { get; set; }
    }
}

namespace NASA.CONSOFT.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    using NASA.CONSOFT.CoreFoundation.eBook.EntityObjects.DefaultBooks;

    public class CLS_CompaniaBAL
    {
        /// <summary>The company of the current system database.</summary>
        public CLS_CompaniaInfo GetCompaniaInfo()
        {
            DataTable company = SqlHelper.ExecuteDatatable("SELECT RFC FROM Compania", GLOBAL.CONFIG.SystemConnectionString);
            return new CLS_CompaniaInfo { Rfc = company.Rows.Count > 0 ? company.Rows[0]["RFC"].ToString() : null };
        }
    }
}

namespace NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer
{
    public class CLS_MAESTRA
    {
        /// <summary>The header table of a book, from the Libros catalogue of the system database.</summary>
        public string GetHeaderTableName(string book)
        {
            DataTable books = SqlHelper.ExecuteDatatable("SELECT TablaEncabezado FROM Libros WHERE UPPER(Libro) = UPPER(@Libro)",
                GLOBAL.CONFIG.SystemConnectionString, new SqlParameter("@Libro", book));
            return books.Rows.Count > 0 ? books.Rows[0]["TablaEncabezado"].ToString() : null;
        }
    }
}
