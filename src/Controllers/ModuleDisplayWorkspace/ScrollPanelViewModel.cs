/*
 * Holds the editable state of one scroll panel on a display screen and converts it to and from the
 * screen and navigation models. Orientation, visible row count, key flag, composition and up to
 * three columns of font size, alignment and start position are each kept in a wrapped property
 * object that is registered with the base view model. OnPropertyChanged keeps the limits of the
 * second and third positions in step with each other and with the width. A composition change
 * reruns ColumnPropertiesVisibility and is then forwarded, as is a key change, to every row object
 * through CompositionOrKeyChanged. The model constructor rebuilds the panel from a zone, its
 * single scroll bar and its navigation zone. SaveToModel writes the reverse, while the insert and
 * remove methods wire or unwire row events and renumber the rows.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
    using Orientation = System.Windows.Controls.Orientation;
    using ScreenOrientation = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.Orientation;

    /// <summary>
    /// A class that represents a Scroll Panel
    /// </summary>
    public class ScrollPanelViewModel : DisplayGraphicsBaseViewModel
    {
        /// <summary>
        /// Size of the scroll bar
        /// </summary>
        public const int ScrollBarWidth = 10;

        /// <summary>
        /// These names are compared with PropertyChangedEventArgs.PropertyName in
        /// CompositionChanged, HasKeyChanged and OnPropertyChanged. They must stay identical to the
        /// names given to the matching property objects in the constructor, or those handlers
        /// silently stop reacting.
        /// </summary>
        private const string CompositionPropertyName = "Composition";
        private const string HasKeyPropertyName = "HasKey";
        private const string SecondElementPositionPropertyName = "SecondElementPosition";
        private const string ThirdElementPositionPropertyName = "ThirdElementPosition";

        #region [ Attributes ]

        /// <summary>
        /// Each field wraps one editable value, and the public properties below only read and write
        /// its Value. Handlers are attached to several of them in AddObjects and detached again in
        /// Dispose.
        /// </summary>
        protected ComboBoxProperty _orientation;
        protected IntProperty _nbDisplayedElements;
        protected BoolProperty _hasKey;
        protected ComboBoxProperty _composition;
        /// <summary>
        /// The three column groups carry no value of their own. They bundle the sub properties of a
        /// column so that ColumnPropertiesVisibility can show or hide a whole column by toggling
        /// IsVisible.
        /// </summary>
        protected EmptyProperty _firstColumn;
        protected ComboBoxProperty _firstColumnFontSize;
        protected ComboBoxProperty _firstColumnAlignment;
        protected EmptyProperty _secondColumn;
        /// <summary>
        /// Both position fields are distances from the panel's Left edge in vertical orientation
        /// and from its Top edge in horizontal orientation, as ResizeObjet shows. Their Min and Max
        /// are rewritten often by OnPropertyChanged and ColumnPropertiesVisibility.
        /// </summary>
        protected IntProperty _secondElementPosition;
        protected ComboBoxProperty _secondColumnFontSize;
        protected ComboBoxProperty _secondColumnAlignment;
        protected EmptyProperty _thirdColumn;
        protected IntProperty _thirdElementPosition;
        protected ComboBoxProperty _thirdColumnFontSize;
        protected ComboBoxProperty _thirdColumnAlignment;
        /// <summary>
        /// Row objects in display order. Their ObjectPosition is renumbered from 1 after every
        /// insert or remove, and SaveToModel gives them ids from 0 in the same order.
        /// </summary>
        protected ObservableCollection<ScrollPanelObjectViewModel> _objects;
        /// <summary>
        /// Makes SubscribeUserLabelsEvents and UnsubscribeUserLabelsEvents idempotent, so a second
        /// call of either one does nothing.
        /// </summary>
        private bool _userLabelsEventsSubscribed;

        #endregion

        /// <summary>
        /// Available compositions of a scroll panel
        /// </summary>
        public enum ScrollComposition : int
        {
            /// <summary>
            /// The model constructor chooses a composition from the number of alignment entries in
            /// the zone: 1, 2 or 3 give the first three values and 5 gives BarGraph. SaveToModel
            /// has no attribute case for BarGraph or VuMeter and writes no object slots for them.
            /// </summary>
            OneTextOrImage = 0,
            TwoTextOrImage = 1,
            ThreeTextOrImage = 2,
            BarGraph = 3,
            VuMeter = 4,
            HistoryPanel = 5,
        }

        #region [ Constructor ]

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollPanelViewModel"/> class.
        /// </summary>
        public ScrollPanelViewModel()
        {
            // The collection is created first so that ItemsCount and the row methods work even
            // when the model constructor returns early.
            _objects = new ObservableCollection<ScrollPanelObjectViewModel>();

            // The stored value is the WPF Orientation, which the Orientation property casts back.
            // SaveToModel converts it to the screen enum by numeric value.
            _orientation = new ComboBoxProperty("Orientation", Orientation.Horizontal);
            _nbDisplayedElements = new IntProperty("NbDisplayedElements");
            _hasKey = new BoolProperty(HasKeyPropertyName, false);
            _composition = new ComboBoxProperty(CompositionPropertyName, ScrollComposition.OneTextOrImage);
            _firstColumnFontSize = new ComboBoxProperty("FirstColumnFontSize", FontSize.Small);
            _firstColumnAlignment = new ComboBoxProperty("FirstColumnAlignment", AlignmentType.AlignLeft);
            _firstColumn = new EmptyProperty("FirstColumnProperties");
            // The first column is the only column group shown from the start. AddObjects hides the
            // second and third groups until a composition needs them.
            _firstColumn.IsVisible = true;

            _secondElementPosition = new IntProperty(SecondElementPositionPropertyName);
            _secondColumnFontSize = new ComboBoxProperty("SecondColumnFontSize", FontSize.Small);
            _secondColumnAlignment = new ComboBoxProperty("SecondColumnAlignment", AlignmentType.AlignLeft);
            _secondColumn = new EmptyProperty("SecondColumnProperties");

            _thirdElementPosition = new IntProperty(ThirdElementPositionPropertyName);
            _thirdColumnFontSize = new ComboBoxProperty("ThirdColumnFontSize", FontSize.Small);
            _thirdColumnAlignment = new ComboBoxProperty("ThirdColumnAlignment", AlignmentType.AlignLeft);
            _thirdColumn = new EmptyProperty("ThirdColumnProperties");

            // This must run after every field above is created, because it subscribes to them and
            // calls ColumnPropertiesVisibility, which reads the position and width properties.
            AddObjects();
        }

        /// <summary>
        /// Registers the properties, their sub properties and their change handlers
        /// </summary>
        private void AddObjects()
        {
            // Registration with the base hands these properties to the base view model.
            // Orientation and NbDisplayedElements get no local handler, so changing them only
            // takes effect through later reads such as SaveToModel.
            AddAbstractProperty(_orientation);
            AddAbstractProperty(_nbDisplayedElements);

            // HasKeyChanged only forwards the change to the rows. Unlike a composition change, it
            // does not touch column visibility.
            _hasKey.PropertyChanged += this.HasKeyChanged;
            AddAbstractProperty(_hasKey);

            // The handler is attached before the property is registered, so any later assignment
            // to Composition, including those in the model constructor, reruns
            // ColumnPropertiesVisibility.
            _composition.PropertyChanged += this.CompositionChanged;
            AddAbstractProperty(_composition);

            // first column
            _firstColumn.AddSubProperty(_firstColumnFontSize);
            _firstColumn.AddSubProperty(_firstColumnAlignment);
            AddAbstractProperty(_firstColumn);
            // Font and alignment edits of every column go to the base ViewModelChanged handler.
            // Each subscription here has a matching removal in Dispose.
            _firstColumnFontSize.PropertyChanged += this.ViewModelChanged;
            _firstColumnAlignment.PropertyChanged += this.ViewModelChanged;

            // second column
            _secondElementPosition.Min = 0;
            // The second column starts hidden and is shown by ColumnPropertiesVisibility for two
            // column, three column and history compositions.
            _secondColumn.IsVisible = false;
            _secondColumn.AddSubProperty(_secondElementPosition);
            _secondColumn.AddSubProperty(_secondColumnFontSize);
            _secondColumn.AddSubProperty(_secondColumnAlignment);
            _secondElementPosition.PropertyChanged += this.ViewModelChanged;
            _secondColumnFontSize.PropertyChanged += this.ViewModelChanged;
            _secondColumnAlignment.PropertyChanged += this.ViewModelChanged;
            AddAbstractProperty(_secondColumn);

            // third column
            _thirdElementPosition.Max = this.Width;
            // The third column starts hidden and is shown only for ThreeTextOrImage and
            // HistoryPanel.
            _thirdColumn.IsVisible = false;
            _thirdColumn.AddSubProperty(_thirdElementPosition);
            _thirdColumn.AddSubProperty(_thirdColumnFontSize);
            _thirdColumn.AddSubProperty(_thirdColumnAlignment);
            _thirdElementPosition.PropertyChanged += this.ViewModelChanged;
            _thirdColumnFontSize.PropertyChanged += this.ViewModelChanged;
            _thirdColumnAlignment.PropertyChanged += this.ViewModelChanged;
            AddAbstractProperty(_thirdColumn);

            // Width and height may never drop below the scroll bar size, so the bar always fits
            // inside the panel. At the minimum width of 10 the usable column area, Width -
            // ScrollBarWidth, is 0.
            _width.Min = ScrollBarWidth;
            _height.Min = ScrollBarWidth;

            // With the default OneTextOrImage composition, this call leaves only the first column
            // visible and does not touch any position.
            this.ColumnPropertiesVisibility();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollPanelViewModel"/> class from model parameters
        /// </summary>
        /// <param name="kpZone">model parameter: kp zone</param>
        /// <param name="zone">model parameter: kp zone</param>
        /// <param name="screen">model parameter: screen</param>
        public ScrollPanelViewModel(KP_Zone kpZone, Zone zone, Screen screen)
            : this()
        {
            // Check parameters
            if (null == zone)
            {
                // Each early return leaves the panel with the defaults set by the parameterless
                // constructor, with no size, no composition change and no rows.
                return;
            }

            if (null == screen)
            {
                return;
            }

            if (null == screen.Configuration)
            {
                return;
            }

            // The panel is rebuilt only when the screen has exactly one scroll bar, because its
            // orientation is read from ScrollBars[0] below.
            if (null == screen.ScrollBars || 1 != screen.ScrollBars.Count || null == screen.ScrollBars[0])
            {
                return;
            }

            if (null == kpZone)
            {
                return;
            }

            if (null == kpZone.Objects)
            {
                return;
            }

            // Check consistency between the given zone and attributes
            if (zone.ZoneId >= screen.Configuration.ForegroundZones.Count)
            {
                // ZoneId indexes ForegroundZones directly, so an id past the end of the list
                // leaves the defaults in place instead of throwing.
                return;
            }

            // Height and Width are set before Composition below because
            // ColumnPropertiesVisibility, run by the composition change, derives positions and
            // limits from the width.
            this.Height = screen.Configuration.ForegroundZones[zone.ZoneId].Height;
            this.Width = screen.Configuration.ForegroundZones[zone.ZoneId].Width;
            if (ScreenOrientation.Horizontal == screen.ScrollBars[0].Orientation)
            {
                this.Orientation = Orientation.Horizontal;
            }
            else
            {
                this.Orientation = Orientation.Vertical;
            }

            this.Left = screen.Configuration.ForegroundZones[zone.ZoneId].HorizontalPosition;
            // The stored vertical position is the bottom edge of the zone, since SaveToModel
            // writes Top + Height. For example, a vertical position of 120 and a height of 80 give
            // a Top of 40.
            this.Top = screen.Configuration.ForegroundZones[zone.ZoneId].VerticalPosition - this.Height;

            // The composition is chosen from the number of alignment entries. A count other than
            // 5, 3, 2 or 1 matches no case and leaves the default OneTextOrImage.
            switch (zone.Attributes.Alignments.Count)
            {
                case 5: // bargraph
                    {
                        // A bar graph restores only its composition. Columns, fonts and positions
                        // keep their defaults, and ColumnPropertiesVisibility hides all three
                        // column groups.
                        this.Composition = ScrollComposition.BarGraph;
                    }

                    break;
                case 3: // 3 text or image: ScrollComposition.ThreeTextOrImage
                    {
                        // Setting this first runs ColumnPropertiesVisibility with default
                        // positions of 0, which sets the third position to the middle of the
                        // usable width. For example, a width of 110 gives 0 + (100 - 0) / 2 = 50,
                        // before the saved positions below overwrite it.
                        this.Composition = ScrollComposition.ThreeTextOrImage;

                        if (null != zone.Attributes)
                        {
                            // alignments and fonts
                            if (null != zone.Attributes.Alignments && 3 == zone.Attributes.Alignments.Count)
                            {
                                // The alignments are read before the offsets because the offset
                                // decoding below switches on them.
                                this.FirstColumnAlignment = zone.Attributes.Alignments[0].Alignment;
                                this.SecondColumnAlignment = zone.Attributes.Alignments[1].Alignment;
                                this.ThirdColumnAlignment = zone.Attributes.Alignments[2].Alignment;
                            }

                            if (null != zone.Attributes.FontsSize && 3 == zone.Attributes.FontsSize.Count)
                            {
                                this.FirstColumnFontSize = zone.Attributes.FontsSize[0].FontSize;
                                this.SecondColumnFontSize = zone.Attributes.FontsSize[1].FontSize;
                                this.ThirdColumnFontSize = zone.Attributes.FontsSize[2].FontSize;
                            }

                            // Offsets are turned back into column positions for vertical
                            // orientation here. For horizontal panels the positions are read as is
                            // from the vertical offsets that SaveToModel writes, below.
                            if (null != zone.Attributes.Offsets && 3 == zone.Attributes.Offsets.Count && Orientation.Horizontal != this.Orientation)
                            {
                                // offsets
                                // fonts and alignments
                                int secondElementOffset = -1;
                                // A value of -1 means the position has not been derived yet. Each
                                // switch below fills in only what is still -1, so the first match
                                // wins.
                                int thirdElementOffset = -1;
                                switch (FirstColumnAlignment)
                                {
                                    case AlignmentType.AlignMiddle:
                                        // With a centred first column, the second start is twice
                                        // the stored value less one each time. For example, a
                                        // stored value of 21 gives 2 * 20 = 40, while a left
                                        // aligned first column gives 21 - 1 = 20.
                                        secondElementOffset = 2 * (zone.Attributes.Offsets[1].HorizontalOffset - 1);
                                        break;
                                    case AlignmentType.AlignLeft:
                                        secondElementOffset = zone.Attributes.Offsets[1].HorizontalOffset - 1;
                                        break;
                                }

                                // The third start is decoded from the third entry. For a right
                                // aligned column the value is taken as is. For a centred one it is
                                // 2 * value - Width + ScrollBarWidth, so a value of 80 with a
                                // width of 110 gives 160 - 110 + 10 = 60.
                                switch (ThirdColumnAlignment)
                                {
                                    case AlignmentType.AlignRight:
                                        thirdElementOffset = zone.Attributes.Offsets[2].HorizontalOffset;
                                        break;
                                    case AlignmentType.AlignMiddle:
                                        thirdElementOffset = 2 * zone.Attributes.Offsets[2].HorizontalOffset - this.Width + ScrollBarWidth;
                                        break;
                                }

                                // The second column's alignment fills in whichever position the
                                // first and third alignments left at -1, reading the second entry
                                // again.
                                switch (SecondColumnAlignment)
                                {
                                    case AlignmentType.AlignRight:
                                        if (-1 == secondElementOffset)
                                        {
                                            // With a right aligned second column, the stored value
                                            // is taken directly as the second start.
                                            secondElementOffset = zone.Attributes.Offsets[1].HorizontalOffset;
                                        }

                                        break;
                                    case AlignmentType.AlignLeft:
                                        if (-1 == thirdElementOffset)
                                        {
                                            // With a left aligned second column, the second
                                            // entry's value becomes the third start instead.
                                            thirdElementOffset = zone.Attributes.Offsets[1].HorizontalOffset;
                                        }

                                        break;
                                    case AlignmentType.AlignMiddle:
                                        if (-1 != thirdElementOffset && -1 == secondElementOffset)
                                        {
                                            // Here the second column is centred between its own
                                            // start and the third position. Its start is twice
                                            // the stored centre minus the third position.
                                            secondElementOffset = 2 * zone.Attributes.Offsets[1].HorizontalOffset - thirdElementOffset;
                                        }

                                        if (-1 == thirdElementOffset && -1 != secondElementOffset)
                                        {
                                            // This is the reverse case, where the second start is
                                            // already known. The third position is placed so that
                                            // the stored centre falls halfway between them. For
                                            // example, a centre of 50 and a start of 30 give 2 *
                                            // 50 - 30 = 70.
                                            thirdElementOffset = 2 * zone.Attributes.Offsets[1].HorizontalOffset - secondElementOffset;
                                        }

                                        break;
                                }

                                // The second start is still unknown here when the first column is
                                // right aligned and the second column did not supply it. A right
                                // aligned first column halves the stored value, so 50 gives 25.
                                if (-1 == secondElementOffset)
                                {
                                    switch (FirstColumnAlignment)
                                    {
                                        case AlignmentType.AlignMiddle:
                                            if (zone.Attributes.Offsets[1].HorizontalOffset >= this.Width - ScrollBarWidth)
                                            {
                                                secondElementOffset = zone.Attributes.Offsets[1].HorizontalOffset - (this.Width - ScrollBarWidth - zone.Attributes.Offsets[1].HorizontalOffset) / 3;
                                            }
                                            else
                                            {
                                                secondElementOffset = zone.Attributes.Offsets[1].HorizontalOffset * 2 / 3;
                                            }

                                            break;
                                        case AlignmentType.AlignRight:
                                            secondElementOffset = zone.Attributes.Offsets[1].HorizontalOffset / 2;
                                            break;
                                    }
                                }

                                // As a last resort, the third start sits halfway between the
                                // second start and the usable width. For example, a width of 110
                                // and a second start of 40 give (100 + 40) / 2 = 70.
                                if (-1 == thirdElementOffset)
                                {
                                    thirdElementOffset = (this.Width - ScrollBarWidth + secondElementOffset) / 2;
                                }

                                // The third position is assigned first. Its change handler raises
                                // the second position's Max to the new third value before the
                                // second position is set, and the second's handler then sets the
                                // third's Min.
                                this.ThirdElementPosition = thirdElementOffset;
                                this.SecondElementPosition = secondElementOffset;
                            }
                            else if (null != zone.Attributes.Offsets && 3 == zone.Attributes.Offsets.Count)
                            {
                                // These are read in the same order as the vertical branch above,
                                // so the limits set by OnPropertyChanged follow the same sequence.
                                this.ThirdElementPosition = zone.Attributes.Offsets[2].VerticalOffset;
                                this.SecondElementPosition = zone.Attributes.Offsets[1].VerticalOffset;
                            }
                        }
                    }

                    break;
                case 2: // 2 text or image: ScrollComposition.TwoTextOrImage
                    {
                        // As in the three column case, the composition change runs
                        // ColumnPropertiesVisibility first. With a default second position of 0
                        // that sets it to (Width - ScrollBarWidth) / 2 until the saved value
                        // replaces it.
                        this.Composition = ScrollComposition.TwoTextOrImage;
                        if (null != zone.Attributes)
                        {
                            // Both the alignments and the position are restored only when exactly
                            // two offset entries exist. Otherwise the alignments keep their
                            // defaults, while the fonts below are still restored.
                            if (null != zone.Attributes.Offsets && 2 == zone.Attributes.Offsets.Count)
                            {
                                // position
                                if (null != zone.Attributes.Alignments && 2 == zone.Attributes.Alignments.Count)
                                {
                                    this.FirstColumnAlignment = zone.Attributes.Alignments[0].Alignment;
                                    this.SecondColumnAlignment = zone.Attributes.Alignments[1].Alignment;
                                }

                                if (ScreenOrientation.Horizontal == screen.ScrollBars[0].Orientation)
                                {
                                    // For horizontal panels the second entry's vertical offset
                                    // is used as is, which matches what SaveToModel writes for
                                    // that orientation.
                                    this.SecondElementPosition = zone.Attributes.Offsets[1].VerticalOffset;
                                }
                                else
                                {
                                    // Same -1 sentinel as in the three column decoding. The first
                                    // column's alignment is tried first, then the second column's.
                                    int alignmentOffset = -1;

                                    // check if empty (Note: default SOMACHINEBASIC-2092)
                                    switch (this.FirstColumnAlignment)
                                    {
                                        case AlignmentType.AlignMiddle:
                                            // These are the same formulas as for the three column
                                            // second start. For example, a stored value of 41
                                            // gives 80 for a centred first column and 40 for a
                                            // left aligned one.
                                            alignmentOffset = 2 * (zone.Attributes.Offsets[1].HorizontalOffset - 1);
                                            break;
                                        case AlignmentType.AlignLeft:
                                            alignmentOffset = zone.Attributes.Offsets[1].HorizontalOffset - 1;
                                            break;
                                    }

                                    if (-1 == alignmentOffset)
                                    {
                                        // This runs only when the first column is right aligned. A
                                        // centred second column subtracts half the usable width,
                                        // so a stored value of 80 with a width of 110 gives 80 -
                                        // 50 = 30.
                                        switch (this.SecondColumnAlignment)
                                        {
                                            case AlignmentType.AlignRight:
                                                alignmentOffset = zone.Attributes.Offsets[1].HorizontalOffset;
                                                break;
                                            case AlignmentType.AlignMiddle:
                                                alignmentOffset = zone.Attributes.Offsets[1].HorizontalOffset - (this.Width - ScrollBarWidth) / 2;
                                                break;
                                        }
                                    }

                                    if (-1 == alignmentOffset)
                                    {
                                        // we should normally never come here
                                        alignmentOffset = this.Width - 5;
                                    }

                                    // Assigning this runs OnPropertyChanged, which sets the third
                                    // position's Min to this value even though the third column is
                                    // hidden.
                                    this.SecondElementPosition = alignmentOffset;
                                }
                            }

                            // The fonts are restored independently of the offsets and alignments,
                            // whenever exactly two entries exist.
                            if (null != zone.Attributes.FontsSize && 2 == zone.Attributes.FontsSize.Count)
                            {
                                this.FirstColumnFontSize = zone.Attributes.FontsSize[0].FontSize;
                                this.SecondColumnFontSize = zone.Attributes.FontsSize[1].FontSize;
                            }
                        }
                    }

                    break;
                case 1: // 1 text or image: ScrollComposition.OneTextOrImage
                    {
                        this.Composition = ScrollComposition.OneTextOrImage;
                        // Only the first column is restored. The second and third column values
                        // keep their defaults, which SaveToModel ignores for this composition.
                        if (null != zone.Attributes.Alignments && 1 == zone.Attributes.Alignments.Count)
                        {
                            this.FirstColumnAlignment = zone.Attributes.Alignments[0].Alignment;
                        }

                        if (null != zone.Attributes.FontsSize && 1 == zone.Attributes.FontsSize.Count)
                        {
                            this.FirstColumnFontSize = zone.Attributes.FontsSize[0].FontSize;
                        }
                    }

                    break;
            }

            // The row count is taken from the navigation zone, not from the screen zone's object
            // slots.
            this.NbDisplayedElements = kpZone.NbVisibleElements;

            // Rows are created after Composition and HasKey are final, so each one starts with the
            // panel's current settings. AddScrollPanelObject subscribes each row and numbers it.
            foreach (KP_Object obj in kpZone.Objects)
            {
                var item = new ScrollPanelObjectViewModel(this.Composition, this.HasKey, obj);
                this.AddScrollPanelObject(item);
            }
        }

        #endregion

        #region [ Service methods ]

        /// <summary>
        /// Reads and writes the stored WPF orientation. It decides along which axis ResizeObjet
        /// measures the positions and how SaveToModel lays out offsets and slots.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)_orientation.Value;
            }

            set
            {
                _orientation.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of displayed elements.
        /// </summary>
        public int NbDisplayedElements
        {
            get
            {
                return _nbDisplayedElements.Value;
            }

            set
            {
                _nbDisplayedElements.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has a key
        /// </summary>
        public bool HasKey
        {
            get
            {
                return _hasKey.Value;
            }

            set
            {
                _hasKey.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the scroll panel composition.
        /// </summary>
        public ScrollComposition Composition
        {
            get
            {
                return (ScrollComposition)_composition.Value;
            }

            set
            {
                // Setting a new value leads to CompositionChanged, which adjusts positions and
                // visibility and then notifies every row.
                _composition.Value = value;
            }
        }

        public AlignmentType FirstColumnAlignment
        {
            get
            {
                return (AlignmentType)_firstColumnAlignment.Value;
            }

            set
            {
                _firstColumnAlignment.Value = value;
            }
        }

        public AlignmentType SecondColumnAlignment
        {
            get
            {
                return (AlignmentType)_secondColumnAlignment.Value;
            }

            set
            {
                _secondColumnAlignment.Value = value;
            }
        }

        public AlignmentType ThirdColumnAlignment
        {
            get
            {
                return (AlignmentType)_thirdColumnAlignment.Value;
            }

            set
            {
                _thirdColumnAlignment.Value = value;
            }
        }

        public FontSize SecondColumnFontSize
        {
            get
            {
                return (FontSize)_secondColumnFontSize.Value;
            }

            set
            {
                _secondColumnFontSize.Value = value;
            }
        }

        public FontSize ThirdColumnFontSize
        {
            get
            {
                return (FontSize)_thirdColumnFontSize.Value;
            }

            set
            {
                _thirdColumnFontSize.Value = value;
            }
        }

        public FontSize FirstColumnFontSize
        {
            get
            {
                return (FontSize)_firstColumnFontSize.Value;
            }

            set
            {
                _firstColumnFontSize.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of second element position
        /// </summary>
        public int SecondElementPosition
        {
            get
            {
                return _secondElementPosition.Value;
            }

            set
            {
                // Setting this runs OnPropertyChanged, which makes the new value the third
                // position's Min.
                _secondElementPosition.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of third element position
        /// </summary>
        public int ThirdElementPosition
        {
            get
            {
                return _thirdElementPosition.Value;
            }

            set
            {
                // Setting this runs OnPropertyChanged, which makes the new value the second
                // position's Max, but only for ThreeTextOrImage and HistoryPanel.
                _thirdElementPosition.Value = value;
            }
        }

        /// <summary>
        /// Gets the objects.
        /// </summary>
        public ObservableCollection<ScrollPanelObjectViewModel> Objects
        {
            get
            {
                return _objects;
            }
        }

        /// <summary>
        /// Gets the items count.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                // The null check covers calls made before the collection exists. In practice the
                // constructor creates it first.
                return (null == _objects) ? 0 : _objects.Count;
            }
        }

        /// <summary>
        /// Gets one item already associated to the list
        /// </summary>
        public ScrollPanelObjectViewModel ScrollPanelObject(int index)
        {
            // An index outside 0 to Count - 1 returns null instead of throwing, so callers must
            // check the result.
            if (index >= 0 && _objects.Count > index)
            {
                return _objects[index];
            }

            return null;
        }

        public delegate void AnItemObjectChanged(object sender, EventArgs e);

        /// <summary>
        /// Raised when a menu, control table or monitor row, or its second element's displayed
        /// text, changes. The row or element is passed as the sender, not this panel.
        /// </summary>
        public event AnItemObjectChanged ItemObjectChanged;

        private void RaiseItemObjectChanged(object sender, EventArgs e)
        {
            // The null check skips raising the event when nobody has subscribed.
            if (null != this.ItemObjectChanged)
            {
                this.ItemObjectChanged(sender, e);
            }
        }

        /// <summary>
        /// Each change first updates the limits of the position properties, and then the base class
        /// raises the notification, so listeners already see the new limits.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // check constraints for elements
            if (e.PropertyName == SecondElementPositionPropertyName)
            {
                // The third column may never start before the second. For example, moving the
                // second start to 45 makes 45 the third position's Min.
                _thirdElementPosition.Min = _secondElementPosition.Value;
            }
            else if (e.PropertyName == ThirdElementPositionPropertyName)
            {
                // Only the compositions that show a third column tie the second position's Max to
                // the third start. In the two column case the second position is bounded by the
                // width instead.
                if (this.Composition == ScrollComposition.ThreeTextOrImage ||
                    this.Composition == ScrollComposition.HistoryPanel)
                {
                    _secondElementPosition.Max = _thirdElementPosition.Value;
                }
            }
            else if (e.PropertyName == DisplayGraphicsBaseViewModel._widthPropertyName)
            {
                // The usable width excludes the scroll bar. For example, a new width of 200 gives
                // a Max of 190 to the third position for three columns or to the second position
                // for two.
                if (this.Composition == ScrollComposition.ThreeTextOrImage)
                {
                    _thirdElementPosition.Max = _width.Value - ScrollBarWidth;
                }
                else if (this.Composition == ScrollComposition.TwoTextOrImage)
                {
                    _secondElementPosition.Max = _width.Value - ScrollBarWidth;
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Both composition and key changes go through this one event. Every inserted row
        /// subscribes its own CompositionOrKeyChanged here, so all rows learn of the new setting.
        /// </summary>
        public delegate void CompositionOrKeyHandler(object sender, PropertyChangedEventArgs e);
        public event CompositionOrKeyHandler CompositionOrKeyChanged;

        private void CompositionChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property object may raise changes under other names, and only a Composition
            // change is acted on.
            if (CompositionPropertyName != e.PropertyName)
            {
                return;
            }

            // Update column properties visibility
            this.ColumnPropertiesVisibility();

            if (null != this.CompositionOrKeyChanged)
            {
                this.CompositionOrKeyChanged(this, e);
            }
        }

        private void HasKeyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the HasKey change itself is forwarded, and no layout work is needed.
            if (HasKeyPropertyName != e.PropertyName)
            {
                return;
            }

            if (null != this.CompositionOrKeyChanged)
            {
                this.CompositionOrKeyChanged(this, e);
            }
        }

        public void AddScrollPanelObject(ScrollPanelObjectViewModel obj)
        {
            // Appending is an insert at the current count, so appended rows get the same wiring
            // and renumbering as inserted ones.
            this.InsertScrollPanelObject(_objects.Count, obj);
        }

        public void InsertScrollPanelObject(int index, ScrollPanelObjectViewModel obj)
        {
            // A new delegate is built from the row's method. RemoveScrollPanelObject builds an
            // equal one, which C# delegate removal matches by target and method, so the
            // subscription can be undone.
            this.CompositionOrKeyChanged += new CompositionOrKeyHandler(obj.CompositionOrKeyChanged);
            RegisterToItemObjectChanged(obj);
            // ObservableCollection throws ArgumentOutOfRangeException for an index outside 0 to
            // Count. In that case the event subscriptions made above stay in place.
            this._objects.Insert(index, obj);
            // Every row is renumbered, not just the new one, because an insert in the middle
            // shifts all later rows.
            this.SetObjectsPositionNumber();
        }

        private void RegisterToItemObjectChanged(ScrollPanelObjectViewModel obj)
        {
            // Only these three row types forward changes to ItemObjectChanged. A row of any other
            // type is added without this wiring.
            if (obj is Template.MenuItemTemplate)
            {
                // Simpliest case
                obj.PropertyChanged += this.RaiseItemObjectChanged;
            }
            else if (obj is Template.CtrlTableTemplate.CtrlTableItemTemplate)
            {
                // Specific case
                obj.PropertyChanged += this.RaiseItemObjectChanged;
                // For control table and monitor rows, a change in the second element's displayed
                // text is forwarded as well. This happens only if that element exists at the
                // moment the row is added.
                if (null != obj.SecondElement)
                {
                    obj.SecondElement.DisplayedTextChanged += this.RaiseItemObjectChanged;
                }
            }
            else if (obj is Template.MonitorTemplate.MonitorItemTemplate)
            {
                // Specific case
                obj.PropertyChanged += this.RaiseItemObjectChanged;
                if (null != obj.SecondElement)
                {
                    obj.SecondElement.DisplayedTextChanged += this.RaiseItemObjectChanged;
                }
            }
        }

        private void UnregisterToItemObjectChanged(ScrollPanelObjectViewModel obj)
        {
            // This mirrors RegisterToItemObjectChanged type by type, so each subscription made at
            // insert time is removed.
            if (obj is Template.MenuItemTemplate)
            {
                // Simpliest case
                obj.PropertyChanged -= this.RaiseItemObjectChanged;
            }
            else if (obj is Template.CtrlTableTemplate.CtrlTableItemTemplate)
            {
                // Specific case
                obj.PropertyChanged -= this.RaiseItemObjectChanged;
                // If SecondElement is null now, any handler on an earlier element is not reached
                // by this check.
                if (null != obj.SecondElement)
                {
                    obj.SecondElement.DisplayedTextChanged -= this.RaiseItemObjectChanged;
                }
            }
            else if (obj is Template.MonitorTemplate.MonitorItemTemplate)
            {
                // Specific case
                obj.PropertyChanged -= this.RaiseItemObjectChanged;
                if (null != obj.SecondElement)
                {
                    obj.SecondElement.DisplayedTextChanged -= this.RaiseItemObjectChanged;
                }
            }
        }

        private void SetObjectsPositionNumber()
        {
            // Positions start at 1 and follow collection order. For example, removing the second
            // of rows 1, 2 and 3 leaves two rows numbered 1 and 2.
            int i = 0;
            foreach (ScrollPanelObjectViewModel item in _objects)
            {
                item.ObjectPosition = ++i;
            }
        }

        public void RemoveScrollPanelObject(ScrollPanelObjectViewModel obj)
        {
            // A null argument is ignored. Otherwise the steps undo InsertScrollPanelObject in
            // reverse order and then dispose the row.
            if (null == obj)
            {
                return;
            }

            this.UnregisterToItemObjectChanged(obj);
            this.CompositionOrKeyChanged -= new CompositionOrKeyHandler(obj.CompositionOrKeyChanged);
            // The row is removed from the collection before it is renumbered and disposed, so it
            // no longer appears in the panel. Callers must not reuse a removed row, because it is
            // disposed.
            _objects.Remove(obj);
            this.SetObjectsPositionNumber();
            // The row is disposed here, so it belongs to the panel from insertion until removal.
            obj.Dispose();
        }

        private void ColumnPropertiesVisibility()
        {
            // This adjusts the position values and limits for the chosen composition and shows
            // only the column groups it uses. BarGraph and VuMeter fall to the default case and
            // hide all three groups.
            switch (this.Composition)
            {
                case ScrollComposition.ThreeTextOrImage:
                    {
                        // check constraints for elements's positions
                        // each element position must be between 0 and width - ScrollBarWidth
                        // second element position cannot be greater than the third element position and
                        // third element position cannot be greater than the width - ScrollBarWidth
                        if (_thirdElementPosition.Value <= _secondElementPosition.Value ||
                            _thirdElementPosition.Value >= _width.Value - ScrollBarWidth)
                        {
                            // An out of range third start is moved halfway between the second
                            // start and the usable width. For example, a second start of 20 and a
                            // width of 110 give 20 + (100 - 20) / 2 = 60.
                            _thirdElementPosition.Value = _secondElementPosition.Value +
                                                (_width.Value - ScrollBarWidth - _secondElementPosition.Value) / 2;
                        }

                        // After the repair the second position is bounded by the third, and the
                        // third by the usable width.
                        _secondElementPosition.Max = _thirdElementPosition.Value;
                        _thirdElementPosition.Max = _width.Value - ScrollBarWidth;
                        _firstColumn.IsVisible = true;
                        _secondColumn.IsVisible = true;
                        _thirdColumn.IsVisible = true;
                    }

                    break;
                case ScrollComposition.TwoTextOrImage:
                    {
                        // check constraints for elements's positions
                        // element position must be between 0 and width - ScrollBarWidth
                        if (0 == _secondElementPosition.Value ||
                            _thirdElementPosition.Value >= _width.Value - ScrollBarWidth)
                        {
                            // An unset second start of 0 is placed in the middle of the usable
                            // width. For example, a width of 110 gives (110 - 10) / 2 = 50.
                            _secondElementPosition.Value = (_width.Value - ScrollBarWidth) / 2;
                        }

                        // Only the second position is bounded here, because the third column is
                        // hidden in this composition.
                        _secondElementPosition.Max = _width.Value - ScrollBarWidth;
                        _firstColumn.IsVisible = true;
                        _secondColumn.IsVisible = true;
                        _thirdColumn.IsVisible = false;
                    }

                    break;
                case ScrollComposition.OneTextOrImage:
                    _firstColumn.IsVisible = true;
                    _secondColumn.IsVisible = false;
                    _thirdColumn.IsVisible = false;
                    break;
                case ScrollComposition.HistoryPanel:
                    // The limits are the same as for three columns, but without the repair step
                    // above, so the current positions are kept as they are.
                    _secondElementPosition.Max = _thirdElementPosition.Value;
                    _thirdElementPosition.Max = _width.Value - ScrollBarWidth;
                    _firstColumn.IsVisible = true;
                    _secondColumn.IsVisible = true;
                    _thirdColumn.IsVisible = true;
                    break;
                default:
                    _firstColumn.IsVisible = false;
                    _secondColumn.IsVisible = false;
                    _thirdColumn.IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// In order to specify the object resizing constraints in the ScrollPanel Zone
        /// </summary>
        public override void ResizeObjet(int x, int y, int handleNumber)
        {
            // The middle handle drags the second start and the bottom handle drags the third
            // start. Any other handle resizes or moves the panel through the base class.
            switch (handleNumber)
            {
                case (int)HandleNum.Middle: // middle handle
                    {
                        // SecondElementPosition: need to be greater than zero if horizontal orientation
                        // or greater than Left if vertical orientation
                        if (Orientation.Horizontal == this.Orientation)
                        {
                            // In horizontal orientation the positions are measured along y from
                            // Top. A drag above the panel is held at Top, which gives a position
                            // of 0.
                            if (y < this.Top)
                            {
                                y = this.Top;
                            }

                            // ThirdElementPosition: need to be greater than SecondElementPosition
                            if (ScrollComposition.ThreeTextOrImage == this.Composition && y >= this.Top + this.ThirdElementPosition)
                            {
                                // For three columns, the second start is kept at least one pixel
                                // before the third. For example, with Top 40 and a third start of
                                // 60, y is capped at 99, so the second start is 59.
                                y = this.Top + this.ThirdElementPosition - 1;
                            }

                            // SecondElementPosition: need to be smaller than Width - ScrollBarWidth
                            if (ScrollComposition.ThreeTextOrImage != this.Composition && y >= this.Top + this.Height - ScrollBarWidth)
                            {
                                // The other compositions cap the position at the scroll bar. For
                                // example, with Top 40 and Height 80, y is capped at 110, which
                                // gives a second start of 70.
                                y = this.Top + this.Height - ScrollBarWidth;
                            }

                            this.SecondElementPosition = y - this.Top;
                        }
                        else
                        {
                            // In vertical orientation the same clamping happens along x, measured
                            // from Left.
                            if (x < this.Left)
                            {
                                x = this.Left;
                            }

                            // ThirdElementPosition: need to be greater than SecondElementPosition
                            if (ScrollComposition.ThreeTextOrImage == this.Composition && x >= this.Left + this.ThirdElementPosition)
                            {
                                x = this.Left + this.ThirdElementPosition - 1;
                            }

                            // SecondElementPosition: need to be smaller than Width - ScrollBarWidth
                            if (ScrollComposition.ThreeTextOrImage != this.Composition && x >= this.Left + this.Width - ScrollBarWidth)
                            {
                                x = this.Left + this.Width - ScrollBarWidth;
                            }

                            this.SecondElementPosition = x - this.Left;
                        }
                    }

                    break;
                case (int)HandleNum.Bottom: // top bottom hand
                    {
                        // ThirdElementPosition: need to be greater than SecondElementPosition if horizontal orientation
                        // or greater than Left if vertical orientation
                        // need to be smaller than Width if horizontal orientation
                        // or smaller than Top + Height - ScrollBarWidth if vertical orientation
                        if (Orientation.Horizontal == this.Orientation)
                        {
                            // The third start is kept at least one pixel past the second. For
                            // example, with Top 0 and a second start of 30, any y up to 30 becomes
                            // 31.
                            if (y <= this.Top + this.SecondElementPosition)
                            {
                                y = this.Top + this.SecondElementPosition + 1;
                            }

                            // The third start is also capped at the scroll bar, which is the same
                            // bound used for the second position above.
                            if (y >= this.Top + this.Height - ScrollBarWidth)
                            {
                                y = this.Top + this.Height - ScrollBarWidth;
                            }

                            this.ThirdElementPosition = y - this.Top;
                        }
                        else
                        {
                            // The vertical case repeats the same two bounds along x from Left, so
                            // the third start ends up between second + 1 and Width -
                            // ScrollBarWidth.
                            if (x <= this.Left + this.SecondElementPosition)
                            {
                                x = this.Left + this.SecondElementPosition + 1;
                            }

                            if (x >= this.Left + this.Width - ScrollBarWidth)
                            {
                                x = this.Left + this.Width - ScrollBarWidth;
                            }

                            this.ThirdElementPosition = x - this.Left;
                        }
                    }

                    break;
                default:
                    {
                        // call to the base class
                        base.ResizeObjet(x, y, handleNumber);
                    }

                    break;
            }
        }

        /// <summary>
        /// This adds a screen zone, a foreground zone and a scroll bar to the screen, and a
        /// navigation zone to the page. All of them share the id taken from the screen's zone
        /// count, so the caller must add panels one at a time in a fixed order.
        /// </summary>
        public override void SaveToModel(KP_Page page, ScreenSummary screen)
        {
            // zone model
            Zone zone = new Zone();
            //Note: count is being done BEFORE adding zone in the list, so not +1
            zone.ZoneId = screen.Screen.Zones.Count;

            // attributes comes from composition property
            switch (this.Composition)
            {
                // Three columns are saved with three alignments, three fonts and three offset
                // entries, which the model constructor reads back by counting three alignments.
                case ScrollComposition.ThreeTextOrImage: // GraphicalStuffAttributeFile.Attributes.GenericDetailedTable
                    {
                        zone.Attributes.Type.TypeAttribute = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AttributeTypeEnum.GenericDetailedTable;
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.FirstColumnAlignment));
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.SecondColumnAlignment));
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.ThirdColumnAlignment));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.FirstColumnFontSize));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.SecondColumnFontSize));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.ThirdColumnFontSize));
                        // The first entry always carries the second start, with zeros for the last
                        // two values.
                        zone.Attributes.Offsets.Add(new AttributeOffset(this.SecondElementPosition, this.FirstColumnAlignment, this.FirstColumnFontSize, 0, 0));
                        if (Orientation.Horizontal == this.Orientation)
                        {
                            // subsequent offsets calculated based on the objZone.Width
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width / this.NbDisplayedElements, this.SecondColumnAlignment, this.SecondColumnFontSize, 0, this.SecondElementPosition));
                            // In horizontal orientation each later entry carries one row's share
                            // of the width and, as its last value, the column start that the model
                            // constructor reads back as VerticalOffset. For example, a width of
                            // 120 with 4 rows gives 30.
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width / this.NbDisplayedElements, this.ThirdColumnAlignment, this.ThirdColumnFontSize, 0, this.ThirdElementPosition));
                        }
                        else
                        {
                            // subsequent offsets calculated based on total Width
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.ThirdElementPosition - this.SecondElementPosition, this.SecondColumnAlignment, this.SecondColumnFontSize, this.SecondElementPosition, 0));
                            // In vertical orientation each later entry carries its column's width
                            // and its start as the fourth value. For example, a width of 110 with
                            // starts of 40 and 70 gives 30 for the second column and 100 - 70 = 30
                            // for the third.
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width - ScrollBarWidth - this.ThirdElementPosition, this.ThirdColumnAlignment, this.ThirdColumnFontSize, this.ThirdElementPosition, 0));
                        }
                    }

                    break;
                case ScrollComposition.TwoTextOrImage: // GraphicalStuffAttributeFile.Attributes.GenericTable
                    {
                        // Two columns are saved with two alignments, fonts and offset entries,
                        // laid out the same way as the first two entries of the three column case.
                        zone.Attributes.Type.TypeAttribute = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AttributeTypeEnum.GenericTable;
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.FirstColumnAlignment));
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.SecondColumnAlignment));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.FirstColumnFontSize));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.SecondColumnFontSize));
                        zone.Attributes.Offsets.Add(new AttributeOffset(this.SecondElementPosition, this.FirstColumnAlignment, this.FirstColumnFontSize, 0, 0));
                        if (Orientation.Horizontal == this.Orientation)
                        {
                            // subsequent offsets calculated based on objZone.Width
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width / this.NbDisplayedElements, this.SecondColumnAlignment, this.SecondColumnFontSize, 0, this.SecondElementPosition));
                        }
                        else
                        {
                            // subsequent offsets calculated based Width
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width - ScrollBarWidth - this.SecondElementPosition, this.SecondColumnAlignment, this.SecondColumnFontSize, this.SecondElementPosition, 0));
                        }
                    }

                    break;
                case ScrollComposition.HistoryPanel: // GraphicalStuffAttributeFile.Attributes.GenericHistoric
                    {
                        // A history panel is written with the GenericTable type and two entries.
                        // In vertical orientation its second entry is built from the third start
                        // rather than the second.
                        zone.Attributes.Type.TypeAttribute = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AttributeTypeEnum.GenericTable;
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.FirstColumnAlignment));
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.SecondColumnAlignment));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.FirstColumnFontSize));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.SecondColumnFontSize));
                        zone.Attributes.Offsets.Add(new AttributeOffset(this.SecondElementPosition, this.FirstColumnAlignment, this.FirstColumnFontSize, 0, 0));
                        if (Orientation.Horizontal == this.Orientation)
                        {
                            // subsequent offsets calculated based on objZone.Width
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width / this.NbDisplayedElements, this.SecondColumnAlignment, this.SecondColumnFontSize, 0, this.SecondElementPosition));
                        }
                        else
                        {
                            // subsequent offsets calculated based on Width
                            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width - ScrollBarWidth - this.ThirdElementPosition, this.SecondColumnAlignment, this.SecondColumnFontSize, this.ThirdElementPosition, 0));
                        }
                    }

                    break;
                case ScrollComposition.OneTextOrImage: // GraphicalStuffAttributeFile.Attributes.GenericList
                    {
                        // A single column gets the whole usable width. For example, a width of 110
                        // gives 100.
                        zone.Attributes.Type.TypeAttribute = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AttributeTypeEnum.GenericList;
                        zone.Attributes.Alignments.Add(new AttributeAlignment(this.FirstColumnAlignment));
                        zone.Attributes.FontsSize.Add(new AttributeFont(this.FirstColumnFontSize));
                        zone.Attributes.Offsets.Add(new AttributeOffset(this.Width - ScrollBarWidth, this.FirstColumnAlignment, this.FirstColumnFontSize, 0, 0));
                    }

                    break;
            }

            // objects model
            if (ScrollComposition.BarGraph != this.Composition && ScrollComposition.VuMeter != this.Composition)
            {
                // One slot is written per visible row, and none for bar graphs or VU meters. The
                // counter is a double so that j / NbDisplayedElements is not truncated to 0 by
                // integer division.
                for (double j = 0; j < this.NbDisplayedElements; j++)
                {
                    ObjectInfo objectInfo = new ObjectInfo();
                    if (Orientation.Horizontal == this.Orientation)
                    {
                        // Horizontal slots are spread across the width. For example, a width of
                        // 120 and 4 rows give offsets of 0, 30, 60 and 90, each at the full
                        // height.
                        objectInfo.HorizontalOffset = (int)(this.Width * (j / this.NbDisplayedElements));
                        objectInfo.VerticalOffset = this.Height;
                    }
                    else
                    {
                        objectInfo.HorizontalOffset = 0;
                        // Vertical slots run from the bottom up. For example, a height of 80 and 4
                        // rows give 60, 40, 20 and 0, so the first slot has the largest offset.
                        objectInfo.VerticalOffset = (int)(this.Height * ((this.NbDisplayedElements - 1 - j) / this.NbDisplayedElements));
                    }

                    // Every slot is written with a link of 0. The row objects themselves are saved
                    // through the navigation zone further down.
                    objectInfo.ObjectWidgetLink = 0;
                    zone.ObjectsInfo.Add(objectInfo);
                }
            }

            // The object zone and display mode are created only when the new Zone does not already
            // provide them.
            if (null == zone.ObjectZone)
            {
                zone.ObjectZone = new ObjectZone();
            }

            // This is the height of one row. For example, a height of 80 with 4 rows gives 20, and
            // a row count of 0 falls back to the full height instead of dividing by zero.
            zone.ObjectZone.Height = this.Height / ((this.NbDisplayedElements != 0) ? this.NbDisplayedElements : 1);
            // The usable width excludes the scroll bar.
            zone.ObjectZone.Width = this.Width - ScrollBarWidth;

            // DisplayMode model
            if (null == zone.DisplayMode)
            {
                zone.DisplayMode = new DisplayMode();
            }

            // The display mode is written with the same fixed values for every panel.
            zone.DisplayMode.Mode = DisplayModeType.Fixed;
            zone.DisplayMode.SelectedMode = SelectedModeType.Unselected;
            zone.DisplayMode.HorizontalOffset = 0;
            zone.DisplayMode.VerticalOffset = 0;

            // zone model add
            screen.Screen.Zones.Add(zone);

            // ForegroundZone
            screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(this.Left, this.Top + this.Height, this.Width, this.Height, 0));

            // ScrollBar
            ScrollBar scrollBar = new ScrollBar();
            // The scroll bar occupies the rightmost ScrollBarWidth pixels. Its vertical position
            // is the bottom edge, Top + Height, which is the same convention as the foreground
            // zone and the one the model constructor reverses.
            scrollBar.HorizontalPosition = this.Left + this.Width - ScrollBarWidth;
            scrollBar.VerticalPosition = this.Top + this.Height;
            scrollBar.Width = ScrollBarWidth;
            scrollBar.Height = this.Height;
            // The bar is linked to the zone through the shared id, and the model constructor
            // expects exactly one bar per screen when reading back.
            scrollBar.AttachedZoneId = zone.ZoneId;
            // The WPF orientation is converted to the screen enum by numeric value.
            scrollBar.Orientation = (ScreenOrientation)this.Orientation;
            screen.Screen.ScrollBars.Add(scrollBar);

            // navigation stuff
            // Zone
            KP_Zone navigationStuffZone = new KP_Zone();
            // The navigation zone uses the same id as the screen zone so that the two can be
            // paired again when loading.
            navigationStuffZone.Id = zone.ZoneId;
            navigationStuffZone.Type = Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ScrollType.ScrollPanel;
            navigationStuffZone.NbVisibleElements = this.NbDisplayedElements;

            // Object
            int objectId = 0;
            // Ids are assigned from 0 in collection order, overwriting whatever id each row's own
            // SaveToModel set.
            foreach (ScrollPanelObjectViewModel obj in _objects)
            {
                KP_Object navObj = obj.SaveToModel();
                if (null == navObj)
                {
                    // A row that produces no model stops the save with an exception. By then the
                    // screen zone, foreground zone and scroll bar have already been added to the
                    // screen.
                    throw new System.SystemException();
                }

                navObj.Id = objectId;
                navigationStuffZone.Objects.Add(navObj);
                ++objectId;
            }

            // The navigation zone is added to the page last, only after every row has been saved.
            page.Zones.Add(navigationStuffZone);
        }
        #endregion

        #region User Labels

        internal void SubscribeUserLabelsEvents()
        {
            // Repeated calls subscribe only once, because a second subscription would deliver each
            // user label event twice to every row.
            if (_userLabelsEventsSubscribed)
            {
                return;
            }

            // All three handlers loop over the current rows, so rows added after this call are
            // reached too.
            DisplayHelper.MessagingEventManager.GetEvent<MultilingualSupportEnabledChanged>().Subscribe(OnMultilingualSupportStatusChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueChanged>().Subscribe(OnTranslationItemGridViewModelValueChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueDeleted>().Subscribe(OnTranslationItemGridViewModelValueDeleted);
            _userLabelsEventsSubscribed = true;
        }

        private void UnsubscribeUserLabelsEvents()
        {
            // Nothing happens if the events were never subscribed, which lets Dispose call this
            // unconditionally.
            if (!_userLabelsEventsSubscribed)
            {
                return;
            }

            DisplayHelper.MessagingEventManager.GetEvent<MultilingualSupportEnabledChanged>().Unsubscribe(OnMultilingualSupportStatusChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueChanged>().Unsubscribe(OnTranslationItemGridViewModelValueChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueDeleted>().Unsubscribe(OnTranslationItemGridViewModelValueDeleted);
            _userLabelsEventsSubscribed = false;
        }

        protected virtual void OnMultilingualSupportStatusChanged(MultilingualSupportEnabledChangedEventArgs eventArgs)
        {
            // The new multilingual setting is passed on to each row in collection order.
            foreach (ScrollPanelObjectViewModel scrollPanelObjectViewModel in this._objects)
            {
                scrollPanelObjectViewModel.UserLabelMultilingualSupportChanged(eventArgs.MultilingualSupportEnabled);
            }
        }

        protected virtual void OnTranslationItemGridViewModelValueChanged(TranslationItemViewModelValueChangedEventArgs eventArgs)
        {
            // The translation change is passed on unchanged to each row, which decides on its own
            // whether it is affected.
            foreach (ScrollPanelObjectViewModel scrollPanelObjectViewModel in this._objects)
            {
                scrollPanelObjectViewModel.UserLabelTranslationChanged(eventArgs);
            }
        }

        protected virtual void OnTranslationItemGridViewModelValueDeleted(TranslationItemViewModelValueDeletedEventArgs eventArgs)
        {
            // Deleted translations are forwarded to each row in the same way as changed ones.
            foreach (ScrollPanelObjectViewModel scrollPanelObjectViewModel in this._objects)
            {
                scrollPanelObjectViewModel.UserLabelTranslationDeleted(eventArgs);
            }
        }
        #endregion

        public override void Dispose()
        {
            // The messaging events are dropped first so that no user label event reaches rows
            // whose elements are being disposed below.
            UnsubscribeUserLabelsEvents();

            // Each of these removals matches a subscription made in AddObjects.
            _hasKey.PropertyChanged -= this.HasKeyChanged;
            _composition.PropertyChanged -= this.CompositionChanged;
            _firstColumnFontSize.PropertyChanged -= this.ViewModelChanged;
            _firstColumnAlignment.PropertyChanged -= this.ViewModelChanged;
            _secondElementPosition.PropertyChanged -= this.ViewModelChanged;
            _secondColumnFontSize.PropertyChanged -= this.ViewModelChanged;
            _secondColumnAlignment.PropertyChanged -= this.ViewModelChanged;
            _thirdElementPosition.PropertyChanged -= this.ViewModelChanged;
            _thirdColumnFontSize.PropertyChanged -= this.ViewModelChanged;
            _thirdColumnAlignment.PropertyChanged -= this.ViewModelChanged;

            // The count is read once. Nothing in the loop changes the collection.
            int count = _objects.Count;

            for (int index = 0; index < count; ++index)
            {
                ScrollPanelObjectViewModel obj = _objects[index];
                // Null rows are skipped. For each other row, every element that exists is
                // disposed, and the rows stay in the collection.
                if (null == obj)
                {
                    continue;
                }

                if (null != obj.FirstElement)
                {
                    obj.FirstElement.Dispose();
                }

                if (null != obj.SecondElement)
                {
                    obj.SecondElement.Dispose();
                }

                if (null != obj.ThirdElement)
                {
                    obj.ThirdElement.Dispose();
                }
            }

            // The base view model is disposed last, after this panel's own handlers and row
            // elements have been released.
            base.Dispose();
        }
    }
}
