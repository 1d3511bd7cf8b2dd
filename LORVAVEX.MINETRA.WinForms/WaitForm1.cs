using System.Windows.Forms;

namespace LORVAVEX.MINETRA.WinForms
{
    /// <summary>The wait window type the screens give their SplashScreenManager, which shows the caption and description.</summary>
    public class WaitForm1 : Form { }
}
