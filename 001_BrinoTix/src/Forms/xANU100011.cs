/*
 * Runs a canceled-invoice check on a background thread and shows the resulting table in a grid,
 * with an export of that grid to Excel. The Verificar button starts a thread through CallBack.
 * That thread reports each stage by firing step codes, which EventCallBackGral turns into UI work,
 * so the load handler must create CallBack and Splash before any click. The table the thread
 * returns is kept in dtXmlCanceled, which the export button later reads.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using DevExpress.XtraSplashScreen;
using BraviLin.BusinessLayer;
using NASA.PROCNASA.Classes;
using NASA.PROCNASA.BackgroundTask;
using NASA.PROCNASA.Controls;
using NASA.CONSOFT.WinForms;


namespace BrinoTix.Forms {
    public partial class xANU100011 : eBookGeneralRibbonForm {
        #region Declaraciones
        /// <summary>
        /// Holds the latest result table; it starts empty, so the export check finds zero rows
        /// before any verification has run.
        /// </summary>
        System.Data.DataTable dtXmlCanceled;
        private SplashScreenManager splash;
        public CLS_Comprobantes_BAL comprobantes_BAL;
        #endregion
        // Callbacks
        CLS_BackgroundCallBack CallBack;
        CTRL_LoadingSplash Splash;

        public xANU100011() {
            InitializeComponent();
            comprobantes_BAL = new CLS_Comprobantes_BAL();
            dtXmlCanceled = new System.Data.DataTable();
        }

        #region eventos de interfaz grafica y del Formulario

        /// <summary>
        /// Dispatches on the step code each background event carries; a null Response or an unknown
        /// code does nothing. WAITGRID and NOWAITGRID pair up to turn bEnableEvents off and back on
        /// around the splash, and LOADGRID rebinds the grid to the table sent with the event.
        /// </summary>
        private void EventCallBackGral(object sender, CLS_BackgroundResponse e) {
            if (e.Response != null) {
                switch (e.Response.StepCustom) {
                    case "LOADGRID":
                        XmlCanceledgridControl.DataSource = e.Response.TableValue;
                        // The designer groups the view by the RFC column, so this opens every RFC
                        // group after each new bind.
                        xmlCanceledGridView.ExpandAllGroups();
                        break;
                    case "WAITGRID":
                        bEnableEvents = false;
                        Splash.Show("Espere un momento", e.Response.StrValue);
                        break;
                    case "NOWAITGRID":
                        bEnableEvents = true;
                        Splash.Hide();
                        break;
                    case "SHOWMSSG":
                        SetProgramMessage(e.Response.MssgGral);
                        MessageBox.Show(e.Response.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the wait form on first use and shows it only if it is hidden, then updates its
        /// texts, so repeated calls reuse one visible form.
        /// </summary>
        private void MessageToSplash(string _caption, string _description) {
            if (splash == null)
                splash = new SplashScreenManager(this, typeof(WaitForm1), false, false);

            if (!splash.IsSplashFormVisible)
                splash.ShowWaitForm();

            splash.SetWaitFormCaption(_caption);
            splash.SetWaitFormDescription(_description);

        }

        /// <summary>
        /// Closes and disposes the wait form and clears the field, so the next MessageToSplash
        /// builds a new manager; does nothing when none exists.
        /// </summary>
        private void CloseSplash() {
            if (splash != null) {
                if (splash.IsSplashFormVisible)
                    splash.CloseWaitForm();

                splash.Dispose();
                splash = null;
            }
        }

        #endregion

        #region eventos de los controles que heredan el formulario base

        private void xANU100011_Load(object sender, EventArgs e) {
            ProgramMessageBarStaticItem.Caption = NASA.PROCNASA.GLOBAL.CONFIG.ProjectName;
            FormNameBarStaticItem.Caption = this.Name;

            // Splash and CallBack are built here rather than in the constructor, and the click
            // handler depends on both.
            Splash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.picture, DevExpress.Utils.HorzAlignment.Default);
            CallBack = new CLS_BackgroundCallBack();
            CallBack.GralCallBack += new EventHandler<CLS_BackgroundResponse>(EventCallBackGral);
        }

        #endregion

        private void StartbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            BraviLin.BusinessLayer.CLS_Comprobantes_BAL ComprobanteBAL = new BraviLin.BusinessLayer.CLS_Comprobantes_BAL();
            ComprobanteBAL.callBack = CallBack;

            CallBack.RunMethod(new Thread(delegate () {
                // Order matters: WAITGRID comes before the long call so the splash shows during
                // it, and NOWAITGRID comes right after so it hides before any message box.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "WAITGRID", StrValue = "Descargado XML" });
                
                dtXmlCanceled = ComprobanteBAL.ProcessCanceledInvoices();
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "NOWAITGRID"});
                // With zero rows no LOADGRID is fired, so only the message is shown.
                if (dtXmlCanceled.Rows.Count > 0)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADGRID", TableValue= dtXmlCanceled });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWMSSG", MssgGral = "Proceso Finalizado" });
                }
                else
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWMSSG", MssgGral = "No se obtuvieron comprobantes cancelados" });
                }
            }));
        }

        private void barButtonItem1_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (dtXmlCanceled.Rows.Count > 0)
            {
                System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
                ofd.ShowDialog();

                string hoy = DateTime.Now.ToString("yyyyMMdd");
                string _RutaExportacion = System.IO.Path.Combine(ofd.SelectedPath, "Complementos con cambio de estatus_" + hoy + ".xlsx");

                // A dialog closed without a choice leaves SelectedPath empty, which leads to the
                // message branch.
                if (!string.IsNullOrEmpty(ofd.SelectedPath))
                    XmlCanceledgridControl.ExportToXlsx(_RutaExportacion);
                else
                    MessageBox.Show("Carpeta NO Válida", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
                MessageBox.Show("No hay registros para exportar", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
