// Stand-in for the maker's NASA.PROCNASA background tasks and loading splash.
using System;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;

namespace NASA.PROCNASA.BackgroundTask
{
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public string StrValue { get; set; }
        public string MssgGral { get; set; }
        public DataTable TableValue { get; set; }
    }

    public class CLS_BackgroundResponse : EventArgs
    {
        public CLS_BackgroundResponseInfo Response { get; set; }
    }

    /// <summary>
    /// Runs work on a thread and raises GralCallBack for each step, on the thread that created the
    /// callback when that thread has a synchronization context (a form's UI thread).
    /// </summary>
    public class CLS_BackgroundCallBack
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public event EventHandler<CLS_BackgroundResponse> GralCallBack;

        public void RunMethod(Thread thread) => thread.Start();

        public void FireEvent(CLS_BackgroundResponseInfo info)
        {
            var response = new CLS_BackgroundResponse { Response = info };
            if (context == null)
                GralCallBack?.Invoke(this, response);
            else
                context.Send(state => GralCallBack?.Invoke(this, response), null);
        }
    }
}

namespace NASA.PROCNASA.Controls
{
    /// <summary>A wait panel shown over a form.</summary>
    public class CTRL_LoadingSplash
    {
        public enum eLoadingType { picture }

        private readonly Form form;
        private readonly Label panel = new Label
        {
            Size = new Size(320, 60),
            TextAlign = ContentAlignment.MiddleCenter,
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.White
        };

        public CTRL_LoadingSplash(Form form, eLoadingType loadingType, HorzAlignment alignment)
        {
            this.form = form;
        }

        public void Show(string caption, string description)
        {
            panel.Text = caption + Environment.NewLine + description;
            panel.Location = new Point((form.ClientSize.Width - panel.Width) / 2, (form.ClientSize.Height - panel.Height) / 2);
            form.Controls.Add(panel);
            panel.BringToFront();
        }

        public void Hide() => form.Controls.Remove(panel);
    }
}
