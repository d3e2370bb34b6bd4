// The icons of the hardware tree. IconResources.resx holds each image as a base64 PNG string, so
// the resources build as plain strings; each property decodes its image on first use.
namespace JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Icons
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Resources;

    /// <summary>
    /// Icons of the hardware tree items, read from the IconResources resources.
    /// </summary>
    public static class IconResources
    {
        private static readonly Dictionary<string, Bitmap> _cache = new Dictionary<string, Bitmap>();
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Gets the resource manager of the icon resources.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Icons.IconResources", typeof(IconResources).Assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        ///   Gets the analog in icon (16x16).
        /// </summary>
        public static Bitmap SoMa_analog_in
        {
            get { return GetBitmap("SoMa_analog_in"); }
        }

        /// <summary>
        ///   Gets the analog out icon (16x16).
        /// </summary>
        public static Bitmap SoMa_analog_out
        {
            get { return GetBitmap("SoMa_analog_out"); }
        }

        /// <summary>
        ///   Gets the device icon (16x16).
        /// </summary>
        public static Bitmap SoMa_device
        {
            get { return GetBitmap("SoMa_device"); }
        }

        /// <summary>
        ///   Gets the digital in icon (16x16).
        /// </summary>
        public static Bitmap SoMa_digital_in
        {
            get { return GetBitmap("SoMa_digital_in"); }
        }

        /// <summary>
        ///   Gets the digital out icon (16x16).
        /// </summary>
        public static Bitmap SoMa_digital_out
        {
            get { return GetBitmap("SoMa_digital_out"); }
        }

        /// <summary>
        ///   Gets the ethernet icon (16x16).
        /// </summary>
        public static Bitmap SoMa_ethernet
        {
            get { return GetBitmap("SoMa_ethernet"); }
        }

        /// <summary>
        ///   Gets the fast counter icon (16x16).
        /// </summary>
        public static Bitmap SoMa_fast_counter
        {
            get { return GetBitmap("SoMa_fast_counter"); }
        }

        /// <summary>
        ///   Gets the green icon (16x16).
        /// </summary>
        public static Bitmap SoMa_green
        {
            get { return GetBitmap("SoMa_green"); }
        }

        /// <summary>
        ///   Gets the io bus icon (16x16).
        /// </summary>
        public static Bitmap SoMa_io_bus
        {
            get { return GetBitmap("SoMa_io_bus"); }
        }

        /// <summary>
        ///   Gets the pulse gen icon (16x16).
        /// </summary>
        public static Bitmap SoMa_pulse_gen
        {
            get { return GetBitmap("SoMa_pulse_gen"); }
        }

        /// <summary>
        ///   Gets the serial icon (16x16).
        /// </summary>
        public static Bitmap SoMa_serial
        {
            get { return GetBitmap("SoMa_serial"); }
        }

        private static Bitmap GetBitmap(string name)
        {
            lock (_cache)
            {
                Bitmap bitmap;
                if (!_cache.TryGetValue(name, out bitmap))
                {
                    string data = ResourceManager.GetString(name, CultureInfo.InvariantCulture);
                    bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(data)));
                    _cache[name] = bitmap;
                }
                return bitmap;
            }
        }
    }
}
