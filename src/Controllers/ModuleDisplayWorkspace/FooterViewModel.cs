/*
 * Models the fixed four-button footer strip of a display page for the editor and writes it into
 * the page and screen definition models. Both constructors run InitObjects, which builds the
 * divider lines, one text property per button and a content box per button. The second constructor
 * then fills the four buttons from a KP_Zone. Each button's content box shows either a label model
 * or a custom text model, swapped by the label setters and by OnPropertyChanged. SaveToModel turns
 * the content boxes into one buffer zone and saves the lines on their own.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using Label = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Label;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    public class FooterViewModel : DisplayGraphicsClusterViewModel
    {
        #region Attributes

        /// <summary>
        /// Each button has a pair: a content box drawn in the footer cell and a text property
        /// holding the button's typed text. The R1 to R4 fields run from the left cell to the right
        /// cell.
        /// </summary>
        public ContentBoxViewModel _r1ButtonViewModel;
        protected TextProperty _r1ButtonProperty;
        public ContentBoxViewModel _r2ButtonViewModel;
        protected TextProperty _r2ButtonProperty;
        public ContentBoxViewModel _r3ButtonViewModel;
        protected TextProperty _r3ButtonProperty;
        public ContentBoxViewModel _r4ButtonViewModel;
        protected TextProperty _r4ButtonProperty;

        #endregion

        #region Constructors

        public FooterViewModel(DisplayPage page)
        {
            // Set before InitObjects, because InitObjects passes this page to
            // SetCleanValidatorOwner.
            AssociatedPage = page;

            InitObjects();
        }

        /// <summary>
        /// Chaining to the page constructor runs InitObjects first. Without that, the Label and
        /// Text setters below would find the button fields null.
        /// </summary>
        public FooterViewModel(DisplayPage page, KP_Zone kpZone, Screen screen)
            : this(page)
        {
            // The zone must hold exactly four objects, one per button in R1 to R4 order; a null
            // zone, a null list or any other count throws.
            if (kpZone == null || kpZone.Objects == null || 4 != kpZone.Objects.Count)
            {
                throw new SystemException();
            }

            // Each object must carry exactly one attribute, because only Attributes[0] is read
            // below.
            for (int i = 0; i < 4; i++)
            {
                KP_Object kpObject = kpZone.Objects[i];
                if (kpObject.Attributes == null || 1 != kpObject.Attributes.Count)
                {
                    throw new SystemException();
                }
            }

            // A Label data object puts its name on the button as a label model. A Text data object
            // puts its value in the button's text property. Any other data object leaves the text
            // empty.
            if (kpZone.Objects[0].Attributes[0].DataObject is Label)
            {
                LabelR1 = ((Label)kpZone.Objects[0].Attributes[0].DataObject).Name;
            }
            else if (kpZone.Objects[0].Attributes[0].DataObject is Text)
            {
                TextR1 = ((Text)kpZone.Objects[0].Attributes[0].DataObject).TextValue;
            }
            else
            {
                TextR1 = "";
            }
            if (kpZone.Objects[1].Attributes[0].DataObject is Label)
            {
                LabelR2 = ((Label)kpZone.Objects[1].Attributes[0].DataObject).Name;
            }
            else if (kpZone.Objects[1].Attributes[0].DataObject is Text)
            {
                TextR2 = ((Text)kpZone.Objects[1].Attributes[0].DataObject).TextValue;
            }
            else
            {
                TextR2 = "";
            }
            if (kpZone.Objects[2].Attributes[0].DataObject is Label)
            {
                LabelR3 = ((Label)kpZone.Objects[2].Attributes[0].DataObject).Name;
            }
            else if (kpZone.Objects[2].Attributes[0].DataObject is Text)
            {
                TextR3 = ((Text)kpZone.Objects[2].Attributes[0].DataObject).TextValue;
            }
            else
            {
                TextR3 = "";
            }
            if (kpZone.Objects[3].Attributes[0].DataObject is Label)
            {
                LabelR4 = ((Label)kpZone.Objects[3].Attributes[0].DataObject).Name;
            }
            else if (kpZone.Objects[3].Attributes[0].DataObject is Text)
            {
                TextR4 = ((Text)kpZone.Objects[3].Attributes[0].DataObject).TextValue;
            }
            else
            {
                TextR4 = "";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The page this footer belongs to; it is used as the owner when validators are set in
        /// InitObjects and Valid.
        /// </summary>
        private DisplayPage AssociatedPage
        {
            get;
            set;
        }

        /// <summary>
        /// Setting a label empties the button's text property and then shows a label model. If
        /// emptying the text raises the R1ButtonText change, OnPropertyChanged puts a custom text
        /// model in the box. Assigning the label model afterwards keeps the label on screen, so the
        /// order matters.
        /// </summary>
        public string LabelR1
        {
            set
            {
                _r1ButtonProperty.Value = "";
                _r1ButtonViewModel.DataObject = new LabelTextViewModel(value);
            }
        }
        public string LabelR2
        {
            set
            {
                _r2ButtonProperty.Value = "";
                _r2ButtonViewModel.DataObject = new LabelTextViewModel(value);
            }
        }
        public string LabelR3
        {
            set
            {
                _r3ButtonProperty.Value = "";
                _r3ButtonViewModel.DataObject = new LabelTextViewModel(value);
            }
        }
        public string LabelR4
        {
            set
            {
                _r4ButtonProperty.Value = "";
                _r4ButtonViewModel.DataObject = new LabelTextViewModel(value);
            }
        }

        /// <summary>
        /// Reads and writes the raw text of the R1 button. It returns an empty string after a label
        /// has been set through LabelR1.
        /// </summary>
        public string TextR1
        {
            get
            {
                return _r1ButtonProperty.Value;
            }
            set
            {
                _r1ButtonProperty.Value = value;
            }
        }

        public string TextR2
        {
            get
            {
                return _r2ButtonProperty.Value;
            }
            set
            {
                _r2ButtonProperty.Value = value;
            }
        }

        public string TextR3
        {
            get
            {
                return _r3ButtonProperty.Value;
            }
            set
            {
                _r3ButtonProperty.Value = value;
            }
        }

        public string TextR4
        {
            get
            {
                return _r4ButtonProperty.Value;
            }
            set
            {
                _r4ButtonProperty.Value = value;
            }
        }

        /// <summary>
        /// Exposes the R1 text property object itself, for validation in Valid. It is null only if
        /// read before InitObjects has run.
        /// </summary>
        public TextProperty R1TextProperty
        {
            get
            {
                return _r1ButtonProperty;
            }
        }
        public TextProperty R2TextProperty
        {
            get
            {
                return _r2ButtonProperty;
            }
        }
        public TextProperty R3TextProperty
        {
            get
            {
                return _r3ButtonProperty;
            }
        }
        public TextProperty R4TextProperty
        {
            get
            {
                return _r4ButtonProperty;
            }
        }

        /// <summary>
        /// When the change is named after a button's ButtonText, that button's box is rebuilt as a
        /// custom text model from the property's current value with the same 40 used at creation,
        /// replacing any label model. Names of other properties only pass through to the base
        /// class.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.PropertyName == string.Format("{0}ButtonText", ButtonId.R1))
                {
                    this._r1ButtonViewModel.DataObject = new CustomTextViewModel(this._r1ButtonProperty.Value, 40);
                }
                else if (e.PropertyName == string.Format("{0}ButtonText", ButtonId.R2))
                {
                    this._r2ButtonViewModel.DataObject = new CustomTextViewModel(this._r2ButtonProperty.Value, 40);
                }
                else if (e.PropertyName == string.Format("{0}ButtonText", ButtonId.R3))
                {
                    this._r3ButtonViewModel.DataObject = new CustomTextViewModel(this._r3ButtonProperty.Value, 40);
                }
                else if (e.PropertyName == string.Format("{0}ButtonText", ButtonId.R4))
                {
                    this._r4ButtonViewModel.DataObject = new CustomTextViewModel(this._r4ButtonProperty.Value, 40);
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Fixes the footer geometry: it spans x 0 to 240 and y 140 to 160. The top, height, left
        /// and width editors are hidden, so this geometry cannot be edited.
        /// </summary>
        private void InitObjects()
        {
            _top.IsVisible = false;
            _height.IsVisible = false;

            _left.IsVisible = false;
            _width.IsVisible = false;

            Top = 140;
            Height = 20;
            Left = 0;
            Width = 240;

            // The horizontal line along the footer's top edge, at y 140, spans the full 240 width.
            _clusterElements.Add(new LineViewModel
            {
                Top = 140,
                Left = 0,
                Orientation = Orientation.Horizontal,
                Width = 240,
                Thickness = 1,
                IsSelectableInEditor = false
            });

            // The vertical dividers at x 60, 120 and 180 split the footer into four 60-wide cells,
            // one per button.
            _clusterElements.Add(new LineViewModel
            {
                Top = 140,
                Left = 60,
                Orientation = Orientation.Vertical,
                Height = 20,
                Thickness = 1,
                IsSelectableInEditor = false
            });

            _clusterElements.Add(new LineViewModel
            {
                Top = 140,
                Left = 120,
                Orientation = Orientation.Vertical,
                Height = 20,
                Thickness = 1,
                IsSelectableInEditor = false
            });

            _clusterElements.Add(new LineViewModel
            {
                Top = 140,
                Left = 180,
                Orientation = Orientation.Vertical,
                Height = 20,
                Thickness = 1,
                IsSelectableInEditor = false
            });

            // Each button text property is registered with the cluster before its box is added.
            // Each box starts with empty custom text.
            this._r1ButtonProperty = new ButtonTextProperty(ButtonId.R1);
            AddAbstractProperty(this._r1ButtonProperty);

            this._r1ButtonViewModel = new ContentBoxViewModel
            {
                Top = 140,
                Left = 0,
                Width = 60,
                Height = 20,
                Alignment = AlignmentType.CENTER,
                FontSize = FontSize.Small,
                IsSelectableInEditor = false,
                IsSelectable = false,
                DataObject = new CustomTextViewModel("", 40)
            };
            _clusterElements.Add(this._r1ButtonViewModel);

            this._r2ButtonProperty = new ButtonTextProperty(ButtonId.R2);
            AddAbstractProperty(this._r2ButtonProperty);

            this._r2ButtonViewModel = new ContentBoxViewModel
            {
                Top = 140,
                Left = 60,
                Width = 60,
                Height = 20,
                Alignment = AlignmentType.CENTER,
                FontSize = FontSize.Small,
                IsSelectableInEditor = false,
                IsSelectable = false,
                DataObject = new CustomTextViewModel("", 40)
            };
            _clusterElements.Add(this._r2ButtonViewModel);

            this._r3ButtonProperty = new ButtonTextProperty(ButtonId.R3);
            AddAbstractProperty(this._r3ButtonProperty);

            this._r3ButtonViewModel = new ContentBoxViewModel
            {
                Top = 140,
                Left = 120,
                Width = 60,
                Height = 20,
                Alignment = AlignmentType.CENTER,
                FontSize = FontSize.Small,
                IsSelectableInEditor = false,
                IsSelectable = false,
                DataObject = new CustomTextViewModel("", 40)
            };
            _clusterElements.Add(this._r3ButtonViewModel);

            this._r4ButtonProperty = new ButtonTextProperty(ButtonId.R4);
            AddAbstractProperty(this._r4ButtonProperty);

            this._r4ButtonViewModel = new ContentBoxViewModel
            {
                Top = 140,
                Left = 180,
                Width = 60,
                Height = 20,
                Alignment = AlignmentType.CENTER,
                FontSize = FontSize.Small,
                IsSelectableInEditor = false,
                IsSelectable = false,
                DataObject = new CustomTextViewModel("", 40)
            };
            _clusterElements.Add(this._r4ButtonViewModel);

            // Gives the cluster the page as its validator owner, with the Page owner type.
            SetCleanValidatorOwner(AssociatedPage, this, Enum.ApplicationOwnerType.Page);
        }

        /// <summary>
        /// Sets each button's text property validator owner to the page, with owner type R1Events
        /// through R4Events matching the button.
        /// </summary>
        public override void Valid()
        {
            if (R1TextProperty != null)
            {
                R1TextProperty.SetPropertyValidatorOwner(AssociatedPage, ApplicationOwnerType.R1Events);
            }
            if (R2TextProperty != null)
            {
                R2TextProperty.SetPropertyValidatorOwner(AssociatedPage, ApplicationOwnerType.R2Events);
            }
            if (R3TextProperty != null)
            {
                R3TextProperty.SetPropertyValidatorOwner(AssociatedPage, ApplicationOwnerType.R3Events);
            }
            if (R4TextProperty != null)
            {
                R4TextProperty.SetPropertyValidatorOwner(AssociatedPage, ApplicationOwnerType.R4Events);
            }
        }

        /// <summary>
        /// Builds one buffer zone for the button texts and one KP_Zone holding their objects. The
        /// divider lines are saved separately through their own SaveToModel.
        /// </summary>
        public override void SaveToModel(KP_Page kpPage, ScreenSummary screen)
        {

            // ZoneId takes the screen's current zone count, which matches this zone's index once
            // it is added at the end below. The offset's first value is Width/8, so with the width
            // of 240 it is 30.
            var zone = new Zone
              {
                  ZoneId = screen.Screen.Zones.Count,
                  Attributes =
                  {
                      Type =
                      {
                          TypeAttribute = AttributeTypeEnum.Buffer
                      },
                      Alignments =
                      {
                          new AttributeAlignment(AlignmentType.CENTER)
                      },
                      FontsSize =
                      {
                          new AttributeFont(FontSize.Small)
                      },
                      Offsets =
                      {
                          new AttributeOffset(Width/8, 3)
                      }
                  }
              };

            // DisplayMode is created if the new Zone does not supply one, so the mode fields can
            // be set.
            if (zone.DisplayMode == null)
            {
                zone.DisplayMode = new DisplayMode();
            }
            zone.DisplayMode.Mode = DisplayModeType.MODE_OVW;
            zone.DisplayMode.SelectedMode = SelectedModeType.SELECTED;
            zone.DisplayMode.HorizontalOffset = 0;
            zone.DisplayMode.VerticalOffset = 0;

            var kpZone = new KP_Zone
              {
                  Id = zone.ZoneId,
                  Type = ScrollType.NoScroll,
                  NbVisibleElements = 0
              };

            int id = 0;

            // The loop goes through the cluster elements in the order InitObjects added them: the
            // four lines, then the boxes R1 to R4.
            foreach (DisplayGraphicsBaseViewModel displayGraphicsBaseViewModel in _clusterElements)
            {
                Type type = displayGraphicsBaseViewModel.GetType();
                // This is an exact type match, so only plain LineViewModel instances are saved as
                // lines. Subclasses fall through to the content box check.
                if (typeof(LineViewModel) == type)
                {
                    displayGraphicsBaseViewModel.SaveToModel(kpPage, screen);
                }
                else if (typeof(ContentBoxViewModel).IsAssignableFrom(type))
                {
                    ContentBoxViewModel contentBoxViewModel = displayGraphicsBaseViewModel as ContentBoxViewModel;

                    // Offsets are relative to the footer. The horizontal offset is measured from
                    // the left edge; for R3 it is 120 - 0 = 120. The vertical offset is measured
                    // up from the bottom edge; for each box it is 140 + 20 - (140 + 20) = 0.
                    var objInfo = new ObjectInfo
                    {
                        HorizontalOffset = displayGraphicsBaseViewModel.Left - Left,
                        VerticalOffset = Top + Height - (displayGraphicsBaseViewModel.Top + displayGraphicsBaseViewModel.Height),
                        ObjectWidgetLink = 0
                    };

                    // The object info is added before the box is saved, so a save failure below
                    // throws with this entry already in the zone.
                    zone.ObjectsInfo.Add(objInfo);

                    if (contentBoxViewModel != null)
                    {
                        // Objects get ids 0 to 3 in cluster order, so R1 is 0 and R4 is 3. A null
                        // result from the box throws.
                        KP_Object kpObject = contentBoxViewModel.SaveToModel(KP_AttributeTypeEnum.BUFFER);
                        if (kpObject == null)
                        {
                            throw new SystemException();
                        }
                        kpObject.Id = id++;
                        kpZone.Objects.Add(kpObject);
                    }

                    // This counts every content box, so the four-button footer ends with four
                    // visible elements.
                    kpZone.NbVisibleElements++;
                }
            }

            // Both zones are added only after every element has been saved. A throw inside the
            // loop therefore leaves the page's and the screen's zone lists without this footer's
            // zones.
            kpPage.Zones.Add(kpZone);
            screen.Screen.Zones.Add(zone);

            // The foreground zone is given the footer's left, its bottom edge (Top + Height =
            // 160), its width and its height: 0, 160, 240, 20 and 0.
            screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(Left, Top + Height, Width, Height, 0));
        }

        /// <summary>
        /// Resize handles have no effect here, so the footer keeps the geometry fixed in
        /// InitObjects.
        /// </summary>
        public override void ResizeObjet(int x, int y, int handleNumber)
        {
        }

        #endregion

    }
}
