using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial
{
    /// <summary>
    /// Twido serials configuration
    /// </summary>
    public class TwidoSerialsConfigurationReader
    {
        /// <summary>
        /// The _builder
        /// </summary>
        private FromTwidoSerialsConfigurationBuilder _builder;

        /// <summary>
        /// Initializes the specified builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        internal void Initialize(FromTwidoSerialsConfigurationBuilder builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        public void Configure()
        {
            // Does nothing until Initialize has supplied a builder.
            if (_builder != null)
            {
                _builder.ConfigureAll();
            }
        }
    }
}
