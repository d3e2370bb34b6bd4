namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
  using System.Windows.Controls;
  using System.ComponentModel;
  using Entities.Display.ScreenDefinitionFile;
  using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
  using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
  using Entities.Display.NavigationStuffActionFile.Enum;
  using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Display;

  /// <summary>
  /// Represents the View Model of a line.
  /// </summary>
  public class LineViewModel : DisplayGraphicsBaseViewModel
  {
    /// <summary>
    /// Property thickness.
    /// </summary>
    protected IntProperty _thickness;
    /// <summary>
    /// Property orientation,
    /// </summary>
    protected ComboBoxProperty _orientation;

    /// <summary>
    /// Initiate a new instance of <see cref="LineViewModel"/> class.
    /// </summary>
    public LineViewModel()
    {
      // Defaults to a horizontal line of thickness 1.
      _thickness = new IntProperty("Thickness", 1);
      AddAbstractProperty(_thickness);

      _orientation = new ComboBoxProperty("Orientation", Orientation.Horizontal);
      AddAbstractProperty(_orientation);

      // Height stays 1 because a horizontal line ignores Height sets; thickness is kept
      // separately.
      Height = 1;
    }

    /// <summary>
    /// Initiate a new instance of <see cref="LineViewModel"/> according to the parameters.
    /// </summary>
    /// <param name="line">Line for initialization.</param>
    public LineViewModel(BackgroundLine line)
      : this()
    {
      // A line taller than it is wide is vertical, and its smaller side becomes the thickness.
      if (line.Height > line.Width)
      {
        // Orientation is set before the size, since the Height and Width setters only work for the
        // matching orientation.
        Orientation = Orientation.Vertical;
        Height = line.Height;
        Thickness = line.Width;
        // VerticalPosition is the bottom edge, so Top is the bottom minus the height, e.g. 20 - 5
        // = 15.
        Top = line.VerticalPosition - line.Height;
      }
      else
      {
        Orientation = Orientation.Horizontal;
        Width = line.Width;
        Thickness = line.Height;
        Top = line.VerticalPosition - line.Height;
      }
      Left = line.HorizontalPosition;
    }

    /// <summary>
    /// Represents the Orientation.
    /// </summary>
    public Orientation Orientation
    {
      get { return (Orientation)_orientation.Value; }
      set { _orientation.Value = value; }
    }

    /// <summary>
    /// Represents the thickness.
    /// </summary>
    public int Thickness
    {
      get { return _thickness.Value; }
      set { _thickness.Value = value; }
    }

    /// <summary>
    /// Represents the Height.
    /// Override because if the line is an horizontal one, the value must be independant from the height view  model (all time 1).
    /// </summary>
    public override int Height
    {
      get { return base.Height; }
      set
      {
        // Only a vertical line takes a new height; on a horizontal line the height follows
        // Thickness instead.
        if (Orientation.Vertical == Orientation) { base.Height = value; }
      }
    }

    /// <summary>
    /// Represents the width.
    /// Override because if the line is a vertical one, the value must be independant from the width view model (all time 1).
    /// </summary>
    public override int Width
    {
      get { return base.Width; }
      set
      {
        if (Orientation.Horizontal == Orientation) { base.Width = value; }
      }
    }

    /// <summary>
    /// Is constantly listen when a property value changed.
    /// </summary>
    /// <param name="sender">Object discused.</param>
    /// <param name="e">Arguments of discussion.</param>
    protected override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // Changes to "Value" are passed straight on to the base handler.
      if ("Value" == e.PropertyName) { }
      else if (sender.Equals(_orientation) && e.PropertyName == _orientation.Name)
      {
        if (Orientation.Horizontal == Orientation)
        {
          _width.IsVisible = true;
          _height.IsVisible = false;
          // On a switch, the length moves to the new axis and the thickness fills the other one.
          _width.Value = Height;
          _height.Value = Thickness;
        }
        else
        {
          _width.IsVisible = false;
          _height.IsVisible = true;
          _height.Value = Width;
          _width.Value = Thickness;

        }
      }
      else if (sender.Equals(_thickness) && e.PropertyName == _thickness.Name)
      {
        if (Orientation.Horizontal == Orientation) { _height.Value = Thickness; }
        else { _width.Value = Thickness; }
      }
      else if (sender.Equals(_top) && e.PropertyName == _top.Name)
      {
        // Thickness is limited so the line stays on the display, e.g. height 64 with top 60 gives
        // a maximum of 4.
        if (Orientation.Horizontal == Orientation) { _thickness.Max = DisplaySettings.DisplayHeight - _top.Value; }
      }
      else if (sender.Equals(_left) && e.PropertyName == _left.Name)
      {
        if (Orientation.Vertical == Orientation) { _thickness.Max = DisplaySettings.DisplayWidth - _left.Value; }
      }
      base.ViewModelChanged(sender, e);
    }

    /// <summary>
    /// Resize the visibility area Height and Width, Top and Left and update the settings filed.
    /// </summary>
    /// <param name="x">Left coordinate in pixel.</param>
    /// <param name="y">Top coordinate in pixel.</param>
    /// <param name="handleNumber">Number of the handler.</param>
    public override void ResizeObjet(int x, int y, int handleNumber)
    {
      switch (handleNumber)
      {
        case 1:
          //top left
          if (Orientation.Horizontal == Orientation)
          {
            // Dragging past the far end is clamped, so the length never goes below zero.
            if (x > Left + Width) { x = Left + Width; }
            Width = Width + Left - x;
            Left = x;
          }
          else
          {
            if (y > Top + Height) { y = Top + Height; }
            Height = Height + Top - y;
            Top = y;
          }
          break;
        case 2:
          //bottom right
          if (Orientation.Horizontal == Orientation)
          {
            if (x < Left) { x = Left; }
            Width = x - Left;
          }
          else
          {
            if (y < Top) { y = Top; }
            Height = y - Top;
          }
          break;
        default:
          // Lines have only two handles, 1 and 2; any other number throws.
          throw new System.SystemException();
      }
    }

    /// <summary>
    /// Save Parameters To kp file.
    /// </summary>
    public override void SaveToModel(KP_Page page, ScreenSummary screen)
    {
      BackgroundLine line = new BackgroundLine();
      line.HorizontalPosition = Left;
      if (Orientation.Horizontal == Orientation)
      {
        // Stores the bottom edge, the opposite of the constructor's Top = VerticalPosition -
        // Height.
        line.VerticalPosition = Top + Thickness;
        line.Width = Width;
        line.Height = Thickness;
      }
      else
      {
        line.VerticalPosition = Top + Height;
        line.Width = Thickness;
        line.Height = Height;
      }
      screen.Screen.Configuration.BackgroundLines.Add(line);
    }
  }
}
