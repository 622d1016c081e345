/*
 * Switches for individual validation checks; every check is enabled unless a caller sets its flag
 * to false.
 */
namespace Autodesk.SMX.Tools.Validation
{
    public class ValidatorSettings
    {
        public bool CheckSections = true;
        public bool CheckRSANotSupportedSections = true;
        public bool CheckSupports = true;
        public bool CheckOverlappingBars = true;
        public bool CheckAreaLoadBoundary = true;
        public bool CheckAreaPanels = true;
    }
}
