using DevExpress.XtraWaitForm;

namespace BrinoTix.Forms
{
    /// <summary>
    /// The wait form that xANU100011 shows through its SplashScreenManager.
    /// </summary>
    public class WaitForm1 : WaitForm
    {
    }
}
