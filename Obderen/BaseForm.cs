using System.Windows.Forms;

namespace Obderen
{
    /// <summary>
    /// Common base of the program's windows.
    /// </summary>
    public class BaseForm : Form
    {
    }
}
