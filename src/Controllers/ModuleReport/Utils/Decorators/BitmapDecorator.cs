/*
 * Base for image builders that wrap another image builder, held in BitmapBuilder, and transform
 * its image.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal abstract class BitmapDecorator : AbstractImageBuilder
    {
        protected readonly AbstractImageBuilder BitmapBuilder;

        protected BitmapDecorator(AbstractImageBuilder bitmapBuilder)
        {
            BitmapBuilder = bitmapBuilder;
        }        
    }
}
