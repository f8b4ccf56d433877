/*
 * Tests the two items of a backup's submenu, restore at index 0 and remove at index 1, and
 * dropping a backup by its vehicle. Restoring writes the vehicle back into a garage slot and
 * deletes the saved ini and the submenu, unless the model fails to load. Removing discards the
 * backup and leaves the garage alone.
 */
using GTA;
using HKHModHelperNew;
using Xunit;

namespace LandeLor.Tests
{
    public class RestoreTests
    {
        [Fact]
        public void RestoreReturnsTheVehicleToItsEmptySlot()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            Vehicle vehicle = Host.Spawn("Garage/Slot1.ini");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(vehicle, 3, "");
            Assert.Equal("Restore Vehicle To Garage", TestGame.Submenus()[0].Items[0].Title);
            TestGame.Submenus()[0].Items[0].Activate();

            Assert.Equal("Adder", TestGame.Slot(1).GetValue("Configurations", "VehicleName", ""));
            Assert.Equal(vehicle.Model.Hash, TestGame.Slot(1).GetValue("Configurations", "VehicleHash", 0));
            // MetallicBlack is the fallback, so a missing key makes the test fail rather than
            // pass.
            Assert.Equal(VehicleColor.MetallicWhite, TestGame.Slot(1).GetValue("Configurations", "SecondaryColor", VehicleColor.MetallicBlack));
            Assert.Equal("HKH 001", TestGame.Slot(1).GetValue("Configurations", "PlanteNo", ""));
            Assert.Empty(TestGame.SavedInis());
            Assert.Empty(TestGame.Submenus());
            // Restore leaves the garage-update value at 1, while remove leaves it at 0 in the test
            // below.
            Assert.Equal(1, MorsMutualInsurance.GetShouldUpdateGarageNow());
            Host.Wait(1000);
            // After a second of host time, the vehicle the backup was taken from no longer exists.
            Assert.False(vehicle.Exists());
        }

        [Fact]
        public void RestoreAfterARestartGoesToTheFirstEmptySlotWhenItsOwnIsTaken()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot1.ini", "Garage/", 3, "");
            TestGame.WriteSlot(1, "Sultan", "TAKEN 1");
            TestGame.WriteSlot(2, "Banshee", "TAKEN 2");
            // Slots 1 and 2 are refilled before the restart, and size 3 was stored with the
            // backup, so the first empty slot left is 3.
            TestGame.Restart();
            TestGame.Submenus()[0].Items[0].Activate();

            Assert.Equal("TAKEN 1", TestGame.Slot(1).GetValue("Configurations", "PlanteNo", ""));
            Assert.Equal("TAKEN 2", TestGame.Slot(2).GetValue("Configurations", "PlanteNo", ""));
            Assert.Equal("Adder", TestGame.Slot(3).GetValue("Configurations", "VehicleName", ""));
            Assert.Equal("HKH 001", TestGame.Slot(3).GetValue("Configurations", "PlanteNo", ""));
            Assert.Empty(TestGame.SavedInis());
        }

        [Fact]
        public void ABackupWhoseModelFailsToLoadIsKept()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot1.ini", "Garage/", 3, "");
            ScriptSettings saved = ScriptSettings.Load(TestGame.SavedInis()[0]);
            // The stored hash is overwritten so that restore fails to load the model. The backup,
            // its submenu and the empty slot must all stay as they were.
            saved.SetValue("Configurations", "VehicleHash", 12345);
            saved.Save();
            TestGame.Submenus()[0].Items[0].Activate();

            Assert.Equal(12345, ScriptSettings.Load(Assert.Single(TestGame.SavedInis())).GetValue("Configurations", "VehicleHash", 0));
            Assert.Single(TestGame.Submenus());
            Assert.True(new SaveCar().CheckCar("Garage/Slot1.ini") == "null");
        }

        [Fact]
        public void RemoveDeletesTheBackupAndLeavesTheGarage()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot1.ini", "Garage/", 3, "");
            Assert.Equal("Remove Vehicle", TestGame.Submenus()[0].Items[1].Title);
            TestGame.Submenus()[0].Items[1].Activate();

            Assert.Empty(TestGame.SavedInis());
            Assert.Empty(TestGame.Submenus());
            Assert.True(new SaveCar().CheckCar("Garage/Slot1.ini") == "null");
            Assert.Equal(0, MorsMutualInsurance.GetShouldUpdateGarageNow());
        }

        [Fact]
        public void DropRemovesOnlyTheEntryThatHoldsTheVehicle()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            // Both slots hold the same model with different plates, so a match on the model alone
            // would pick the wrong entry.
            TestGame.WriteSlot(2, "Adder", "HKH 002");
            Vehicle backedUp = Host.Spawn("Garage/Slot1.ini");
            Vehicle other = Host.Spawn("Garage/Slot2.ini");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(backedUp, 3, "");

            // Dropping the vehicle that was never backed up leaves the one saved ini and its
            // submenu in place.
            MorsMutualInsurance.RemoveFromMMIAndPersistantRides(other);
            Assert.Single(TestGame.SavedInis());
            Assert.Single(TestGame.Submenus());
            MorsMutualInsurance.RemoveFromMMIAndPersistantRides(backedUp);
            Assert.Empty(TestGame.SavedInis());
            Assert.Empty(TestGame.Submenus());
        }
    }
}
