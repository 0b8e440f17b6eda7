/*
 * Starts the WinForms application after loading global configuration and checking the database, or
 * runs one menu option and exits without opening any window. LoadMainConfiguration reads the
 * command line: arguments 1 and 2 identify a user, argument 3 names an option, and later arguments
 * are passed to that option. EsUnaOpcionDesatentida decides whether failures are shown in a
 * message box or written to the event log.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace BrinoTix {
    internal static class Program {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Must run before the main form is created, since it fills GLOBAL.CONFIG and may end
            // the process.
            LoadMainConfiguration();
            Application.Run(new Forms.xFUM100010());
        }

        static void LoadMainConfiguration() {
            try {
                NASA.PROCNASA.GLOBAL.SateliteProductName = Properties.Resources.ProgramName;
                NASA.PROCNASA.GLOBAL.SateliteProductVersion = FileVersionInfo.GetVersionInfo(
                    System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

                // Configuration is read only when none is loaded or it lacks a system connection
                // string; otherwise the existing values are kept.
                if (NASA.PROCNASA.GLOBAL.CONFIG == null || string.IsNullOrEmpty(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString)) {
                    NASA.PROCNASA.GLOBAL.CONFIG = new NASA.PROCNASA.BusinessLayer.CLS_Config99("Nasa", Environment.CurrentDirectory);
                    NASA.PROCNASA.GLOBAL.CONFIG.Read();

                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_SIST = NASA.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_PASS = NASA.PROCNASA.GLOBAL.CONFIG.PassConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK = NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
                    NASA.PROCNASA.GLOBAL.CONFIG.CLAVE_SISTEMA = Properties.Resources.ProgramName;
                }

                // Element 0 is the executable path, so naming a user needs at least three
                // elements. Example: exe login x ANCJ a b has six elements; login and x are
                // checked, ANCJ builds the option with ParameterList a and b, the option runs, and
                // the process exits.
                string[] commandLineArgs = Environment.GetCommandLineArgs();
                bool si_DESATENDIDO = EsUnaOpcionDesatentida(commandLineArgs);
                // The connection is verified with SystemConnectionString before any user lookup; a
                // failed check ends the process in the else branch.
                if (NASA.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString)) {
                    // With exactly three elements the user is set and the main form still opens;
                    // with fewer, no user is set.
                    if (commandLineArgs.Length > 2) {
                        if (NASA.PROCNASA.Classes.CLS_USUARIO.ExistUsuario_(commandLineArgs[1], commandLineArgs[2])) {
                            NASA.PROCNASA.GLOBAL.gUsuario = NASA.PROCNASA.Classes.CLS_USUARIO.GetUsuaurioByLogin_(commandLineArgs[1]);
                        }
                        else {
                            MessageBox.Show(@"El usuario especificado no existe, favor de verificar los datos.");
                            System.Environment.Exit(0);
                        }
                        if (commandLineArgs.Length > 3) {
                            // Any fourth argument runs a menu option instead of the main form,
                            // whether or not its code is one of the unattended ones.
                            BrinoTix.Classes.CLS_MenuOptions opt = new Classes.CLS_MenuOptions(commandLineArgs[3]);
                            if (commandLineArgs.Length > 4) //Cargamos los parametros de atencion desatentida
                                for (int idx = 4; idx < commandLineArgs.Length; idx++) 
                                    opt.ParameterList.Add(commandLineArgs[idx]);
                            opt.PerformOption();
                            System.Environment.Exit(0);
                        }
                    }
                }
                else {
                    // commandLineArgs[3] exists on the event-log branch because si_DESATENDIDO is
                    // true only with more than three arguments.
                    if (!si_DESATENDIDO) MessageBox.Show(string.Format("No fue posible conectarse con los datos de conexion: {0}", NASA.PROCNASA.GLOBAL.CONFIG.ProjectName));
                    else NASA.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog(string.Format("No fue posible conectarse con los datos de conexion: {0}[{1}]", NASA.PROCNASA.GLOBAL.CONFIG.ProjectName, commandLineArgs[3]),
                            "AuditaNet", System.Diagnostics.EventLogEntryType.Error, "Application");
                    System.Environment.Exit(0);
                }



            } catch (Exception ex) {
                // Any exception is reported as a connection failure is, the event log for an
                // unattended code, and the process exits before the main form opens.
                if (!EsUnaOpcionDesatentida(Environment.GetCommandLineArgs())) MessageBox.Show(string.Format("{0} ::: {1}", ex.TargetSite.Name, ex.Message));
                else NASA.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog(string.Format("{0} ::: {1}", ex.TargetSite.Name, ex.Message), "AuditaNet", System.Diagnostics.EventLogEntryType.Error, "Application");
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Returns true only when a fourth argument exists and, once trimmed and upper-cased,
        /// equals one of six codes; for example " ancm " matches, while a shorter command line
        /// returns false.
        /// </summary>
        static bool EsUnaOpcionDesatentida(string[] Parameters) {
            if (Parameters != null && Parameters.Length > 3) {
                switch (Parameters[3].Trim().ToUpper()) {
                    case "ANCJ"  : return true;
                    case "ANCM"  : return true;
                    case "ANBL"  : return true;
                    case "ANCT" : return true;
                    case "ANBQ": return true;
                    case "ANDF": return true;
                    default  : return false;
                }
            }
            else
                return false;
        }
    }
}
