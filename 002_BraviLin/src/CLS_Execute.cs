/*
 * Runs one job chosen by a space-separated argument string. ExecuteOption splits the string and
 * calls Login, which loads the global configuration, checks the database and the user, and stores
 * the option key and any extra parameters on the instance. For the two working jobs,
 * VerifySelectProject may first point the shared global CONFIG at another project's databases, and
 * then the job builds a CLS_Comprobantes_BAL. Every outcome, success or failure, ends as a
 * Response built by GetResponseFromString from a pipe-separated string.
 */
using NASA.PROCNASA;
using NASA.PROCNASA.BusinessLayer;
using BraviLin.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects;
using NASA.CONSOFT.CoreFoundation;
using NASA.PROCNASA.Classes;
using System.Text.RegularExpressions;

namespace BraviLin
{
    /// <summary>
    /// Each instance keeps state between calls: Login fills OptionKey and ParameterList,
    /// ExecuteOption sets ExecutionPath, and the Perform methods replace ResponseSZ, which
    /// ExecuteOption then returns.
    /// </summary>
    public class CLS_Execute
    {
        private NASA.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response ResponseSZ
           = new NASA.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response();
        private string PathCorp = string.Empty;
        /// <summary>
        /// First field of every response string, so it always lands in Campo1 of the returned data.
        /// </summary>
        private string IDbitacora = "1";
        public string OptionKey { get; set; }
        /// <summary>
        /// Assigned only when there are four or more arguments. With three, it stays null on a
        /// fresh instance, and a list from an earlier Login on the same instance is kept.
        /// </summary>
        public List<string> ParameterList { get; set; }
        private string ExecutionPath { get; set; }
        
        /// <summary>
        /// Returns an empty string on success and a message otherwise. It never throws, because any
        /// exception is returned as its message.
        /// </summary>
        public string Login(string[] Parameters, string Path)
        {
            try
            {
                PathCorp = Path;
                // The CONFIG object is built from the configuration at Path when there is none yet,
                // and rebuilt whenever it already exists, which discards project settings left by
                // an earlier run.
                if (NASA.PROCNASA.GLOBAL.CONFIG != null || string.IsNullOrEmpty(NASA.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString))
                {
                    NASA.PROCNASA.GLOBAL.CONFIG = new CLS_Config99("Nasa", Path);
                    NASA.PROCNASA.GLOBAL.CONFIG.Read();
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_SIST = NASA.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_PASS = NASA.PROCNASA.GLOBAL.CONFIG.PassConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK = NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CLAVE_SISTEMA = "BlackListsNET";
                }
                // The connection is checked before the user lookup. On failure, the message names
                // the project currently held in CONFIG.
                if (!NASA.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                    return string.Format("No fue posible conectarse con los datos de conexion: {0}", NASA.PROCNASA.GLOBAL.CONFIG.ProjectName);

                // The first two arguments are required and go to ExistUsuario_. If that check
                // passes, the user found by the first argument becomes the global current user.
                if (Parameters.Length > 1)
                {
                    if (NASA.PROCNASA.Classes.CLS_USUARIO.ExistUsuario_(Parameters[0], Parameters[1]))
                    {
                        NASA.PROCNASA.GLOBAL.gUsuario = NASA.PROCNASA.Classes.CLS_USUARIO.GetUsuaurioByLogin_(Parameters[0]);
                    }
                    else return "El usuario especificado no existe, favor de verificar los datos.";
                }
                else return "No se establecieron los datos de usuario";

                // The third argument is the option key, and every argument from the fourth on is
                // copied in order. Example: "a b FUAD 1 3" gives OptionKey FUAD and ParameterList
                // [1, 3].
                if (Parameters.Length > 2)
                {
                    this.OptionKey = Parameters[2];
                    if (Parameters.Length > 3)
                    {
                        this.ParameterList = new List<string>();
                        for (int i = 3; i < Parameters.Length; i++)
                        {
                            this.ParameterList.Add(Parameters[i]);
                        }
                    }
                }
                else return "No se ha especificado la opción a ejecutar";

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// args is split on single spaces, so two spaces in a row produce an empty argument, and no
        /// argument can contain a space. path serves both as Login's configuration path and as the
        /// jobs' execution path.
        /// </summary>
        public object ExecuteOption(string Id, string args, string path)
        {
            try
            {
                string[] arguments = args.Split(' ');
                this.ExecutionPath = path;
                string resultLogin = this.Login(arguments, path);
                // Throwing here sends Login's message to the catch below, which turns it into a
                // failed Response.
                if (!string.IsNullOrEmpty(resultLogin))
                    throw new Exception(resultLogin);

                switch (this.OptionKey)
                {
                    // The NotImplementedException is caught below, so callers get a failed
                    // Response with this message rather than an exception.
                    case "CHK":
                        throw new NotImplementedException("Proceso no implementado. (En desarrollo...)");
                    case "FUAC":
                        // Project selection runs first so the global connection strings are
                        // already switched when the job builds its business object. If selection
                        // throws, the job is skipped.
                        VerifySelectProject(this.ParameterList);
                        PerformVerificacionComprobantesCambioEstatus();
                        break;
                    case "FUAD":
                        VerifySelectProject(this.ParameterList);
                        this.PerformDownloadPDFandXML();
                        break;
                    default:
                        throw new Exception(string.Format("La opción especificada [{0}] no existe", this.OptionKey));
                }
                // The Perform methods catch their own errors, so a failed job still returns here,
                // with OK false.
                return this.ResponseSZ;
            }
            catch (Exception ex)
            {
                this.ResponseSZ = this.GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, false, ex.Message));
                return this.ResponseSZ;
            }
        }   

        /// <summary>
        /// Records the outcome in ResponseSZ instead of rethrowing. On error, the message is
        /// prefixed with the method name.
        /// </summary>
        private void PerformVerificacionComprobantesCambioEstatus()
        {
            try
            {
                CLS_Comprobantes_BAL _objComprobantesBAL = new CLS_Comprobantes_BAL(ExecutionPath);
                _objComprobantesBAL.ProcessCanceledInvoices();
                this.ResponseSZ = this.GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, "Obtención de Comprobantes con cambios de estatus realizado correctamente."));
                this.ResponseSZ.OK = true;
            }
            catch (Exception ex)
            {
                this.ResponseSZ = this.GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, false, "PerformVerificacionComprobantesCambioEstatus: " + ex.Message));
            }
        }

        /// <summary>
        /// Picks the start of the ProcessDistintXml range; the end is always now. If the first
        /// parameter is 0, the second is a date parsed under the current culture. If it is 1, the
        /// second is a month count: with a count of 3 on the 20th of month M, the range starts on
        /// the 1st of month M-3. With no parameters, a fixed start date is used. Any other first
        /// value calls nothing and still reports success.
        /// </summary>
        public void PerformDownloadPDFandXML()
        {
            try{
                CLS_Comprobantes_BAL comprobantesBAL = new CLS_Comprobantes_BAL(ExecutionPath);
                if (ParameterList != null && ParameterList.Count > 0)
                {
                    // If there is only one parameter, reading ParameterList[1] throws, and the
                    // catch records a failed response.
                    if (ParameterList[0] == "0")
                    {
                        DateTime startDay = Convert.ToDateTime(ParameterList[1]);
                        comprobantesBAL.ProcessDistintXml(startDay, DateTime.Now, string.Empty);                        
                    }
                    
                    if (ParameterList[0] == "1")
                    {
                        DateTime startDay = DateTime.Now.AddMonths(Convert.ToInt32(ParameterList[1]) * -1);                       
                        DateTime firstDayOfMonth = new DateTime(startDay.Year, startDay.Month, 1);
                        comprobantesBAL.ProcessDistintXml(firstDayOfMonth, DateTime.Now, string.Empty);
                    }
                }
                else
                {
                    comprobantesBAL.ProcessDistintXml(new DateTime(2018, 1, 1), DateTime.Now, string.Empty);
                }
                this.ResponseSZ = this.GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, "Proceso finalizado correctamente."));
                this.ResponseSZ.OK = true;
            }
            catch (Exception ex)
            {
                this.ResponseSZ = this.GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, false, "PerformDownloadPDFandXML: " + ex.Message));
            }
        }

        /// <summary>
        /// Needs at least ten pipe-separated fields. Field 2 sets OK when it reads "true" (trimmed,
        /// any case), field 3 becomes Description, and the first ten fields fill a single row
        /// Campo1 to Campo10 whose data set XML goes to Data. Example: 1, true and M format as
        /// 1|True|M plus seven empty fields, exactly ten. With fewer fields, the Response keeps its
        /// defaults.
        /// </summary>
        private NASA.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response GetResponseFromString(string _result)
        {
            NASA.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response response = new NASA.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response();
            try
            {
                string[] fields = _result.Split('|');
                // A message containing a pipe produces extra fields. Description then holds only
                // the text before that pipe, and fields past the tenth are dropped.
                if (fields.Length >= 10)
                {
                    response.OK = (fields[1].Trim().ToLower() == "true");
                    response.Description = fields[2];
                    DataTable dt = new DataTable("Response");
                    DataRow dr;
                    for (int c = 1; c <= 10; c++)
                    {
                        dt.Columns.Add(string.Format("Campo{0}", c), typeof(string));
                    }
                    dr = dt.NewRow();
                    for (int f = 0; f < 10; f++)
                    {
                        dr[f] = fields[f];
                    }
                    dt.Rows.Add(dr);
                    DataSet ds = new DataSet("Result");
                    ds.Tables.Add(dt);
                    response.Data = ds.GetXml();
                }
                return response;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Acts only when some parameter contains "[ProjectId=". It loads that project from
        /// GetProjectFromSys, falling back to the license service when that returns null. It then
        /// copies the settings into CONFIG, rebuilds the connection strings and checks the system
        /// database.
        /// </summary>
        private void VerifySelectProject(List<string> paramList)
        {
            if(paramList != null && paramList.Count>0)
            {
                var itemProjectid = paramList.Find(x => x.Contains("[ProjectId="));
                if (!string.IsNullOrEmpty(itemProjectid))
                {
                    // Takes the first run of digits: "[ProjectId=12]" gives 12. If there are no
                    // digits, the result is an empty string, which Convert.ToInt32 rejects by
                    // throwing.
                    string projectId = Regex.Match(itemProjectid, @"\d+").Value;
                    CLS_ProjectInfo objPrj = new NASA.CONSOFT.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project().GetProjectFromSys(Convert.ToInt32(projectId));
                    if (objPrj == null)
                    {
                        // The service call authenticates with a SOAP header whose user name and
                        // password are decrypted from constants and then re-encrypted with
                        // Encrypt.
                        using (NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.Service servicioLicencias = new NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.Service())
                        {

                            NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.AuthSoapHd token = new NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.AuthSoapHd();
                            servicioLicencias.AuthSoapHdValue = token;
                            token.UserName = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_USERNAME_PLACEHOLDER"));
                            token.Password = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_PASSWORD_PLACEHOLDER"));

                            var prjInfo = servicioLicencias.GetProject(Convert.ToInt32(projectId));

                            if (prjInfo == null)
                                throw new Exception(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", projectId));

                            objPrj = new CLS_ProjectInfo();
                            objPrj.EstuderDatabase = prjInfo.EstuderDatabsase;
                            objPrj.PasswordDatabase = prjInfo.PasswordDatabase;
                            objPrj.EbookDatabase = prjInfo.EbookDatabase;
                            objPrj.PasswordPassword = prjInfo.PasswordPassword;
                            objPrj.ConfigurationName = prjInfo.ConfigurationName;
                            objPrj.PasswordServer = prjInfo.PasswordServer;
                            objPrj.PasswordUser = prjInfo.PasswordUser;
                            // Projects that come from the service get LicenseCode 0 and an empty
                            // LicenseSerial in CONFIG.
                            objPrj.IdSerial = 0;
                            objPrj.Id = prjInfo.Id;
                            objPrj.LicenseObjectId = prjInfo.LicenseObjectId;
                            objPrj.LicenseSerial = string.Empty;
                        }
                    }

                    // These assignments overwrite the settings Login read, so later readers of the
                    // global CONFIG work against the selected project.
                    NASA.PROCNASA.GLOBAL.CONFIG.DbEstuder = objPrj.EstuderDatabase;
                    NASA.PROCNASA.GLOBAL.CONFIG.DbPass = objPrj.PasswordDatabase;
                    NASA.PROCNASA.GLOBAL.CONFIG.DbSystem = objPrj.EbookDatabase;
                    NASA.PROCNASA.GLOBAL.CONFIG.Password = objPrj.PasswordPassword;
                    NASA.PROCNASA.GLOBAL.CONFIG.ProjectName = objPrj.ConfigurationName;
                    NASA.PROCNASA.GLOBAL.CONFIG.Server = objPrj.PasswordServer;
                    NASA.PROCNASA.GLOBAL.CONFIG.Username = objPrj.PasswordUser;
                    NASA.PROCNASA.GLOBAL.CONFIG.LicenseCode = objPrj.IdSerial.ToString();
                    NASA.PROCNASA.GLOBAL.CONFIG.ProjectCode = objPrj.Id.ToString();
                    NASA.PROCNASA.GLOBAL.CONFIG.LicenseObjectId = objPrj.LicenseObjectId;
                    NASA.PROCNASA.GLOBAL.CONFIG.LicenseSerial = objPrj.LicenseSerial;

                    // A non-empty user name selects SQL authentication, for example
                    // server=S;uid=U;pwd=P;database=D. An empty one selects integrated security. A
                    // null server, password or database name makes Trim throw.
                    if (!string.IsNullOrEmpty(NASA.PROCNASA.GLOBAL.CONFIG.Username))
                    {
                        NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", NASA.PROCNASA.GLOBAL.CONFIG.Server.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Username.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Password.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.DbSystem.Trim());
                        NASA.PROCNASA.GLOBAL.CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", NASA.PROCNASA.GLOBAL.CONFIG.Server.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Username.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Password.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.DbPass.Trim());
                        NASA.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", NASA.PROCNASA.GLOBAL.CONFIG.Server.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Username.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Password.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.DbEstuder.Trim());
                    }
                    else
                    {
                        NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", NASA.PROCNASA.GLOBAL.CONFIG.DbSystem.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Server.Trim());
                        NASA.PROCNASA.GLOBAL.CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", NASA.PROCNASA.GLOBAL.CONFIG.DbPass.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Server.Trim());
                        NASA.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", NASA.PROCNASA.GLOBAL.CONFIG.DbEstuder.Trim(), NASA.PROCNASA.GLOBAL.CONFIG.Server.Trim());
                    }
                    // Mirrors the rebuilt strings in the same pairing Login uses, and replaces
                    // Login's system key.
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_SIST = NASA.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_PASS = NASA.PROCNASA.GLOBAL.CONFIG.PassConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK = NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CLAVE_SISTEMA = "AuditaNet";
                    if (!NASA.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                        throw new Exception(string.Format("No fue posible contectarse al proyecto especificado: {0}", projectId));
                }
            }
        }

    }
}
