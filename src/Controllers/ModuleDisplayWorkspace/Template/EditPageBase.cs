/*
 * Keeps a template page's content boxes, sorted into four zones, and its lines, and writes them
 * back into the page and screen models. Subclasses build the page through AddContentInZone and
 * AddLine, which also pass each element to AddElement. SaveElementsToModel does nothing while
 * _pageLoading is set or when the page or screen is missing. Otherwise it clears the model's
 * collections and rebuilds them from the header, the footer, the four zone lists and the lines.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{ 
    public class EditPageBase:EmptyTemplate
    {
        /// <summary>
        /// Zone1 to Zone4 map to _contents0 to _contents3 in AddContentInZone and to
        /// ScrollType.Zone1 to Zone4 when saving.
        /// </summary>
        protected enum ZoneNumber
        {
            Zone1,
            Zone2,
            Zone3,
            Zone4
        }

        protected List<ContentBoxViewModel> _contents0;
        protected List<ContentBoxViewModel> _contents1;
        protected List<ContentBoxViewModel> _contents2;
        protected List<ContentBoxViewModel> _contents3;
        private List<LineViewModel> _lines;

        /// <summary>
        /// Init a page.
        /// </summary>
        /// <param name="templateId">Template identifier.</param>
        public EditPageBase(TemplateType templateId)
            : base(templateId)
        {
            _contents0= new List<ContentBoxViewModel>();
            _contents1= new List<ContentBoxViewModel>();
            _contents2= new List<ContentBoxViewModel>();
            _contents3= new List<ContentBoxViewModel>();
            _lines= new List<LineViewModel>();
        }

        /// <summary>
        /// Add content frame work element in a zone.
        /// </summary>
        /// <param name="content">Content element.</param>
        /// <param name="zoneNbr">Zone number where add the content.</param>
        protected void AddContentInZone(ContentBoxViewModel content, ZoneNumber zoneNbr)
        {
            // A value outside the four cases adds the content to no zone list, but AddElement
            // below still runs for it.
            switch (zoneNbr)
            {
                case ZoneNumber.Zone1:
                    _contents0.Add(content);
                    break;
                case ZoneNumber.Zone2:
                    _contents1.Add(content);
                    break;
                case ZoneNumber.Zone3:
                    _contents2.Add(content);
                    break;
                case ZoneNumber.Zone4:
                    _contents3.Add(content);
                    break;
            }
            AddElement(content);
        }

        /// <summary>
        /// Add line to collection and displayed the line on the DrawingCanvas.
        /// </summary>
        /// <param name="line">The line that will be added.</param>
        protected void AddLine(LineViewModel line)
        {
            _lines.Add(line);
            AddElement(line);
        }

        /// <summary>
        /// Save element types defined on the template to model.
        /// </summary>
        protected override void SaveElementsToModel()
        {
            // While _pageLoading is set, nothing below runs, so the model is neither cleared nor
            // rewritten.
            if (_pageLoading)
            {
                return;
            }

            //If there is no page or screen, return.
            if (_kpPage == null || _screen == null)
            {
                return;
            }

            // Every target collection is emptied first, so after the save the model holds only
            // what the calls below write.
            _kpPage.Zones.Clear();
            _screen.Screen.BackgroundObjects.Clear();
            _screen.Screen.ScrollBars.Clear();
            _screen.Screen.Widgets.Clear();
            _screen.Screen.Zones.Clear();
            _screen.Screen.Configuration.BackgroundLines.Clear();
            _screen.Screen.Configuration.ForegroundZones.Clear();

            _header.SaveToModel(_kpPage,_screen  );
            _footer.SaveToModel(_kpPage,_screen );
            // Each zone list is paired with its own ScrollType. Swapping the arguments would move
            // contents into another zone of the saved screen.
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents0, ScrollType.Zone1);
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents1, ScrollType.Zone2);
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents2, ScrollType.Zone3);
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents3, ScrollType.Zone4);

            // Lines are written last, after the header, the footer and all four zones.
            foreach (LineViewModel line in _lines)
            {
                line.SaveToModel(_kpPage, _screen);
            }
        }
    }
}
