/*
 * Lets the user pick a start and end date and, on Procesar, runs
 * CLS_Comprobantes_BAL.ProcessDistintXml for that range on a new thread; AutomaticProcess instead
 * runs AutomaticProcessDistinctXML for the same dates on the calling thread, with no splash or
 * callback. The worker reports its steps through CallBack to EventCallBackGral. WAITGRID shows the
 * splash and turns bEnableEvents off, NOWAITGRID turns it back on and hides the splash, and
 * SHOWMSSG shows the closing message. Load must run before the button is clicked, since it creates
 * Splash and CallBack.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using BraviLin.BusinessLayer;
using NASA.PROCNASA.BackgroundTask;
using NASA.PROCNASA.Controls;
using NASA.CONSOFT.WinForms;

namespace BrinoTix.Forms {
    /// <summary>
    /// Faltantes a nivel diferenciado: writes, for each company of the multi-company settings, the
    /// XML of the SAT records missing from the ERP header between the two dates.
    /// </summary>
    public partial class xANU100010 : eBookGeneralRibbonForm {
        #region Declaraciones
        /// <summary>Greater than 0 when the option runs unattended, with no form.</summary>
        public int isAutomatic;
        public string OrigenSAT { get; set; }
        #endregion
        // Callbacks
        CLS_BackgroundCallBack CallBack;
        CTRL_LoadingSplash Splash;

        public xANU100010() {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the picker itself, so setting these before an unattended run gives
        /// AutomaticProcess its dates.
        /// </summary>
        public DateTime FechaInicial {
            get { return FechaInicialDateTimePicker.Value; }
            set { FechaInicialDateTimePicker.Value = value; }
        }

        public DateTime FechaFinal {
            get { return FechaFinalDateTimePicker.Value; }
            set { FechaFinalDateTimePicker.Value = value; }
        }

        /// <summary>Runs the process for the form's dates on the calling thread.</summary>
        public void AutomaticProcess() {
            new CLS_Comprobantes_BAL().AutomaticProcessDistinctXML(FechaInicial, FechaFinal);
        }

        #region eventos de interfaz grafica y del Formulario

        /// <summary>
        /// A null Response is ignored, as is any StepCustom other than the three handled here.
        /// </summary>
        private void EventCallBackGral(object sender, CLS_BackgroundResponse e) {
            if (e.Response != null) {
                switch (e.Response.StepCustom) {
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

        private void xANU100010_Load(object sender, EventArgs e) {
            ProgramMessageBarStaticItem.Caption = NASA.PROCNASA.GLOBAL.CONFIG.ProjectName;
            FormNameBarStaticItem.Caption = this.Name;

            Splash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.picture, DevExpress.Utils.HorzAlignment.Default);
            CallBack = new CLS_BackgroundCallBack();
            CallBack.GralCallBack += new EventHandler<CLS_BackgroundResponse>(EventCallBackGral);
        }

        #endregion

        private void ProcessBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            CLS_Comprobantes_BAL ComprobanteBAL = new CLS_Comprobantes_BAL();
            // The business object gets the same CallBack that the thread below fires through.
            ComprobanteBAL.callBack = CallBack;
            // The dates are copied on the UI thread so the worker reads plain values captured by
            // the delegate rather than the pickers.
            DateTime fechaInicial = FechaInicial, fechaFinal = FechaFinal;

            // The steps fire in order: splash up before the work, then splash down, then the
            // message.
            CallBack.RunMethod(new Thread(delegate () {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "WAITGRID", StrValue = "Descargando XML" });
                ComprobanteBAL.ProcessDistintXml(fechaInicial, fechaFinal);
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "NOWAITGRID" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWMSSG", MssgGral = "Proceso Finalizado" });
            }));
        }
    }
}
