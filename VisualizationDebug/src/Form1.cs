using System.Windows.Forms;

namespace VisualizationDebug
{
    /// <summary>
    /// Форма для потока дебага
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public Form1()
        {
            // Builds the list box that the debug log is written into; listBox1 is public for that
            // reason.
            InitializeComponent();
        }
    }
}
