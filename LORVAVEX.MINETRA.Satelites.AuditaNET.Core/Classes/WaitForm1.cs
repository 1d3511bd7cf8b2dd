namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core
{
    /// <summary>The wait window type given to SplashScreenManager while the book tables are checked.</summary>
    public class WaitForm1 : System.Windows.Forms.Form { }
}
