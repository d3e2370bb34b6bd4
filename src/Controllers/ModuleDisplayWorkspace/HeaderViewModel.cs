/*
 * Builds and persists the header strip at the top of a display page: a 240 by 25 cluster with an
 * alarm box, a title box and stacked date and time boxes, separated by lines. InitObjects lays out
 * these children, and the page-only constructor always runs it. The zone constructor then fills
 * the title and the date and time formats from a loaded KP_Zone whose four objects sit at indexes
 * 0 to 3. The title text lives in _titleProperty, and OnPropertyChanged rebuilds the title box's
 * data object whenever the title or the label/text mode changes. SaveToModel writes the cluster
 * back as one screen Zone plus one KP_Zone, using the same four object ids that the zone
 * constructor reads.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Display;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using System.ComponentModel;
using System.Windows;
using System.Dynamic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using System.Windows.Controls;
 using Enum = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using ScrollType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ScrollType;
using Label = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Label;
using ScreenDefinitionFile = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    public class HeaderViewModel : DisplayGraphicsClusterViewModel
    {
        /// <summary>
        /// Date object from the loaded zone; SaveToModel reuses it as is while the date box's
        /// format still matches its format.
        /// </summary>
        private KP_Object _kpObjectDate;
        /// <summary>
        /// Time object from the loaded zone; SaveToModel reuses it the same way while the time
        /// format is unchanged.
        /// </summary>
        private KP_Object _kpObjectTime;
        protected ContentBoxViewModel _alarmViewModel;
        protected ContentBoxViewModel _titleViewModel;
        protected ContentBoxViewModel _dateViewModel;
        protected ContentBoxViewModel _timeViewModel;
        protected Property.TextProperty _titleProperty;
        /// <summary>
        /// True means the title is a user label, false a free text, and null neither;
        /// OnPropertyChanged rebuilds the title box only when this has a value.
        /// </summary>
        private bool? _isLabel=null;
        /// <summary>
        /// Serves as both the name of the title property and the name OnPropertyChanged matches to
        /// detect title edits.
        /// </summary>
        internal static string TitlePropertyName = LocalizationResources.PageTitle;

        /// <summary>
        /// Sets the page first because InitObjects passes AssociatedPage to SetCleanValidatorOwner.
        /// </summary>
        public HeaderViewModel(DisplayPage page):base()
        {
            AssociatedPage = page;
            InitObjects();
        }

        /// <summary>
        /// Loads a saved header; the page-only constructor has already built the children, so this
        /// only overwrites the title and the two formats.
        /// </summary>
        public HeaderViewModel(DisplayPage page, KP_Zone kpZone, ScreenDefinitionFile.Screen screen):this(page)
        {
            // Index 1 is the title, 2 the date and 3 the time, matching the ids SaveToModel
            // assigns, so any other object count is rejected.
            if (kpZone == null || kpZone.Objects == null || 4 != kpZone.Objects.Count)
            {
                throw new SystemException();
            }
            if (kpZone.Objects[1].Attributes == null)
            {
                throw new SystemException();
            }
            // Only the first attribute of the title object is read, and it must hold chosen data.
            if (KP_AttributeTypeEnum.ChoosenData != kpZone.Objects[1].Attributes[0].Type)
            {
                throw new SystemException();
            }
            // Exact type comparisons, so a subclass of Text or Label falls through to null and the
            // title becomes empty.
            if (typeof(Text) == kpZone.Objects[1].Attributes[0].DataObject.GetType())
            {
                _isLabel = false;
            }
            else if (typeof(Label) == kpZone.Objects[1].Attributes[0].DataObject.GetType())
            {
                _isLabel = true;
            }
            else
            {
                _isLabel = null;
            }
            // Kept so that an unchanged header saves these same objects back instead of
            // regenerating them.
            _kpObjectDate = kpZone.Objects[2];
            _kpObjectTime = kpZone.Objects[3];
            ((DateSystemViewModel)_dateViewModel.DataObject).DateFormat = ((DateSystem)_kpObjectDate.Attributes[0].DataObject).DateFormat;
            ((DateSystemViewModel)_timeViewModel.DataObject).TimeFormat = ((DateSystem)_kpObjectTime.Attributes[0].DataObject).TimeFormat;
            // With a label the stored title is the label's name; with a text it is the text value
            // itself.
            if (_isLabel.HasValue)
            {
                if (_isLabel.Value)
                {
                    _titleProperty.Value = ((Label)kpZone.Objects[1].Attributes[0].DataObject).Name;
                }
                else
                {
                    _titleProperty.Value = ((Text)kpZone.Objects[1].Attributes[0].DataObject).TextValue;
                }
            }
            else
            {
                _titleProperty.Value = "";
            }
        }

        private DisplayPage AssociatedPage {get;set;}

        public string Title
        {
            get { return _titleProperty.Value; }
            set { _titleProperty.Value = value; }
        }

        public TextProperty TitleProperty { get { return _titleProperty; } }

        /// <summary>
        /// Assigning a data object directly clears the mode, so OnPropertyChanged stops replacing
        /// this object on later title edits.
        /// </summary>
        public DisplayDataObjectViewModel TitleViewModel 
        {
            get { return _titleViewModel.DataObject; }
            set
            {
                _isLabel = null;
                _titleViewModel.DataObject = value;
            }
        }

        /// <summary>
        /// Null changes only the stored mode and leaves the title box as it is.
        /// </summary>
        public bool? IsLabel
        {
            get { return _isLabel; }
            set
            {
                _isLabel = value;
                if( _isLabel.HasValue)
                {
                    if (_isLabel.Value)
                    {
                        // The casts below rely on the TypeContent assignment having given the box
                        // a data object of the matching view model type.
                        _titleViewModel.TypeContent = ContentType.ContentLabel;
                        ((LabelTextViewModel)_titleViewModel.DataObject).SetLabelValidationContext(UserLabelValidationContext.Title);
                        ((LabelTextViewModel)_titleViewModel.DataObject).Label = _titleProperty.Value;
                    }
                    else
                    {
                        _titleViewModel.TypeContent = ContentType.ContentText;
                     ((CustomTextViewModel)_titleViewModel.DataObject).Text = _titleProperty.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the title box from the current title on a title or mode change, before the base
        /// raises the event; with no mode set, the box is left alone.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e != null && _isLabel.HasValue)
            {
                if (e.PropertyName == TitlePropertyName || e.PropertyName == "IsLabel")
                {
                    if (_isLabel.Value)
                    {
                        // Label mode wraps the title in a label view model bound to the title
                        // validation context, as the IsLabel setter does.
                        var title = new LabelTextViewModel(_titleProperty.Value);
                        title.SetLabelValidationContext(UserLabelValidationContext.Title);
                        _titleViewModel.DataObject = title;
                    }
                    else
                    {
                        _titleViewModel.DataObject = new CustomTextViewModel(_titleProperty.Value, 40);
                    }
                }
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Lays out the fixed geometry: alarm from x 0 to 60, title from 60 to 180, date and time
        /// from 180 to 240, with the date at y 0 and the time at y 11, each 11 high.
        /// </summary>
        private void InitObjects()
        {
            // A new header therefore starts in text mode with the title box holding "Title".
            _isLabel = false;
            _titleProperty = new TextProperty(TitlePropertyName, "Title", 60);
            AddAbstractProperty(_titleProperty);
            // Hides the position properties because the header's place and size are fixed by the
            // values set below.
            _top.IsVisible = false;
            _height.IsVisible = false;
            _left.IsVisible = false;
            _width.IsVisible = false;
            Top = 0;
            Height = 25;
            Left = 0;
            Width = 240;

            // Bottom border along y 24, one pixel above the cluster's 25-pixel height.
            _clusterElements.Add(new LineViewModel { Top = 24, Left = 0, Orientation = Orientation.Horizontal, Width = 240, Thickness = 1, IsSelectableInEditor = false });
            // The alarm box's content is an If function whose arguments are the alarm state
            // summary, the alarm-active label and an empty text.
            _alarmViewModel = new ContentBoxViewModel { Top = 4, Left = 0, Width = 60, Height = 17, Alignment = AlignmentType.AlignCenter, FontSize = FontSize.Small, IsSelectableInEditor = false, IsSelectable=false, DataObject = new FunctionViewModel(FunctionType.FunctionIf, new FunctionViewModel(FunctionType.FunctionAlarmStateSummary), new LabelTextViewModel(Resources.Display.Label.Library.AlarmActive), new CustomTextViewModel("",40)) };
            _clusterElements.Add(_alarmViewModel);
            _clusterElements.Add(new LineViewModel { Top = 0, Left = 60, Orientation = Orientation.Vertical, Height = 24, Thickness = 1, IsSelectableInEditor = false });
            _titleViewModel = new ContentBoxViewModel { Top = 4, Left = 60, Width = 120, Height = 17, Alignment = AlignmentType.AlignCenter, FontSize = FontSize.Small, IsSelectableInEditor = false, IsSelectable = false, DataObject = new CustomTextViewModel("Title",40) };
            _clusterElements.Add(_titleViewModel);
            _clusterElements.Add(new LineViewModel { Top = 0, Left = 180, Orientation = Orientation.Vertical, Height = 24, Thickness = 1, IsSelectableInEditor = false });
            // Setting TypeContent to a date content is what the next cast relies on to give the
            // box a DateSystemViewModel.
            _dateViewModel = new ContentBoxViewModel { Top = 0, Left = 180, Width = 60, Height = 11, Alignment = AlignmentType.AlignCenter, FontSize = FontSize.Micro, TypeContent = ContentType.ContentDateSystem, IsSelectableInEditor = false,  IsSelectable = false };
            ((DateSystemViewModel)_dateViewModel.DataObject).ShowTime = false;
            _clusterElements.Add(_dateViewModel);
            // The date and time boxes share one handler, so an edit to either is reported the same
            // way.
            _dateViewModel.Changed += new ChangedEventHandler(_dateViewModel_Changed);
            _timeViewModel = new ContentBoxViewModel { Top = 11, Left = 180, Width = 60, Height = 11, Alignment = AlignmentType.AlignCenter, FontSize = FontSize.Micro, TypeContent = ContentType.ContentDateSystem, IsSelectableInEditor = false, IsSelectable = false };
            ((DateSystemViewModel)_timeViewModel.DataObject).ShowDate = false;
            _clusterElements.Add(_timeViewModel);
            _timeViewModel.Changed += new ChangedEventHandler(_dateViewModel_Changed);

            // Runs after all children exist, with the page that the constructor set just before
            // calling this method.
            SetCleanValidatorOwner(AssociatedPage, this, ApplicationOwnerType.Page);
        }

        /// <summary>
        /// Forwards only changes to a property's value, so other notifications from the child boxes
        /// are not passed on as changes to the header.
        /// </summary>
        private void _dateViewModel_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e != null && Property.AbstractProperty.ValuePropertyName == e.PropertyName)
            {
                OnChanged(e);
            }
        }

        /// <summary>
        /// Left empty so the header keeps its fixed size when resize handles are dragged.
        /// </summary>
        public override void ResizeObjet(int x, int y, int handleNumber)
        {
            
        }
        /// <summary>
        /// Unhooks the shared handler before disposing the boxes that raise it.
        /// </summary>
        public override void Dispose()
        {
            _dateViewModel.Changed -= _dateViewModel_Changed;
            _timeViewModel.Changed -= _dateViewModel_Changed;
            if (_alarmViewModel != null)
            {
                _alarmViewModel.Dispose();
            }
            if (_titleViewModel != null)
            {
                _titleViewModel.Dispose();
            }
            if (_dateViewModel != null)
            {
                _dateViewModel.Dispose();
            }
            if (_timeViewModel != null)
            {
                _timeViewModel.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Each call appends one zone to the screen and one KP_Zone to the page, and refreshes the
        /// cached date and time objects when their formats differ.
        /// </summary>
        public override void SaveToModel(KP_Page kpPage, ScreenDefinitionFile.ScreenSummary screen)
        {
            //zone
            JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Zone zone = new  JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Zone();
            // The new zone's id is the number of zones already on the screen, so with 3 zones it
            // becomes 3, and the KP_Zone gets the same id.
            zone.ZoneId = screen.Screen.Zones.Count;
            zone.Attributes.Type.TypeAttribute = AttributeTypeEnum.AttributeWidgetPageHeader;
            //alignments
            zone.Attributes.Alignments.Add(new AttributeAlignment(AlignmentType.AlignCenter ));
            zone.Attributes.Alignments.Add(new AttributeAlignment(AlignmentType.AlignCenter ));
            zone.Attributes.Alignments.Add(new AttributeAlignment(AlignmentType.AlignCenter ));
            //fonts
            zone.Attributes.FontsSize.Add(new AttributeFont(FontSize.Small));
            zone.Attributes.FontsSize.Add(new AttributeFont(FontSize.Small));
            zone.Attributes.FontsSize.Add(new AttributeFont(FontSize.Micro));
            //offsets
            zone.Attributes.Offsets.Add(new AttributeOffset(_alarmViewModel.Width / 2, 3 ));
            zone.Attributes.Offsets.Add(new AttributeOffset(_titleViewModel.Width/ 2, 3 ));
            zone.Attributes.Offsets.Add(new AttributeOffset(_dateViewModel.Width/ 2, 1));
            //displayMode
            if (null == zone.DisplayMode)
            {
                zone.DisplayMode = new JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.DisplayMode();
            }
            zone.DisplayMode.Mode = DisplayModeType.DisplayKeyFunction;
            zone.DisplayMode.SelectedMode = SelectedModeType.NavigationKeyAbsolute;
            zone.DisplayMode.HorizontalOffset = 0;
            zone.DisplayMode.VerticalOffset = 0;
            //kp_zone
            KP_Zone kpZone = new KP_Zone();
            kpZone.Id = zone.ZoneId;
            kpZone.Type = ScrollType.ScrollNone;
            // Matches the four objects added below.
            kpZone.NbVisibleElements = 4;

            //Clustre elemnets
            foreach (DisplayGraphicsBaseViewModel graphicsElement in _clusterElements)
            {
                Type graphicsType = graphicsElement.GetType();

                if (typeof(LineViewModel) == graphicsType)
                {
                    graphicsElement.SaveToModel(kpPage, screen);
                    
                }
            }
            {
                //object alarm
                ObjectInfo objectInfo = new ObjectInfo();
                // Vertical offsets run from the header's bottom edge up to the box's bottom edge;
                // for the alarm that is 0 + 25 - (4 + 17) = 4.
                objectInfo.HorizontalOffset = _alarmViewModel.Left - Left;
                objectInfo.VerticalOffset = Top + Height - (_alarmViewModel.Top + _alarmViewModel.Height);
                objectInfo.ObjectWidgetLink = 0;
                zone.ObjectsInfo.Add(objectInfo);
                // The alarm is saved as an alarm summary attribute, and a null result aborts the
                // whole save.
                KP_Object kpObject = _alarmViewModel.SaveToModel(KP_AttributeTypeEnum.AlarmSummary);
                if (null == kpObject)
                {
                    throw new SystemException();
                }
                // Ids 0 to 3 follow the list order, which the zone constructor relies on when it
                // indexes the objects.
                kpObject.Id = 0;
                kpZone.Objects.Add(kpObject);
                {
                    //object title
                    ObjectInfo objectInfo2 = new ObjectInfo();
                    objectInfo2.HorizontalOffset = _titleViewModel.Left - Left;
                    objectInfo2.VerticalOffset = Top + Height - (_titleViewModel.Top + _titleViewModel.Height);
                    objectInfo2.ObjectWidgetLink = 0;
                    zone.ObjectsInfo.Add(objectInfo2);
                    // Saved as chosen data, which is the attribute type the zone constructor
                    // requires at index 1.
                    KP_Object kpObject2 = _titleViewModel.SaveToModel(KP_AttributeTypeEnum.ChoosenData);
                    if (null == kpObject2)
                    {
                        throw new SystemException();
                    }
                    kpObject2.Id = 1;
                    kpZone.Objects.Add(kpObject2);
                    {
                        //object date
                        ObjectInfo objectInfo3 = new ObjectInfo();
                        objectInfo3.HorizontalOffset = _dateViewModel.Left - Left;
                        // For the date the offset is 25 - (0 + 11) = 14.
                        objectInfo3.VerticalOffset = Top + Height - (_dateViewModel.Top + _dateViewModel.Height);
                        objectInfo3.ObjectWidgetLink = 0;
                        zone.ObjectsInfo.Add(objectInfo3);
                        // Regenerates the date object only when none was loaded or the box's date
                        // format no longer matches the cached one.
                        if (_kpObjectDate == null || ((DateSystem)_kpObjectDate.Attributes[0].DataObject).DateFormat != ((DateSystemViewModel)_dateViewModel.DataObject).DateFormat)
                        {
                            _kpObjectDate = _dateViewModel.SaveToModel(KP_AttributeTypeEnum.CurrentDateTimeValue);
                            _kpObjectDate.Id = 2;
                        }
                        kpZone.Objects.Add(_kpObjectDate);
                        {
                            //object time
                            ObjectInfo objectInfo4 = new ObjectInfo();
                            objectInfo4.HorizontalOffset = _timeViewModel.Left - Left;
                            // For the time the offset is 25 - (11 + 11) = 3.
                            objectInfo4.VerticalOffset = Top + Height - (_timeViewModel.Top + _timeViewModel.Height);
                            objectInfo4.ObjectWidgetLink = 0;
                            zone.ObjectsInfo.Add(objectInfo4);
                            // Same reuse rule as the date, comparing time formats instead.
                            if (_kpObjectTime == null || ((DateSystem)_kpObjectTime.Attributes[0].DataObject).TimeFormat != ((DateSystemViewModel)_timeViewModel.DataObject).TimeFormat)
                            {
                                _kpObjectTime = _timeViewModel.SaveToModel(KP_AttributeTypeEnum.CurrentDateTimeValue);
                                _kpObjectTime.Id = 3;
                            }
                            kpZone.Objects.Add(_kpObjectTime);
                            kpPage.Zones.Add(kpZone);
                            screen.Screen.Zones.Add(zone);
                            // The foreground area is given the cluster's left, its bottom edge
                            // (Top plus Height, 25 here), its width and its height.
                            screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(Left, Top + Height, Width, Height, 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the title property the associated page as its validator owner.
        /// </summary>
        public override void Valid()
        {
            if (TitleProperty != null)
            {
                TitleProperty.SetPropertyValidatorOwner(AssociatedPage, ApplicationOwnerType.Page);
            }
        }


    }
}
