/*
 * Turns a menu option key into the action it starts. PerformOption first applies any project
 * selection passed in the parameter list, writing that project's database settings into the shared
 * CONFIG object. It then removes the project parameter so the remaining values are purely
 * positional, and finally opens the form matching the key. For one key the form is preset from
 * those positional values and, when flagged automatic, runs its process without being shown. A
 * failed project lookup or database check ends the process.
 */
using NASA.CONSOFT.CoreFoundation;
using NASA.CONSOFT.WinForms.Common;
using NASA.PROCNASA.DataAccess;
using static NASA.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AuditaNET.Forms;
using BrinoTix.Forms;
using NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects;
using NASA.PROCNASA.BusinessLayer;

namespace BrinoTix.Classes
{
    class CLS_MenuOptions : BaseMenuOptions
    {
        public CLS_MenuOptions(string OptionKey) : base(OptionKey)
        {
        }

        public override void PerformOption()
        {

            // Runs before any form is created, so CONFIG already holds the chosen project's
            // connection strings when the switch below opens one.
            VerifySelectProject(this.m_ParameterList);

            if (this.m_ParameterList != null && this.m_ParameterList.Count > 0)
            {
                // This is the same search as in VerifySelectProject, and only the first match is
                // removed. The other parameters keep their order for VerifyParamIRXLM, which reads
                // them by index.
                string varIdProject = this.m_ParameterList.Find(x => x.Contains("[ProjectId=")); 
                if (varIdProject != null && !string.IsNullOrEmpty(varIdProject))
                {
                    this.m_ParameterList.Remove(varIdProject); // el parametro debe ser ELIMINADO en caso de que este abriendo el proyecto.
                }
            }


            // Keys not listed here fall through without opening anything.
            switch (this.OptionKeys)
            {
                case "FUAA":
                    performForm(new Forms.xFUC100010());
                    break;
                case "FUAB":
                    xANU100010 FrmIRXLM = new xANU100010();

                    // Parameters are applied before the branch because isAutomatic, set here,
                    // decides whether the form is shown at all.
                    VerifyParamIRXLM(FrmIRXLM);
                    //Si es proceso automático, lo ejecutamos
                    if(FrmIRXLM.isAutomatic > 0)
                    {
                        
                        FrmIRXLM.AutomaticProcess();
                    }
                    else
                    {
                        performForm(FrmIRXLM);
                    }
                    break;
                case "FUAC":
                    xANU100011 FrmCONR = new xANU100011();
                    performForm(FrmCONR);
                    break;
                case "FUAE":
                    performForm(new xANR110014());
                    break;
            }
        }

        /// <summary>
        /// A form with an MDI parent opens non-modally inside it; otherwise it blocks as a modal
        /// dialog until closed.
        /// </summary>
        private void performForm(Form frm)
        {
            if (frm.MdiParent != null)
            {
                frm.Show();
            }
            else
            {
                frm.ShowDialog();
            }
        }

        public const string Server = "ConnectionServer";
        private NamedPipeClientStream ClientStream;
      
        /// <summary>
        /// Method to verify if the options received has a project id
        /// the option has to be [ProjectId=XXXX] where XXXX is the project id 
        /// to open when the application starts.
        /// </summary>
        private void VerifySelectProject(List<string> paramList)
        { 
            if (paramList != null && paramList.Count > 0)
            {
                // Only the first parameter containing the marker is used, and the regex keeps its
                // first run of digits, so "[ProjectId=42]" yields "42".
                string varIdProject = paramList.Find(x => x.Contains(@"[ProjectId="));
                if (!string.IsNullOrEmpty(varIdProject))
                {
                    string varIdProStr = Regex.Match(varIdProject, @"\d+").Value;

                   
                    // The local projects list is tried first, and the license web service is asked
                    // only when that list has no entry for this id.
                    var varProjectInfo = new NASA.CONSOFT.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project().GetProjectFromSys(Convert.ToInt32(varIdProStr));
                    if (varProjectInfo == null)
                    {
                        using (var varService = new NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.Service())
                        {
                            // The call carries a SOAP header whose user name and password are
                            // passed through CLS_Encryption.Encrypt before sending.
                            varService.AuthSoapHdValue = new NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.AuthSoapHd();
                            varService.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt("service_user");
                            varService.AuthSoapHdValue.Password = CLS_Encryption.Encrypt("YOUR_SERVICE_PASSWORD"); 
                            var varProInfo = varService.GetProject(Convert.ToInt32(varIdProStr));
                            if (varProInfo == null)
                            {
                                MessageBox.Show($"No fue posible encontrar al proyecto [{varIdProStr}] especificado en el Projects.sys");

                                // With no project found by either lookup, the application stops
                                // before any form opens.
                                System.Environment.Exit(0);
                                return;
                            }
                            else
                            {
                               
                                // Builds the same object type the local lookup returns. The
                                // service supplies no serial here, so IdSerial becomes 0 and
                                // LicenseSerial empty, which later makes CONFIG.LicenseCode "0".
                                varProjectInfo = new CLS_ProjectInfo();
                                varProjectInfo.EstuderDatabase = varProInfo.EstuderDatabsase;
                                varProjectInfo.PasswordDatabase = varProInfo.PasswordDatabase;
                                varProjectInfo.EbookDatabase = varProInfo.EbookDatabase;
                                varProjectInfo.PasswordPassword = varProInfo.PasswordPassword;
                                varProjectInfo.ConfigurationName = varProInfo.ConfigurationName;
                                varProjectInfo.PasswordServer = varProInfo.PasswordServer;
                                varProjectInfo.PasswordUser = varProInfo.PasswordUser;
                                varProjectInfo.IdSerial = 0;
                                varProjectInfo.Id = varProInfo.Id;
                                varProjectInfo.LicenseObjectId = varProInfo.LicenseObjectId;
                                varProjectInfo.LicenseSerial = string.Empty;


                            }
                        }
                    }

                    // From here both lookup paths share one project object, copied field by field
                    // into the global CONFIG.
                    CONFIG.DbEstuder = varProjectInfo.EstuderDatabase;
                    CONFIG.DbPass = varProjectInfo.PasswordDatabase;
                    CONFIG.DbSystem = varProjectInfo.EbookDatabase;
                    CONFIG.Password = varProjectInfo.PasswordPassword;
                    CONFIG.ProjectName = varProjectInfo.ConfigurationName;
                    CONFIG.Server = varProjectInfo.PasswordServer;
                    CONFIG.Username = varProjectInfo.PasswordUser;
                    CONFIG.LicenseCode = varProjectInfo.IdSerial.ToString();
                    CONFIG.ProjectCode = varProjectInfo.Id.ToString();
                    CONFIG.LicenseObjectId = varProjectInfo.LicenseObjectId;
                    CONFIG.LicenseSerial = varProjectInfo.LicenseSerial;


                    // A non-empty user name selects SQL login strings with uid and pwd. An empty
                    // one selects integrated security, and the stored password is then not used.
                    if (!string.IsNullOrEmpty(CONFIG.Username))
                    {
                        CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.Trim(), CONFIG.Username.Trim(), CONFIG.Password.Trim(), CONFIG.DbSystem.Trim());
                        CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.Trim(), CONFIG.Username.Trim(), CONFIG.Password.Trim(), CONFIG.DbPass.Trim());
                        CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.Trim(), CONFIG.Username.Trim(), CONFIG.Password.Trim(), CONFIG.DbEstuder.Trim());
                    }
                    else
                    {
                        CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbSystem.Trim(), CONFIG.Server.Trim());
                        CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbPass.Trim(), CONFIG.Server.Trim());
                        CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbEstuder.Trim(), CONFIG.Server.Trim());

                    }
                    // The SIST name receives the Estuder string and BOOK receives the System
                    // string, so these names do not match their databases; keep the pairing when
                    // editing.
                    CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                    CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                    CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;

                    CONFIG.CLAVE_SISTEMA = Properties.Resources.ProgramName;
                    // Only the System connection is tested, and on failure the process exits after
                    // the message.
                    if (!SqlHelper.VerifyDatabaseConnection(CONFIG.SystemConnectionString))
                    {
                        MessageBox.Show($"No fue posible contectarse al proyecto especificado: {varIdProStr}");
                        System.Environment.Exit(0);
                    }
                }
            }
        }
        /// <summary>
        /// Reads positional parameters: [0] is the automatic flag, [1] and [2] the start and end
        /// dates, [3] a month count and [4] an origin selector. Exactly three values use the given
        /// dates, while four or more let [3] decide how the dates are set.
        /// </summary>
        private void VerifyParamIRXLM(xANU100010 Frm)
        {
            if (m_ParameterList != null && m_ParameterList.Count > 0)
            {
                //variable para indicar si se estará ejecutando de manera automatica
                if (Convert.ToInt32(m_ParameterList[0]) > 0)
                {
                    Frm.isAutomatic = 1;
                }
                
                if (m_ParameterList.Count == 3)
                {
                    Frm.FechaInicial = Convert.ToDateTime(m_ParameterList[1]);
                    Frm.FechaFinal = Convert.ToDateTime(m_ParameterList[2]);


                }
                if (m_ParameterList.Count >= 4)
                {
                    //Si se envia 0 es de forma manual, asigna fechas
                    if (Convert.ToInt32(m_ParameterList[3])>0)
                    {
                        // For example, [3] = "6" sets the end to today and the start six months
                        // earlier, and [1] and [2] are then ignored.
                        Frm.FechaFinal = DateTime.Today;
                        Frm.FechaInicial = Frm.FechaFinal.AddMonths(-Convert.ToInt32(m_ParameterList[3]));
                    }
                    else
                    {
                        Frm.FechaInicial = Convert.ToDateTime(m_ParameterList[1]);
                        Frm.FechaFinal = Convert.ToDateTime(m_ParameterList[2]);
                    }
                    // The origin is set only when exactly five values arrive: 0 selects both
                    // Clientes and Proveedores, 2 only Clientes, and 1 or any other number only
                    // Proveedores.
                    if(m_ParameterList.Count==5)
                    {
                        switch (Convert.ToInt32(m_ParameterList[4]))
                        {
                            case 0:
                                Frm.OrigenSAT = "''Clientes'',''Proveedores''";
                                break;
                            case 1:
                                Frm.OrigenSAT = "''Proveedores''";
                                break;
                            case 2:
                                Frm.OrigenSAT = "''Clientes''";
                                break;
                            default:
                                Frm.OrigenSAT = "''Proveedores''";
                                break;
                        }
                    }
                }

            }
        }
    }
}
