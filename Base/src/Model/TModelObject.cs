using Base.Controller;

namespace Base.Model
{
    /// <summary>
    /// Game state driven by controller events: SetEvents adds its handlers, ClearLinks removes
    /// them.
    /// </summary>
    public abstract class TModelObject
    {
        public abstract void SetEvents(TController controller);

        public virtual void ClearLinks()
        {
        }
    }
}
