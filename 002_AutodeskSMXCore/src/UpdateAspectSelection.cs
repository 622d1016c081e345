/*
 * Holds four on/off flags that choose which model aspects an update covers, and reads them from a
 * current-user registry key, with every flag defaulting to true.
 */
using Microsoft.Win32;

namespace Autodesk.SMX.Core
{
    public class UpdateAspectSelection
    {
        public bool Sections { get; set; }
        public bool Loads { get; set; }
        public bool Supports { get; set; }
        public bool Levels { get; set; }

        /// <summary>
        /// Every aspect starts enabled, so callers get all four when the registry key is missing.
        /// </summary>
        public UpdateAspectSelection()
        {
            Sections = true;
            Loads = true;
            Supports = true;
            Levels = true;
        }

        public static UpdateAspectSelection LoadFromRegistry()
        {
            var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Autodesk\Structural\SmxTestAspectSelection");
            if (registryKey != null)
            {
                // Each flag is true only when its value equals 1, and an absent value falls back
                // to 1, so a stored 0 or 2 disables that aspect.
                return new UpdateAspectSelection()
                {
                    Sections = ((int?)registryKey.GetValue("Sections", 1) ?? 1) == 1,
                    Loads = ((int?)registryKey.GetValue("Loads", 1) ?? 1) == 1,
                    Supports = ((int?)registryKey.GetValue("Supports", 1) ?? 1) == 1,
                    Levels = ((int?)registryKey.GetValue("Levels", 1) ?? 1) == 1,
                };
                
            }
            return new UpdateAspectSelection();
        }
    }
}
