namespace Base
{
    /// <summary>
    /// Kinds of module. Modules are set up in this order.
    /// </summary>
    public enum TModuleTypes
    {
        Common,
        Notification,
        WT
    }
}
