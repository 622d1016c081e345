/*
 * Writes values under a test key in the current user's registry and checks which update aspects
 * LoadFromRegistry reports as on, first with no key and then with two values stored.
 */
using Autodesk.SMX.Core;
using Microsoft.Win32;
using Xunit;

namespace ZenviNia.Tests
{
    public class UpdateAspectSelectionTests
    {
        const string KeyPath = @"Software\Autodesk\Structural\SmxTestAspectSelection";

        [Fact]
        public void RegistryKeyTurnsOffOnlyAspectsStoredAsOtherThanOne()
        {
            // With false as its second argument, DeleteSubKeyTree does not throw when the key is
            // absent, so the test starts clean whatever an earlier run left behind.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            var none = UpdateAspectSelection.LoadFromRegistry();
            Assert.True(none.Sections && none.Loads && none.Supports && none.Levels);

            // The using block closes the key before LoadFromRegistry runs.
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                // Loads is stored as 0 and Levels as 1, so only Loads is expected off; aspects
                // with no stored value stay on.
                key.SetValue("Loads", 0);
                key.SetValue("Levels", 1);
            }
            try
            {
                var read = UpdateAspectSelection.LoadFromRegistry();
                Assert.True(read.Sections);
                Assert.False(read.Loads);
                Assert.True(read.Supports);
                Assert.True(read.Levels);
            }
            finally { Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false); }
        }
    }
}
