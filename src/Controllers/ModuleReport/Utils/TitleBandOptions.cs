using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Drawing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils {
   internal class TitleBandOptions {
      #region Fields
      // Controls
      //
      private XRControl[] _controls;
      #endregion

      #region Properties

      /// <summary>
      /// Gets or sets the title.
      /// </summary>
      internal TitleOptions TitleOptions { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether [add page break].
      /// </summary>
      internal bool AddPageBreak { get; set; }
      #endregion

      #region Create Methods

      /// <summary>
      /// By default this makes a bookmarked title in title case with no page break.
      /// </summary>
      internal TitleBandOptions(string title = "", int level = 0, XRControl tocParent = null,
                                bool formatToTitleCase = true, bool pageBreak = false, bool addBookMark = true)
         : this(new TitleOptions(title, level, tocParent, addBookMark, formatToTitleCase), pageBreak) {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="TitleBandOptions"/> class.
      /// </summary>
      internal TitleBandOptions(TitleOptions titleOptions, bool addPageBreak = false) {
         TitleOptions = titleOptions;
         AddPageBreak = addPageBreak;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="TitleBandOptions"/> class.
      /// </summary>
      internal TitleBandOptions(TitleOptions titleOptions, bool addPageBreak, XRControl[] controls) {
         TitleOptions = titleOptions;
         AddPageBreak = addPageBreak;

         _controls = controls;
      }

      /// <summary>
      /// Creates the band.
      /// </summary>
      internal Band CreateBand(out XRControl tocTitle) {
         // KeepTogetherWithDetailReports keeps the title on the same page as the detail report
         // that follows it.
         SombDetailBand detailBand = new SombDetailBand {
            Name = "MainDetailBand",
            HeightF = 31,
            Padding = new PaddingInfo(0, 0, 0, 0, 100),
            KeepTogetherWithDetailReports = true
         };

         // Page Break
         if (AddPageBreak) {
            // The page break sits at the top of the band, so the title starts on the new page.
            detailBand.Controls.AddRange(new XRControl[] 
               { new XRPageBreak { Location = new Point(0, 0) }
            });
         }

         if (TitleOptions != null) {
            var control = TitleOptions.CreateControl();
            // The title control is returned through the out parameter so the caller can use it as
            // a table of contents parent. It is null when there are no title options.
            tocTitle = control;
            detailBand.Controls.AddRange(new [] { control });
         }
         else {
            tocTitle = null;
         }

         if (_controls != null) {
            detailBand.Controls.AddRange(_controls);
            // Clearing the field means the extra controls are added only on the first call, since
            // a control can belong to only one band.
            _controls = null;
         }

         return detailBand;
      }

      #endregion
   }
}
