/*
 * Forwards CreateBand to a wrapped detail band builder that ChangeBuilder can swap. The
 * constructor accepts null, and in that case CreateBand returns null. ChangeBuilder rejects null.
 */
using System;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal abstract class DetailBandDecorator : DetailBandBuilder
    {
         protected DetailBandBuilder Builder;

         protected DetailBandDecorator(DetailBandBuilder builder)
         {
           Builder = builder;
         }

        internal void ChangeBuilder(DetailBandBuilder builder)
        {
            if (builder == null)
            {
              throw new ArgumentNullException("builder");
            }

            Builder = builder;
        }

        internal override Band CreateBand()
        {
            if (null == Builder)
            {
              return null;
            }

            return Builder.CreateBand();
        }
    }
}
