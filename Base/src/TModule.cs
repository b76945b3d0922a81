using Base.Controller;
using Base.View;

namespace Base
{
    /// <summary>
    /// A part of the program that the controller finds and creates by itself (LoadModules); it
    /// adds its handlers in SetUpController and its layers in SetUpView.
    /// </summary>
    public abstract class TModule
    {
        public TModuleTypes ModuleType { get; protected set; }

        protected TController _controller;

        internal void SetUp(TController controller, TView view)
        {
            _controller = controller;
            SetUpController(controller);
            SetUpView(view, controller);
        }

        protected abstract void SetUpView(TView view, TController controller);

        protected abstract void SetUpController(TController controller);
    }
}
