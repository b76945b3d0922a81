using Base.Controller;

namespace Base.Model
{
    /// <summary>
    /// The program's model; it attaches itself to the controller when built. The model objects
    /// attach themselves through SetEvents.
    /// </summary>
    public class TModel
    {
        public TModel(TController controller)
        {
            controller.Model = this;
        }
    }
}
