/*
 * Holds the program's shared images and hands out resized copies of any image. The images are
 * decoded once from embedded resources when the type is first used. GetBitmap looks in a table for
 * that image, keyed by the size text. On a miss it draws and stores a new bitmap, and later
 * callers asking for the same image and size get that same Bitmap instance. ClearImageCache
 * disposes every stored bitmap and empties the tables, so no bitmap obtained earlier may be used
 * after it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sumo.Support.Logging;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Sumo.Support.DataManipulation
{
    internal static class ImageCache
    {
        /// <summary>
        /// Each stream-backed image is decoded from the resource bytes, while the last four images
        /// take the resource object directly.
        /// </summary>
        public static readonly Image LongLogo = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.sumolonglogoppt));
        public static readonly Image Excel = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.excel));
        public static readonly Image SumoConstruction = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.sumocontruction));
        public static readonly Image SumoOpen = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.sumoopen));
        public static readonly Image SumoIcon = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.Icon_SUMO));
        public static readonly Image Start_Cold = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.start_cold));
        public static readonly Image Start_Hot = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.start_hot));
        public static readonly Image Pause = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.pause));
        public static readonly Image SteadyState = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.steady));
        public static readonly Image Sum = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.sum));
        public static readonly Image Ratio = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.ratio));
        public static readonly Image SRT = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.brownclock));
        public static readonly Image FlowDep = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.dependence));
        public static readonly Image Plantwide = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.plantwide));
        public static readonly Image Table = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.table1));
        public static readonly Image TimeChart = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.timechart));
        public static readonly Image BarChart = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.barchart));
        public static readonly Image PieChart = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.piechart));
        public static readonly Image Sankey = Image.FromStream(new MemoryStream(Sumo.Properties.Resources.sankey));
        public static readonly Image DynamicInputMark = Properties.Resources.DynamicInputMark;
        public static readonly Image DynamicInputMark_disabled = Properties.Resources.DynamicInputMark_disable;
        public static readonly Image LocalModelMark = Properties.Resources.LocalModelMark;
        public static readonly Image ManualMark = Properties.Resources.ManualMark;

        /// <summary>
        /// Returned when resizing throws, so callers still get a drawable bitmap. It is shared and
        /// is never stored in the cache.
        /// </summary>
        private static readonly Bitmap Empty = new Bitmap(1, 1);
        /// <summary>
        /// The outer key is the source Image, compared by reference. The inner key is the clamped
        /// size text, such as "16x16".
        /// </summary>
        private static Dictionary<Image, Dictionary<String, Bitmap>> _imageCache = new Dictionary<Image, Dictionary<string, Bitmap>>();        

        public static Bitmap GetBitmap(string identifier, Image im, int width, int height)
        {
            try
            {
                if (!_imageCache.ContainsKey(im))
                    _imageCache[im] = new Dictionary<string, Bitmap>();
                // Sizes below 2 are raised to 2 before the key is built, so a request for 0x5 and
                // one for 2x5 share the entry "2x5".
                if (width < 2) width = 2;
                if (height < 2) height = 2;
                string id = String.Format("{0}x{1}", width, height);
                if (_imageCache[im].ContainsKey(id))
                    return _imageCache[im][id];
                // The bitmap is one pixel larger each way than the area the image is drawn into,
                // which leaves a transparent last row and column. A 16x16 request yields a 17x17
                // bitmap.
                Bitmap result = new Bitmap(width + 1, height + 1);
                Graphics gr = Graphics.FromImage(result);
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                gr.DrawImage(im, 0, 0, width, height);
                gr.Dispose();
                // Every caller shares this instance and must not dispose it; ClearImageCache does
                // that.
                _imageCache[im][id] = result;
                return result;
            }
            catch (Exception ex)
            {
                // The identifier is used only in this message and plays no part in the cache key.
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "GetBitmap '{2}': {0}x{1}", width, height, identifier);
                SumoLogger.LogException(ex);
                return Empty;
            }
        }

        public static void ClearImageCache()
        {
            foreach (KeyValuePair<Image, Dictionary<String, Bitmap>> kvdic in _imageCache)
                foreach (KeyValuePair<String, Bitmap> kvbm in kvdic.Value)
                    kvbm.Value.Dispose();
            _imageCache.Clear();
        }

    }
}
