/*
 * Base for bitmap source builders that wrap a BitmapSourceBuilder, held in Builder, and transform
 * its output.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal abstract class BitmapSourceDecorator : AbstractBitmapSourceBuilder
    {
        protected readonly BitmapSourceBuilder Builder;

        protected BitmapSourceDecorator(BitmapSourceBuilder builder)
        {
            Builder = builder;
        }
    }
}
