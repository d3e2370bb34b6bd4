/*
 * Turns display content boxes into two saved structures and reads them back. One is a
 * screen-definition zone with attributes, object positions and a foreground rectangle. The other
 * is a matching navigation-file zone with one object per box, holding its key, value and actions.
 * A box can be saved alone, or a list can be saved as one shared zone of a chosen scroll type. A
 * list can also go through a multi-zone packer that first puts all graphs into one image zone,
 * then groups text and image boxes by width, alignment and font size into up to three rows per
 * zone. Zone ids come from the screen's zone count just before a zone is added, and LoadFromModel
 * uses that id as an index into the foreground zones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Display;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// A display element whose content type (None, text, image or graph) is chosen through a
    /// content selector, with font size, alignment, an optional hidden key, a selectable flag and
    /// event selectors whose actions are written with the box.
    /// </summary>
    public class ContentBoxViewModel : DisplayGraphicsBaseWithEventsViewModel
    {
        #region Properties members

        /// <summary>
        /// Holds the content type and data object. Its saved form becomes the object's value
        /// attribute, and its PropertyChanged event toggles font size and alignment visibility.
        /// </summary>
        protected ContentSelectorProperty _contentSelector;
        protected ComboBoxProperty _fontSize;
        protected ComboBoxProperty _alignment;
        /// <summary>
        /// The key flag and the key selector are both created hidden. The key is written to the
        /// model only when this flag is true, and LoadFromModel sets the flag when it meets a Key
        /// attribute.
        /// </summary>
        protected BoolProperty _hasKey;
        private ContentSelectorProperty _key;
        protected BoolProperty _isSelectable;

        #endregion //Properties members

        #region Properties Names

        /// <summary>
        /// Name given to the HasKey bool property when it is created, exposed so other code can
        /// refer to the property by that name.
        /// </summary>
        public static string HasKeyPropertyName
        {
            get { return "HasKey"; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The properties are created before the event selector, which is given these eight event
        /// types; the save methods later read each event's action back from _events.
        /// </summary>
        public ContentBoxViewModel()
        {
            this.InitObjects();
            base.CreateEventSelector(new List<EventType>
            { 
                EventType.onPressStart, 
                EventType.onClick, 
                EventType.onRelease, 
                EventType.onRepeat,
                EventType.onEnterFocus,
                EventType.onExitFocus,
                EventType.onChangedValue,
                EventType.onCrossedValue
            });
        }


        /// <summary>
        /// Registers the properties in this order: content selector, font size (default Medium),
        /// alignment (default Center), hidden key flag (false), hidden key, and IsSelectable
        /// (true).
        /// </summary>
        private void InitObjects()
        {
            this._contentSelector = new ContentSelectorProperty();
            // Subscribed before registration so that any later change of the content type updates
            // font size and alignment visibility.
            this._contentSelector.PropertyChanged += this.ContentChanged;
            this.AddAbstractProperty(this._contentSelector);

            this._fontSize = new ComboBoxProperty("FontSize", FontSize.Medium);
            this.AddAbstractProperty(this._fontSize);

            this._alignment = new ComboBoxProperty("Alignment", AlignmentType.Center);
            this.AddAbstractProperty(this._alignment);

            this.ContentChanged(this, null);

            this._hasKey = new BoolProperty(ContentBoxViewModel.HasKeyPropertyName, false);
            this._hasKey.PropertyChanged += this.HasKeyChanged;
            this._hasKey.IsVisible = false;
            this.AddAbstractProperty(this._hasKey);

            this._key = new ContentSelectorProperty("Key");
            this._key.IsVisible = false;
            this.AddAbstractProperty(this._key);

            this._isSelectable = new BoolProperty("IsSelectable", true);
            this.AddAbstractProperty(this._isSelectable);
        }
        #endregion //Constructor

        #region Properties 

        /// <summary>
        /// The getter casts the stored combo value, so the value must always be a FontSize;
        /// Alignment below follows the same rule with AlignmentType.
        /// </summary>
        public FontSize FontSize
        {
            get { return (FontSize)this._fontSize.Value; }
            set { this._fontSize.Value = value; }
        }

        public AlignmentType Alignment
        {
            get { return (AlignmentType)this._alignment.Value; }
            set { this._alignment.Value = value; }
        }

        public ContentType TypeContent
        {
            get { return this._contentSelector.Parameter; }
            set { this._contentSelector.Parameter = value; }
        }

        public bool HasKey
        {
            get { return this._hasKey.Value; }
            set { this._hasKey.Value = value; }
        }

        public bool IsSelectable
        {
            get { return this._isSelectable.Value; }
            set { this._isSelectable.Value = value; }
        }

        /// <summary>
        /// Requires the key selector's data object to be a CustomTextViewModel; with any other type
        /// the as-cast gives null and reading or writing Text throws.
        /// </summary>
        public string Key
        {
            get { return (this._key.DataObject as CustomTextViewModel).Text; }
            set { (this._key.DataObject as CustomTextViewModel).Text = value; }
        }

        /// <summary>
        /// Exposes the key selector itself so LoadFromModel can load a saved Key attribute into it.
        /// </summary>
        public ContentSelectorProperty KeySelector
        {
            get { return this._key; }
        }

        /// <summary>
        /// Derived from the content type on every read; the save methods use it and IsGraph to send
        /// graphs to the image zone and images to their own group.
        /// </summary>
        public bool IsImage
        {
            get { return ContentType.Image == this.TypeContent; }
        }

        public bool IsGraph
        {
            get { return ContentType.GraphValue == this.TypeContent; }
        }

        public DataObject.DisplayDataObjectViewModel DataObject
        {
            get { return this._contentSelector.DataObject; }
            set { this._contentSelector.DataObject = value; }
        }

        /// <summary>
        /// Builds a new list on each read from the events' saved actions. Events whose save returns
        /// null are left out, so the count can be lower than the number of events.
        /// </summary>
        public List<KP_Action> KPActions
        {
            get
            {
                List<KP_Action> actions = new List<KP_Action>();
                foreach (EventSelectorProperty ev in this._events)
                {
                    KP_Action act = ev.SaveToModel();
                    if (act != null)
                    { 
                        actions.Add(act);
                    }
                }

                return actions;
            }
        }

        /// <summary>
        /// Reacts only when the sender is the content selector: image content hides font size and
        /// alignment, any other content type shows them.
        /// </summary>
        protected void ContentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == this._contentSelector)
            {
                if (ContentType.Image == this.TypeContent)
                {
                    this._fontSize.IsVisible = false;
                    this._alignment.IsVisible = false;
                }
                else
                {
                    this._fontSize.IsVisible = true;
                    this._alignment.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the selector, its data object or that object's text is
        /// null, so callers never receive null.
        /// </summary>
        public string DisplayedText
        {
            get
            {
                if (this._contentSelector == null
                    || this._contentSelector.DataObject == null
                    || this._contentSelector.DataObject.DisplayedText == null)
                {
                    return string.Empty;
                }

                return this._contentSelector.DataObject.DisplayedText;
            }
        }
        #endregion //Properties

        #region Methods

        private void HasKeyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Save data to result
        /// </summary>
        /// <param name="kpPage">Page of the navigation file</param>
        /// <param name="screen">Screen definition</param>
        public override void SaveToModel(KP_Page kpPage, ScreenSummary screen)
        {
            // Boxes with no content type, or hidden ones, write nothing. Otherwise this writes a
            // one-object static-text zone sized to this box alone.
            if (this.TypeContent == ContentType.None) { return; }
            if (!this.IsVisible) { return; }
            Zone zone = new Zone();
            // The id is the screen's zone count taken before the zone is added, so it equals the
            // index the zone gets; the navigation zone below reuses it.
            zone.ZoneId = screen.Screen.Zones.Count;
            zone.Attributes.Type.TypeAttribute = AttributeTypeEnum.StaticText;
            zone.Attributes.Alignments.Add(new AttributeAlignment(this.Alignment));
            zone.Attributes.FontsSize.Add(new AttributeFont(this.FontSize));
            zone.Attributes.Offsets.Add(new AttributeOffset(this.Width, this.Alignment, this.FontSize, 0, 0));
            zone.ObjectsInfo.Add(new ObjectInfo(0, 0, 0));
            screen.Screen.Zones.Add(zone);

            // The second value is the bottom edge, Top + Height, and LoadFromModel subtracts the
            // height to get the top back. For example, Top 20 and Height 12 give 32.
            screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(this.Left, this.Top + this.Height, this.Width, this.Height, 0));

            KP_Zone kpZone = new KP_Zone();
            kpZone.Id = zone.ZoneId;
            kpZone.NbVisibleElements = 1;


            KP_Object kpObj = new KP_Object();
            kpObj.IsSelectable = new BitValue(this.IsSelectable);
            kpObj.IsVisible = new BitValue(true);
            kpObj.Id = 0;
            // The key is written only when HasKey is on and a key selector exists, and its
            // attribute comes before the value attribute.
            if (this.HasKey && this._key != null)
            {
                kpObj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Key, this._key.SaveToModel()));
            }
            kpObj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Value, this._contentSelector.SaveToModel()));

            // Every event whose save returns an action is attached to the object; null results are
            // skipped.
            foreach (EventSelectorProperty ev in this._events)
            {
                KP_Action act = ev.SaveToModel();
                if (act != null)
                { 
                    kpObj.Actions.Add(act);
                }
            }

            kpZone.Objects.Add(kpObj);
            kpPage.Zones.Add(kpZone);
        }

        /// <summary>
        /// Packs the visible non-graph boxes of the list into one zone of the given scroll type and
        /// returns the screen zone and navigation zone together. It returns null when no box is
        /// visible or when a fourth attribute combination appears.
        /// </summary>
        public static Tuple<Zone, KP_Zone> SaveToModel(KP_Page kpPage, ScreenSummary screen, List<ContentBoxViewModel> contentBoxes, ScrollType zoneType)
        {
            if (contentBoxes.Count(contentBox => contentBox.IsVisible) == 0)
            { 
                return null;
            }
            Zone zone = new Zone();
            zone.ZoneId = screen.Screen.Zones.Count;
            ObjectZone objZone = new ObjectZone(){ Height=0, Width=0};
            KP_Zone kpZone = new KP_Zone();
            kpZone.Id = zone.ZoneId;
            // Only the visible boxes that are not graphs are written as objects in this zone.
            kpZone.NbVisibleElements = contentBoxes.Count(cb => cb.IsVisible && !cb.IsGraph);
            kpZone.Type = zoneType;

            // Each tuple records one attribute set already used in the zone: navigation type,
            // screen type, alignment, font size and width. A box matching an existing set reuses
            // that set's types.
            List<Tuple<KP_AttributeTypeEnum, AttributeTypeEnum, AlignmentType, FontSize, int>> tuples =
                new List<Tuple<KP_AttributeTypeEnum, AttributeTypeEnum, AlignmentType, FontSize, int>>();
            List<ObjectInfo> objInfos = new List<ObjectInfo>();
            // The bounding rectangle is seeded from the first box in the list and grows below to
            // cover every box written.
            int top = contentBoxes[0].Top;
            int height = contentBoxes[0].Height;
            int left = contentBoxes[0].Left;
            int width = contentBoxes[0].Width;

            AttributeTypeEnum type;
            KP_AttributeTypeEnum KPType;
            foreach (ContentBoxViewModel contentBox in contentBoxes.Where(cb => cb.IsVisible && !cb.IsGraph))
            {
                type = AttributeTypeEnum.StaticText;
                KPType = KP_AttributeTypeEnum.Value;

                // A new combination takes the next free slot: the first gets StaticText and Value,
                // the second DynText12 and EOL, and the third Eol and Next_Button.
                if (0 == tuples.Count(attr => attr.Item3 == contentBox.Alignment
                                           && attr.Item4 == contentBox.FontSize
                                           && contentBox.Width == attr.Item5))
                {
                    switch (tuples.Count)
                    {
                        case 0:
                            type = AttributeTypeEnum.StaticText;
                            KPType = KP_AttributeTypeEnum.Value;
                            break;
                        case 1:
                            type = AttributeTypeEnum.DynText12;
                            KPType = KP_AttributeTypeEnum.EOL;
                            break;
                        case 2:
                            type = AttributeTypeEnum.Eol;
                            KPType = KP_AttributeTypeEnum.Next_Button;
                            break;
                        default:
                            // A fourth distinct combination has no slot, so null is returned
                            // before this zone is added to the screen or the page.
                            return null;
                    }
                    tuples.Add(new Tuple<KP_AttributeTypeEnum, AttributeTypeEnum, AlignmentType, FontSize, int>(KPType, type, contentBox.Alignment, contentBox.FontSize, contentBox.Width));
                    // The screen types of all slots in use are combined by bitwise OR into the
                    // zone's type.
                    zone.Attributes.Type.TypeAttribute |= type;

                    AttributeOffset offset;
                    // Images get a zero offset instead of one computed from width, alignment and
                    // font size.
                    if (ContentType.Image == contentBox.TypeContent)
                    {
                        offset = new AttributeOffset(0, 0);
                    }
                    else
                    {
                        offset = new AttributeOffset(contentBox.Width, contentBox.Alignment, contentBox.FontSize, 0, 0);
                    }

                    // Second-slot entries go to the front of the attribute lists. With three sets
                    // the order becomes DynText12, StaticText, Eol, which is what LoadFromModel
                    // reads: EOL at 0, Value at 1 (0 in a pure StaticText zone), and Next_Button
                    // at 2.
                    if (AttributeTypeEnum.DynText12 == type)
                    {
                        zone.Attributes.Alignments.Insert(0, new AttributeAlignment(contentBox.Alignment));
                        zone.Attributes.FontsSize.Insert(0, new AttributeFont(contentBox.FontSize));
                        zone.Attributes.Offsets.Insert(0, offset);
                    }
                    else
                    {
                        zone.Attributes.Alignments.Add(new AttributeAlignment(contentBox.Alignment));
                        zone.Attributes.FontsSize.Add(new AttributeFont(contentBox.FontSize));
                        zone.Attributes.Offsets.Add(offset);
                    }

                }
                else
                {
                    Tuple<KP_AttributeTypeEnum, AttributeTypeEnum, AlignmentType, FontSize, int> attrs = tuples.Find(attr => attr.Item3 == contentBox.Alignment
                                           && attr.Item4 == contentBox.FontSize
                                           && contentBox.Width == attr.Item5);
                    type = attrs.Item2;
                    KPType = attrs.Item1;
                }

                // Grows the rectangle to include this box. For example, if the rectangle has top
                // 10 and height 8 (bottom 18) and a box has top 4 and height 8, the result is top
                // 4 and height 14; the box's bottom of 12 does not extend it further.
                if (contentBox.Top < top)
                {
                    height += top - contentBox.Top;
                    top = contentBox.Top;
                }
                if (contentBox.Height + contentBox.Top > top + height)
                {
                    height = contentBox.Height + contentBox.Top - top;
                }
                if (contentBox.Left < left)
                {
                    width += left - contentBox.Left;
                    left = contentBox.Left;
                }
                if (contentBox.Width + contentBox.Left > left + width)
                {
                    width = contentBox.Width + contentBox.Left - left;
                }

                //get widget size
                if (contentBox.IsSelectable)
                {
                    // Only selectable boxes size the object zone, which ends with the largest
                    // height and the largest width among them; these need not come from the same
                    // box.
                    if (objZone.Height < contentBox.Height)
                    {
                        objZone.Height = contentBox.Height;
                    }
                    if (objZone.Width < contentBox.Width)
                    {
                        objZone.Width = contentBox.Width;
                    }
                }
                
                //object info
                ObjectInfo objInfo = new ObjectInfo();
                // VerticalOffset first holds the box's bottom edge. It is turned into a distance
                // from the zone's bottom once the bounds of the whole zone are known.
                objInfo.HorizontalOffset = contentBox.Left;
                objInfo.VerticalOffset = contentBox.Top + contentBox.Height;
                objInfo.ObjectWidgetLink = 0;
                zone.ObjectsInfo.Add(objInfo);
                // objInfos keeps the same instances that were added to the zone, so the later pass
                // can rewrite their offsets in place.
                objInfos.Add(objInfo);

                KP_Object kpObj = new KP_Object();
                kpObj.IsSelectable = new BitValue(contentBox.IsSelectable);
                kpObj.IsVisible = new BitValue(true);
                // Object ids follow insertion order within the zone, starting at 0.
                kpObj.Id = kpZone.Objects.Count;
                if (contentBox.HasKey && contentBox._key != null)
                {
                    kpObj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Key, contentBox._key.SaveToModel()));
                }
                // The value attribute uses the slot's navigation type, which is Value only for the
                // first slot.
                kpObj.Attributes.Add(new KP_Attribute(KPType, contentBox._contentSelector.SaveToModel()));

                foreach (EventSelectorProperty ev in contentBox._events)
                {
                    KP_Action act = ev.SaveToModel();
                    if (act != null)
                    {
                        kpObj.Actions.Add(act);
                    }
                }

                kpZone.Objects.Add(kpObj);
            }
            if (left > 0)
            {
                --left;
                ++width;
            }
            if (width + left < 240)
            {
                ++width;
            }
            foreach (ObjectInfo objInfo in objInfos)
            {
                // For example, a zone with top 4 and height 14 has its bottom at 18; a box whose
                // bottom is 12 gets 6 here, and 7 after the increment.
                objInfo.VerticalOffset = top + height - objInfo.VerticalOffset;
                ++objInfo.VerticalOffset; // it is an off set of 1 when display the value.
            }
            // The object zone is attached only when both its height and width are non-zero, which
            // needs at least one selectable box that set them.
            if (!(objZone.Height == 0) & !(objZone.Width == 0))
            {
                zone.ObjectZone = objZone;
            }
            screen.Screen.Zones.Add(zone);
            // The foreground rectangle uses top + height as its vertical position and the merged
            // height; horizontally it is always at x 0 with width 240.
            screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(0, top + height, 240, height, 0));
            kpPage.Zones.Add(kpZone);

            return new Tuple<Zone, KP_Zone>(zone, kpZone);
        }

        /// <summary>
        /// Builds one object with id 0 for this box, using the given navigation type for its value
        /// attribute. Unlike the other overloads, it adds nothing to a page or screen.
        /// </summary>
        public KP_Object SaveToModel(KP_AttributeTypeEnum attributeType)
        {
            KP_Object kpObj = new KP_Object();
            kpObj.IsSelectable = new BitValue(this.IsSelectable);
            kpObj.IsVisible = new BitValue(true);
            kpObj.Id = 0;
            if (this.HasKey && this._key != null)
            {
                kpObj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Key, this._key.SaveToModel()));
            }
            kpObj.Attributes.Add(new KP_Attribute(attributeType, this._contentSelector.SaveToModel()));

            foreach (EventSelectorProperty ev in this._events)
            {
                KP_Action act = ev.SaveToModel();
                if (act != null)
                {
                    kpObj.Actions.Add(act);
                }
            }

            return kpObj;
        }

        /// <summary>
        /// Boxes sharing one alignment, font size and width. ZoneGroup.AddContent takes boxes from
        /// the front of its list, so NbElements drops as boxes are placed.
        /// </summary>
        private class ContentGroup
        {
            public AlignmentType Alignment { get; private set; }
            public FontSize Font { get; private set; }
            public int Width { get; private set; }
            public List<ContentBoxViewModel> ContentBoxes { get; private set; }
            public int NbElements
            {
                get
                {
                    if (this.ContentBoxes == null)
                    {
                        return 0;
                    }
                    return this.ContentBoxes.Count;
                }
            }

            public ContentGroup(AlignmentType align, FontSize font, int width, List<ContentBoxViewModel> contentBoxes)
            {
                this.Alignment = align;
                this.Font = font;
                this.Width = width;
                this.ContentBoxes = contentBoxes;
            }
        }

        /// <summary>
        /// Save the content boxes into the zones of the screen
        /// </summary>
        /// <param name="kpPage"></param>
        /// <param name="screen"></param>
        /// <param name="contentBoxes"></param>
        /// <param name="nbZones"></param>
        /// <returns>true if all the contents fit into the given number of zones</returns>
        public static bool SaveToModel(KP_Page kpPage, ScreenSummary screen, List<ContentBoxViewModel> contentBoxes, int nbZones)
        {
            // save graph if any
            int nbGraph = SaveGraphToModel(kpPage, screen, contentBoxes.Where(cb => cb.IsVisible && cb.IsGraph));
            // All graphs share one zone, which is taken first. Only the zones left after it can be
            // used for text and image rows, and if no zone is left this value is zero or
            // negative.
            int nbChar = nbZones - (nbGraph > 0 ? 1 : 0);

            // get ContentBox classify by attributes
            List<ContentGroup> cGroups = contentBoxes
                .Where(cb => cb.IsVisible && !cb.IsImage && !cb.IsGraph)
                .GroupBy(cb => new
                {
                    cb.Width,
                    cb.Alignment,
                    cb.FontSize
                })
                .Select(grp => new ContentGroup(grp.Key.Alignment, grp.Key.FontSize, grp.Key.Width, grp.ToList()))
                .ToList();

            // Visible images are packed as one group labelled with center alignment and small
            // font, with the width of the widest image. ToArray fixes the selection so that Any,
            // Max and ToList all read the same boxes.
            IEnumerable<ContentBoxViewModel> imgs = contentBoxes
                .Where(cb => cb.IsVisible && cb.IsImage)
                .ToArray();
            if (imgs.Any())
            {
                cGroups.Add(new ContentGroup(AlignmentType.Center, FontSize.Small, imgs.Max(cb => cb.Width), imgs.ToList()));
            }
            
            // Generate the structure of the zones.
            // Each group is identified with alignment, FontSize and Width that matche with attribute used.
            List<ZoneGroup> zoneGroups = new List<ZoneGroup>();
            // Set to true as soon as no group is left. It ends the current row loop and keeps the
            // later row loops from starting.
            bool noPlace = false;

            // Try to fit as much graph into row 1
            int i;
            // Row 1 of each of the first nbChar zones is filled first, with one new zone group per
            // pass taking the smallest remaining group. When nbChar is zero or negative, no zone
            // is made here and all content goes to the overflow step.
            for (i = 0; nbChar > i && !noPlace; ++i)
            {
                ContentGroup cGroup = GetGroup(cGroups, ZoneGroup.RowNumber.Row1);
                if (cGroup == null)
                {
                    noPlace = true;
                }
                else
                {
                    ZoneGroup zGroup = new ZoneGroup(kpPage, screen);
                    zoneGroups.Add(zGroup);
                    zGroup.AddContent(cGroup, ZoneGroup.RowNumber.Row1);
                    if (cGroup.NbElements == 0)
                    {
                        cGroups.Remove(cGroup);
                    }
                }
            }

            // Try to fit as much graph into row 2, it's require the same as row 1
            int j;
            // The row 2 and row 3 passes start only if row 1 filled all nbChar zones, so
            // zoneGroups[j] and zoneGroups[k] always exist. A group placed only in part, because a
            // zone reached its object limit, stays in the list for a later pass.
            for (j = 0; nbChar > j && !noPlace; ++j)
            {
                ContentGroup cGroup = GetGroup(cGroups, ZoneGroup.RowNumber.Row2);
                if (cGroup == null)
                {
                    noPlace = true;
                }
                else
                {
                    zoneGroups[j].AddContent(cGroup, ZoneGroup.RowNumber.Row2);
                    if (cGroup.NbElements == 0)
                    {
                        cGroups.Remove(cGroup);
                    }
                }
            }

            // Try to fit as much graph into row 3, it's require the same as row 1
            int k;
            // Row 3 takes the largest remaining group rather than the smallest.
            for (k = 0; nbChar > k && !noPlace; ++k)
            {
                ContentGroup cGroup = GetGroup(cGroups, ZoneGroup.RowNumber.Row3);
                if (cGroup == null)
                {
                    noPlace = true;
                }
                else
                {
                    zoneGroups[k].AddContent(cGroup, ZoneGroup.RowNumber.Row3);
                    if (cGroup.NbElements == 0)
                    {
                        cGroups.Remove(cGroup);
                    }
                }
            }

            // Try to fit all the graph in a optimal arrangement into the rows
            // It's the 'Tamis' algorithm
            bool enoughPlace = true;
            // Anything still left goes into extra zone groups beyond nbZones, cycling through rows
            // 1, 2 and 3 and opening a new zone at each row 1. Reaching this step makes the method
            // return false.
            if (0 != cGroups.Count)
            {
                ZoneGroup.RowNumber row = ZoneGroup.RowNumber.Row3;
                ZoneGroup zGroup = null;

                while (0 != cGroups.Count)
                {
                    // Starting from Row3, this gives 3 % 3 + 1 = 1, then 2, then 3, then 1 again.
                    // The first pass therefore always creates a zone before zGroup is used.
                    row = (ZoneGroup.RowNumber)((int)row % 3 + 1);
                    if (ZoneGroup.RowNumber.Row1 == row)
                    {
                        zGroup = new ZoneGroup(kpPage, screen);
                        zoneGroups.Add(zGroup);
                    }
                    ContentGroup cGroup = GetGroup(cGroups, row);
                    zGroup.AddContent(cGroup, row);
                    // A group leaves the list only when it is empty; a group cut short by the zone
                    // limit is offered again on the next row.
                    if (cGroup.NbElements == 0)
                    {
                        cGroups.Remove(cGroup);
                    }
                }
                enoughPlace = false;
            }

            //finalize zones
            foreach (ZoneGroup grp in zoneGroups)
            {
                // Zones reach the screen and the page only here, in list order, after all content
                // has been placed.
                grp.FinalizeZoneGroup();
            }

            // True when everything fit into the first nbChar zones; overflow zones are still
            // written.
            return enoughPlace;
        }

        /// <summary>
        /// Returns null for a null or empty list. OrderBy and OrderByDescending are stable, so
        /// among groups of equal size the earliest in the list wins. For example, sizes 3, 1, 1
        /// give the second group for rows 1 and 2 and the first group for row 3.
        /// </summary>
        private static ContentGroup GetGroup(List<ContentGroup> contentGroups, ZoneGroup.RowNumber row)
        {
            if (contentGroups == null || contentGroups.Count == 0)
            {
                return null;
            }

            if (ZoneGroup.RowNumber.Row3 == row)
            {
                // Row 3 starts with the Row3 in decreased order
                return contentGroups.OrderByDescending(grp => grp.NbElements).First();
            }

            // Row 1&2 starts with Row2 in increased order
            return contentGroups.OrderBy(grp => grp.NbElements).First();
        }

        /// <summary>
        /// Gathers up to three rows of content into one pair of screen and navigation zones. It
        /// tracks the bounding rectangle, the largest selectable box size and each object's
        /// position; nothing is added to the screen or page until FinalizeZoneGroup runs.
        /// </summary>
        private class ZoneGroup
        {
            #region Attribut
            /// <summary>
            /// Bounding rectangle of every box added so far, seeded by row 1 and extended by each
            /// box placed.
            /// </summary>
            private int zoneTop;
            private int zoneHeight;
            private int zoneLeft;
            private int zoneWidth;
            /// <summary>
            /// The same ObjectInfo instances as in Zone.ObjectsInfo, kept so FinalizeZoneGroup can
            /// rewrite their vertical offsets.
            /// </summary>
            private List<ObjectInfo> _objectsPosition;
            private ObjectZone _objZone;
            #endregion
            #region Propety
            public KP_Zone KpZone { get; private set; }

            public Zone Zone { get; private set; }

            /// <summary>
            /// Number of objects placed in this zone across all rows; AddContent stops placing at
            /// DisplaySettings.NbObjectsPerZone.
            /// </summary>
            public int NbContents { get; private set; }
            #endregion Propety

            #region Reference
            private KP_Page _kpPage;
            private ScreenSummary _screen;
            #endregion Reference

            /// <summary>
            /// The values start at 1, so the modulo cycle in SaveToModel maps 3 back to 1.
            /// </summary>
            public enum RowNumber
            {
                Row1 = 1,
                Row2 ,
                Row3
            }

            #region Constructor
            public ZoneGroup(KP_Page kpPage, ScreenSummary screen) 
            {
                this._kpPage = kpPage;
                this._screen = screen;

                this.Zone = new Zone();
                // This id is provisional. All groups are built before any is added to the screen,
                // so they would share the same count here; FinalizeZoneGroup assigns the real id.
                this.Zone.ZoneId = this._screen.Screen.Zones.Count;
                this._objZone = new ObjectZone(){ Height=0, Width=0};
                this.KpZone = new KP_Zone();
                this.KpZone.Id = this.Zone.ZoneId;
                // Packed zones are always written with no scrolling.
                this.KpZone.Type = ScrollType.NoScroll;

                this._objectsPosition = new List<ObjectInfo>();
            }
            #endregion Constructor

            /// <summary>
            /// Add content to the zone
            /// </summary>
            /// <param name="group"></param>
            /// <param name="row"></param>
            public void AddContent(ContentGroup group, ZoneGroup.RowNumber row)
            {
                // Rows 2 and 3 are always added after row 1 of the same zone, so these seeded
                // bounds are only extended by them.
                if (ZoneGroup.RowNumber.Row1 == row)
                {
                    this.zoneTop = group.ContentBoxes[0].Top;
                    this.zoneHeight = group.ContentBoxes[0].Height;
                    this.zoneLeft = group.ContentBoxes[0].Left;
                    this.zoneWidth = group.ContentBoxes[0].Width;
                }

                // Counts the boxes the loop below places, at most what the object limit leaves. It
                // is added before the boxes are taken out of the group.
                this.KpZone.NbVisibleElements += Math.Min(group.NbElements, DisplaySettings.NbObjectsPerZone - this.NbContents);

                AttributeTypeEnum type;
                KP_AttributeTypeEnum KPType;
                // Same slot mapping as the single-zone overload: row 1 is StaticText and Value,
                // row 2 is DynText12 and EOL, row 3 is Eol and Next_Button. Any other value is
                // treated as row 1.
                switch (row)
                {
                    case RowNumber.Row1:
                    default:
                        type = AttributeTypeEnum.StaticText;
                        KPType = KP_AttributeTypeEnum.Value;
                        break;
                    case RowNumber.Row2:
                        type = AttributeTypeEnum.DynText12;
                        KPType = KP_AttributeTypeEnum.EOL;
                        break;
                    case RowNumber.Row3:
                        type = AttributeTypeEnum.Eol;
                        KPType = KP_AttributeTypeEnum.Next_Button;
                        break;
                }

                //attribute type
                this.Zone.Attributes.Type.TypeAttribute |= type;
                AttributeOffset offset;
                // The offset is decided by the group's first box: zero for an image, otherwise
                // built from the group's width, alignment and font size.
                if (ContentType.Image == group.ContentBoxes[0].TypeContent)
                {
                    offset = new AttributeOffset(0, 0);
                }
                else
                {
                    offset = new AttributeOffset(group.Width, group.Alignment, group.Font, 0, 0);
                }
                // Row 2 entries are inserted at the front so that, with all three rows, the list
                // order is DynText12, StaticText, Eol, the order LoadFromModel indexes by
                // navigation type.
                if (AttributeTypeEnum.DynText12 == type)
                {
                    this.Zone.Attributes.Alignments.Insert(0, new AttributeAlignment(group.Alignment));
                    this.Zone.Attributes.FontsSize.Insert(0, new AttributeFont(group.Font));
                    this.Zone.Attributes.Offsets.Insert(0, offset);
                }
                else
                {
                    this.Zone.Attributes.Alignments.Add(new AttributeAlignment(group.Alignment));
                    this.Zone.Attributes.FontsSize.Add(new AttributeFont(group.Font));
                    this.Zone.Attributes.Offsets.Add(offset);
                }
                // Takes boxes from the front of the group until the group is empty or the zone is
                // full. Each placed box is removed from the group, so the caller removes the group
                // only once NbElements reaches 0.
                while (0 < group.ContentBoxes.Count && this.NbContents < DisplaySettings.NbObjectsPerZone)
                {
                    ContentBoxViewModel contentBox = group.ContentBoxes[0];
                    if (contentBox.Top < this.zoneTop)
                    {
                        this.zoneHeight += this.zoneTop - contentBox.Top;
                        this.zoneTop = contentBox.Top;
                    }
                    if (contentBox.Height + contentBox.Top > this.zoneTop + this.zoneHeight)
                    {
                        this.zoneHeight = contentBox.Height + contentBox.Top - this.zoneTop;
                    }
                    if (contentBox.Left < this.zoneLeft)
                    {
                        this.zoneWidth += this.zoneLeft - contentBox.Left;
                        this.zoneLeft = contentBox.Left;
                    }
                    if (contentBox.Width + contentBox.Left > this.zoneLeft + this.zoneWidth)
                    {
                        this.zoneWidth = contentBox.Width + contentBox.Left - this.zoneLeft;
                    }

                    //get widget size
                    if (contentBox.IsSelectable)
                    {
                        if (this._objZone.Height < contentBox.Height)
                        {
                            this._objZone.Height = contentBox.Height;
                        }
                        if (this._objZone.Width < contentBox.Width)
                        {
                            this._objZone.Width = contentBox.Width;
                        }
                    }

                    //object info
                    ObjectInfo objInfo = new ObjectInfo();
                    objInfo.HorizontalOffset = contentBox.Left;
                    objInfo.VerticalOffset = contentBox.Top + contentBox.Height;
                    objInfo.ObjectWidgetLink = 0;
                    this.Zone.ObjectsInfo.Add(objInfo);
                    this._objectsPosition.Add(objInfo);

                    KP_Object kpObj = new KP_Object();
                    kpObj.IsSelectable = new BitValue(contentBox.IsSelectable);
                    kpObj.IsVisible = new BitValue(true);
                    // Object ids follow placement order within the zone across all rows, starting
                    // at 0.
                    kpObj.Id = this.KpZone.Objects.Count;
                    if (contentBox.HasKey && contentBox._key != null)
                    {
                        kpObj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Key, contentBox._key.SaveToModel()));
                    }
                    kpObj.Attributes.Add(new KP_Attribute(KPType, contentBox._contentSelector.SaveToModel()));

                    foreach (EventSelectorProperty ev in contentBox._events)
                    {
                        KP_Action act = ev.SaveToModel();
                        if (act != null)
                        {
                            kpObj.Actions.Add(act);
                        }
                    }

                    this.KpZone.Objects.Add(kpObj);

                    //remove ContentBox data
                    group.ContentBoxes.RemoveAt(0);
                    ++this.NbContents;
                }
            }

            public void FinalizeZoneGroup()
            {
                if (this.zoneLeft > 0)
                {
                    --this.zoneLeft;
                    ++this.zoneWidth;
                }
                if (this.zoneWidth + this.zoneLeft < 240)
                {
                    ++this.zoneWidth;
                }
                foreach (ObjectInfo objInfo in this._objectsPosition)
                {
                    // Turns the stored bottom edge into a distance from the zone's bottom. For
                    // example, with top 10 and height 20 (bottom 30), an object whose bottom is 22
                    // gets 8, and 9 after the increment.
                    objInfo.VerticalOffset = this.zoneTop + this.zoneHeight - objInfo.VerticalOffset;
                    ++objInfo.VerticalOffset; // Shift of 1, bug TM3 simulator 'Preview' display.
                }
                // The object zone is attached only when both sizes are non-zero, meaning a
                // selectable box set them.
                if (!(this._objZone.Height == 0) & !(this._objZone.Width == 0))
                {
                    this.Zone.ObjectZone = this._objZone;
                }
                
                // Taking the id now gives each zone the index it receives in Zones, which is also
                // the index of the foreground zone added next, as LoadFromModel expects.
                this.Zone.ZoneId = this._screen.Screen.Zones.Count;
                this.KpZone.Id = this.Zone.ZoneId;
                this._screen.Screen.Zones.Add(this.Zone);
                this._screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(0, this.zoneTop + this.zoneHeight, 240, this.zoneHeight, 0));
                this._kpPage.Zones.Add(this.KpZone);
            }
        }

        /// <summary>
        /// Save an image graph into the given screen configuration, the graph image are insert in adding order.
        /// </summary>
        /// <param name="kpPage"></param>
        /// <param name="screen"></param>
        /// <param name="contentBoxes"></param>
        /// <returns>number of graphs saved</returns>
        private static int SaveGraphToModel(KP_Page kpPage, ScreenSummary screen, IEnumerable<ContentBoxViewModel> contentBoxes) 
        {
            // Graphs are counted first. With none, nothing is written and 0 is returned, so the
            // caller keeps every zone for text.
            int nbGraph = 0;
            foreach (ContentBoxViewModel cb in contentBoxes.Where(cb => cb.IsVisible && cb.IsGraph))
            {
                ++nbGraph;
            }
            if (0 == nbGraph)
            {
                return 0;
            }

            Zone zone = new Zone();
            zone.ZoneId = screen.Screen.Zones.Count;
            zone.Attributes.Type.TypeAttribute = AttributeTypeEnum.Image;
            //widgets used by image
            zone.ObjectsInfo.Add(new ObjectInfo{ HorizontalOffset=0, VerticalOffset=0, ObjectWidgetLink=1});
            KP_Zone kpZone = new KP_Zone();
            kpZone.Id = zone.ZoneId;
            kpZone.Type = ScrollType.ScrollCollecGraph;

            // Only the first graph decides the widget type and position and the foreground
            // rectangle, and adds the zone to the screen; later graphs only add their objects.
            bool first = true;
            Widget widget;
            foreach (ContentBoxViewModel cb in contentBoxes.Where(cb => cb.IsVisible && cb.IsGraph))
            {
                if (first)
                {
                    WidgetType type;
                    // The data object must be a ValueGraphViewModel, or the explicit cast throws.
                    // Analog maps to ColumnBar, Logic to AnalogLogicalCurve, and Bar or any other
                    // value to GroupBar.
                    switch (((ValueGraphViewModel)cb.DataObject).Graph)
                    {
                        case Graph.Analog:
                            type = WidgetType.ColumnBar;
                            break;
                        case Graph.Logic:
                            type = WidgetType.AnalogLogicalCurve;
                            break;
                        case Graph.Bar:
                        default:
                            type = WidgetType.GroupBar;
                            // Set the widget to use for the bar
                            zone.ObjectsInfo.Add(new ObjectInfo { HorizontalOffset = 0, VerticalOffset = 0, ObjectWidgetLink = 1 });
                            break;
                    }
                    widget = new Widget()
                    {
                        HorizontalPosition = 0,
                        VerticalPosition = cb.Height,
                        WidgetType = type,
                    };
                    // GroupBar zones report two visible elements, matching the second object info
                    // added for them; other widget types report one.
                    kpZone.NbVisibleElements = WidgetType.GroupBar == type ? 2 : 1;
                    screen.Screen.Widgets.Add(widget);
                    screen.Screen.Zones.Add(zone);
                    screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(cb.Left, cb.Top + cb.Height, cb.Width, cb.Height, 0));
                    first = false;
                }
                KP_Object kpObj = ((ValueGraphViewModel)cb.DataObject).SaveToModel(0);
                kpZone.Objects.Add(kpObj);
            }

            // The navigation zone is added after the loop, once every graph object is in it; the
            // returned count is the number of visible graphs.
            kpPage.Zones.Add(kpZone);
            return nbGraph;
        }

        #endregion Methods

        #region Methods Static

        private static ContentBoxViewModel LoadGraphFromModel(KP_Page kpPage, ScreenSummary screen, Configuration configuration)
        {
            return new ContentBoxViewModel();
        }

        /// <summary>
        /// Collect string information from the model
        /// </summary>
        /// <param name="kpZone">static region where text/graph is store in the kp file</param>
        /// <param name="zone">static region where text/graph is store in the screen definition file</param>
        /// <param name="configuration">to determine the position</param>
        /// <returns>list of string members</returns>
        public static List<ContentBoxViewModel> LoadFromModel(KP_Zone kpZone, Zone zone, Configuration configuration)
        {
            // Any null argument, or a zone id with no matching foreground zone, yields an empty
            // list.
            List<ContentBoxViewModel> contentBoxRet = new List<ContentBoxViewModel>();
            if (null == zone) {return contentBoxRet;}
            if (null == configuration) {return contentBoxRet;}
            if (null == kpZone) {return contentBoxRet;}
            if (zone.ZoneId >= configuration.ForegroundZones.Count) { return contentBoxRet; }

            // The foreground zone's vertical position is its bottom edge as the save methods write
            // it, so subtracting its height gives its top; the horizontal position is its left
            // edge.
            int height = configuration.ForegroundZones[zone.ZoneId].VerticalPosition - configuration.ForegroundZones[zone.ZoneId].Height;
            int width = configuration.ForegroundZones[zone.ZoneId].HorizontalPosition;

            int iPosition = 0;
            int relativeTop, relativeLeft;
            foreach (KP_Object kpObj in kpZone.Objects)
            {
                // Each object's position is paired with an ObjectsInfo entry by index. Objects
                // beyond the last entry use the last entry.
                int iInfo = Math.Min(iPosition, zone.ObjectsInfo.Count - 1);
                relativeTop = height - zone.ObjectsInfo[iInfo].VerticalOffset;
                relativeLeft = width + zone.ObjectsInfo[iInfo].HorizontalOffset;
                ContentBoxViewModel contentBox = new ContentBoxViewModel();

                // In text and image zones, every box takes the full foreground height and width,
                // and the attributes decide alignment, font size, position and content.
                if (kpZone.Type != ScrollType.ScrollCollecGraph)
                {
                    contentBox.Height = configuration.ForegroundZones[zone.ZoneId].Height;
                    contentBox.Width = configuration.ForegroundZones[zone.ZoneId].Width;
                    foreach (KP_Attribute attr in kpObj.Attributes)
                    {
                        int iAttrZone = -1;
                        // EOL reads index 0, Value reads index 0 only in a pure StaticText zone
                        // and index 1 otherwise, and Next_Button reads index 2. If an object has
                        // several of these attributes, the last one sets the values.
                        switch (attr.Type)
                        {
                            case KP_AttributeTypeEnum.Key:
                                // A Key attribute only turns on HasKey and fills the key selector;
                                // it leaves position and content untouched.
                                contentBox.HasKey = true;
                                contentBox.KeySelector.LoadFromModel((KP_DataObject)attr.DataObject);
                                break;
                            case KP_AttributeTypeEnum.EOL:
                                iAttrZone = 0;
                                break;
                            case KP_AttributeTypeEnum.Value:
                                if (AttributeTypeEnum.StaticText == zone.Attributes.Type.TypeAttribute)
                                {
                                    iAttrZone = 0;
                                }
                                else
                                {
                                    iAttrZone = 1;
                                }
                                break;
                            case KP_AttributeTypeEnum.Next_Button:
                                iAttrZone = 2;
                                break;
                            default:
                                break;
                        }
                        if (-1 != iAttrZone)
                        {
                            contentBox.Alignment = zone.Attributes.Alignments[iAttrZone].Alignment;
                            contentBox.FontSize = zone.Attributes.FontsSize[iAttrZone].FontSize;
                            contentBox.Left = relativeLeft + zone.Attributes.Offsets[iAttrZone].HorizontalOffset;
                            contentBox.Top = relativeTop - zone.Attributes.Offsets[iAttrZone].VerticalOffset;
                            contentBox._contentSelector.LoadFromModel((KP_DataObject)attr.DataObject);
                        }
                    }
                }
                else
                {
                    // Only graph
                    contentBox.Top = relativeTop;
                    contentBox.Left = relativeLeft;
                    contentBox.Height = configuration.ForegroundZones[zone.ZoneId].Height;
                    contentBox.Width = configuration.ForegroundZones[zone.ZoneId].Width;
                    // In graph zones, the position comes straight from the object info, and the
                    // graph data object is rebuilt from the navigation object.
                    contentBox.DataObject = Controllers.ModuleDisplayWorkspace.DataObject.ValueGraphViewModel.LoadFromModel(kpObj);
                }

                // Each saved action becomes an event selector again; a null action list is
                // skipped.
                if (null != kpObj.Actions)
                { 
                    foreach (KP_Action action in kpObj.Actions)
                    {
                        contentBox.AddEventSelector(action);
                    }
                }

                // A missing or non-BitValue selectable flag defaults to true, the same default the
                // constructor sets.
                if (kpObj.IsSelectable is BitValue)
                {
                    contentBox.IsSelectable = (kpObj.IsSelectable as BitValue).Value;
                }
                else
                {
                    contentBox.IsSelectable = true;
                }

                contentBoxRet.Add(contentBox);
                ++iPosition;
            }

            return contentBoxRet;
        }
        #endregion Methods Static

        #region IDisposable Members
        /// <summary>
        /// Detaches both handlers from their properties before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            if (this._contentSelector != null)
            {
                this._contentSelector.PropertyChanged -= this.ContentChanged;
            }

            if (this._hasKey != null)
            {
                this._hasKey.PropertyChanged -= this.HasKeyChanged;
            }
            base.Dispose();
        }
        #endregion //IDisposable Members
    }
}
