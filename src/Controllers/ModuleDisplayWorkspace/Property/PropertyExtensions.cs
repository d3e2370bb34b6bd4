namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// Casts used when templates reach into the properties of their elements.
    /// </summary>
    public static class PropertyExtensions
    {
        /// <summary>
        /// Casts an object to the given type (throws when it is of another type).
        /// </summary>
        public static T CastTo<T>(this object value)
        {
            return (T)value;
        }
    }
}
