/*
 * Outcomes of license handling: close, or run as demo, full or viewer.
 */
namespace Sumo.GUI.Main
{
    enum LicenseResult { Close, Demo, Full, Viewer }
}
