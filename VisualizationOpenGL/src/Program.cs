using System;
using System.Windows.Forms;

namespace VisualizationOpenGL
{
    /// <summary>
    /// Starts the form on its own, without the controller or any texture loading.
    /// </summary>
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormOpenGL());
        }
    }
}
