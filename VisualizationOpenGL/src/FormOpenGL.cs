using System.Windows.Forms;

namespace VisualizationOpenGL
{
    /// <summary>
    /// Game window: the OpenGL view fills it.
    /// </summary>
    public partial class FormOpenGL : Form
    {
        public FormOpenGL()
        {
            // Builds oglView; it is public so that the drawing back end sets it up and draws into it.
            InitializeComponent();
        }
    }
}
