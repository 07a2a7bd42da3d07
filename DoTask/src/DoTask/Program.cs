/*
 * Builds the main form from the command-line arguments and runs it only if setup has not already
 * closed and disposed it.
 */
using System;
using System.Windows.Forms;
using norremex.branerex.psb.HomeServer.ControlCentre;

namespace DoTask
{
    static class Program
    {
        /// <summary>
        /// DoTask.exe &lt;user type&gt; &lt;prefix&gt;_&lt;task&gt;
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            DoTaskMain main = new DoTaskMain(args);
            if (!main.IsDisposed)
                Application.Run(main);
        }
    }
}
