using System.Drawing;
using System.Windows.Forms;
using VisualizationDebug.NAudioMy;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// The game's provider: the OpenGL back end, with the debug window beside the game for the
    /// log and the game's sound output hooked to the controller.
    /// </summary>
    class VisualizationDebug : VisualizationOpenGL.VisualizationOpenGL
    {
        private readonly Form1 _debugForm = new Form1();
        private readonly SoundNAudio _sound = new SoundNAudio();

        public void Log(string text)
        {
            _debugForm.listBox1.Items.Add(text);
        }

        protected override void InitVisualization2()
        {
            base.InitVisualization2();
            _sound.SetEvents(_controller);
        }

        public override void Run()
        {
            _debugForm.StartPosition = FormStartPosition.Manual;
            _debugForm.Location = new Point(CanvasWidth, 0);
            _debugForm.Show();
            base.Run();
        }
    }
}
