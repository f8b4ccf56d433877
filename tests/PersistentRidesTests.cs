/*
 * Tests the checkbox that saves backups as rides, which appears only when TestGame.Start(true)
 * copies PersistentRides.dll into the game's scripts folder. Ride files are counted in
 * scripts/PersistentRides, and each backup's saved ini holds its ride path under AdditionalData.
 */
using System.IO;
using System.Linq;
using GTA;
using LemonUI.Menus;
using Xunit;

namespace LandeLor.Tests
{
    public class PersistentRidesTests
    {
        [Fact]
        public void CheckboxIsShownWithTheModAndItsStateHoldsAfterARestart()
        {
            TestGame.Start(false);
            // Without the dll the main menu stays empty.
            Assert.Empty(MorsMutualInsurance.mainMenu.Items);

            TestGame.Start(true);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot1.ini", "Garage/", 3, "");
            NativeCheckboxItem checkbox = (NativeCheckboxItem)MorsMutualInsurance.mainMenu.Items[0];
            Assert.Equal("Save As Persistant Ride", checkbox.Title);
            checkbox.Activate();
            // Restart sets SaveAsPersistantRide back to true, so reading false after it shows the
            // unchecked state was loaded from saved data.
            TestGame.Restart();

            Assert.False(((NativeCheckboxItem)MorsMutualInsurance.mainMenu.Items[0]).Checked);
            Assert.False(MorsMutualInsurance.SaveAsPersistantRide);
        }

        [Fact]
        public void BackupWhileCheckedIsSavedAsARideUntilRemoved()
        {
            TestGame.Start(true);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            TestGame.WriteSlot(2, "Zentorno", "LANDE 2");
            TestGame.WriteSlot(3, "Sultan", "UNCHECKD");
            Vehicle first = Host.Spawn("Garage/Slot1.ini");
            Vehicle second = Host.Spawn("Garage/Slot2.ini");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(first, 3, "");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(second, 3, "");
            // Both backups are taken while the box is checked, so each saved ini names a ride file
            // that exists.
            string[] rides = TestGame.SavedInis().Select(ini => ScriptSettings.Load(ini).GetValue("AdditionalData", "PersistantRidesSavePath", "")).ToArray();
            Assert.All(rides, ride => Assert.True(File.Exists(ride)));

            // Item 1 of a backup's submenu removes only that backup's ride file; its saved ini
            // stays.
            NativeItem removeRide = TestGame.Submenus()[0].Items[1];
            Assert.Equal("Remvoe Vehicle From Persistant Rides", removeRide.Title);
            removeRide.Activate();
            Assert.Single(Directory.GetFiles("scripts/PersistentRides"));
            // Dropping the second vehicle removes its ride file together with its backup.
            MorsMutualInsurance.RemoveFromMMIAndPersistantRides(second);
            Assert.Empty(Directory.GetFiles("scripts/PersistentRides"));

            ((NativeCheckboxItem)MorsMutualInsurance.mainMenu.Items[0]).Activate();
            // With the box now unchecked, this backup writes no ride file. The two saved inis are
            // the first backup, kept although its ride was removed, and this one.
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(Host.Spawn("Garage/Slot3.ini"), 3, "");
            Assert.Empty(Directory.GetFiles("scripts/PersistentRides"));
            Assert.Equal(2, TestGame.SavedInis().Length);
            // A backup taken while unchecked keeps a null ride path.
            Assert.Null(MorsMutualInsurance.SavedVehicles.Last().PersistantRidesSavePath);
        }
    }
}
