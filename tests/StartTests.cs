/*
 * Tests what the mod shows when its scripts start: a saved vehicle ini found on disk becomes a
 * submenu, and calling the phone contact opens the main menu only after a delay.
 */
using System.IO;
using LemonUI.Menus;
using Xunit;

namespace LandeLor.Tests
{
    public class StartTests
    {
        [Fact]
        public void SavedVehicleIniBecomesASubmenu()
        {
            TestGame.Start(false);
            // The ini is written by hand after Start and then loaded by Restart; its UniqueID of
            // 42 sets the subtitle.
            File.WriteAllText("scripts/LandeLor/SavedVehicles/MMISavedVehicle_42.ini", "[Configurations]\nVehicleName=Adder\nVehicleHash=-1216765807\n"
                + "PrimaryColor=MetallicRed\nSecondaryColor=MetallicWhite\nPlanteNo=HKH 001\n[AdditionalData]\nUniqueID=42\n"
                + "OriginalIniPath=Garage/Slot1.ini\nOriginalGaragePath=Garage/\nOriginalGarageSize=3\n");
            TestGame.Restart();

            NativeMenu menu = Assert.Single(TestGame.Submenus());
            Assert.Equal("MMI Vehicle #42", menu.Subtitle);
            // The creation date isn't known in advance, so only the text before and after it is
            // checked.
            Assert.StartsWith("Model: Adder\nHash: -1216765807\nPrimary Color: MetallicRed\nSecondary Color: MetallicWhite\nLicense Plate: HKH 001\nCreation Date: ", menu.Description);
            Assert.EndsWith("Original Ini: \nGarage/Slot1.ini", menu.Description);
        }

        [Fact]
        public void CallingTheContactOpensTheMenuOnceDialTimeoutHasPassed()
        {
            TestGame.Start(false);
            MorsMutualInsurance.ifruit.Call("Mors Mutual Insurance (HKH)");
            // At 2990 ms the menu must still be closed and at 3000 ms it must be open, so it opens
            // within that last 10 ms.
            Host.Wait(2990);
            Assert.Null(Host.OpenMenu());
            Assert.True(MorsMutualInsurance.ifruit.IsOpen);

            Host.Wait(10);
            Assert.Same(MorsMutualInsurance.mainMenu, Host.OpenMenu());
            Assert.Empty(MorsMutualInsurance.mainMenu.Items);
            Assert.False(MorsMutualInsurance.ifruit.IsOpen);
        }
    }
}
