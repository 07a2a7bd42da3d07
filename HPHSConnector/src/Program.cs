using System;
using System.Windows.Forms;

namespace norremex.branerex.psb.HomeServer.SI.HPHSConnector
{
    static class Program
    {
        /// <summary>
        /// Runs the hidden connector form until the session ends or the application exits.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new frmClsService());
        }
    }
}
