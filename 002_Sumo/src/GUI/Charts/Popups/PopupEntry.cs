/*
 * Holds one row that Popup.Paint has drawn: its label, displayed value and unit, vertical extent,
 * variable name and decimals.
 */
namespace Sumo.GUI.Charts.Popups {
    internal class PopupEntry
    {
        public string Name { get; set; }

        public string FullValue { get; set; }

        public string Unit { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }

        public string SumoName { get; set; }

        public int Decimals { get; set; }
    }
}
