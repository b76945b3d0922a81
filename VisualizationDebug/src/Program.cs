/*
 * Builds the visualization host, a controller, and a model and view both bound to that controller,
 * then initializes the visualization with the controller, logs a start message and enters Run.
 */
using System.Windows.Forms;
using System.Media;
using Base;
using Base.View;
using Base.Controller;

namespace VisualizationDebug
{
    using VisualizationDebug.WalkThrough;
    static class Program
    {
        static VisualizationDebug _VDebug;

        static void Main(string[] args)
        {
            _VDebug = new VisualizationDebug();
            TController controller = new TController();
            Base.Model.TModel model = new Base.Model.TModel(controller);
            TView viev = new TView(controller, _VDebug);
            _VDebug.InitVisualization(controller);
            _VDebug.Log( "Запущено");
            _VDebug.Run();
        }
    }
}
