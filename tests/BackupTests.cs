/*
 * Tests backing up a garage vehicle, either by the spawned vehicle or by its slot ini path. A
 * backup writes one saved ini and one submenu and empties the slot, and a vehicle or model the mod
 * can't back up is left where it was. Each test starts in a fresh game folder of its own.
 */
using System.Linq;
using GTA;
using HKHModHelperNew;
using Xunit;

namespace LandeLor.Tests
{
    public class BackupTests
    {
        [Fact]
        public void VehicleIsCopiedToMMIAndItsSlotEmptied()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            Vehicle vehicle = Host.Spawn("Garage/Slot1.ini");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(vehicle, 3, "");
            // No garage slot holds this one: it is not backed up
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage(new Vehicle(new Model(VehicleHash.Sultan)), 3, "");

            // Assert.Single shows the Sultan call wrote nothing: the only saved ini is the
            // Adder's.
            ScriptSettings saved = ScriptSettings.Load(Assert.Single(TestGame.SavedInis()));
            Assert.Equal(vehicle.Model.Hash, saved.GetValue("Configurations", "VehicleHash", 0));
            Assert.Equal("HKH 001", saved.GetValue("Configurations", "PlanteNo", ""));
            Assert.Equal("Garage/Slot1.ini", saved.GetValue("AdditionalData", "OriginalIniPath", ""));
            Assert.Equal("Garage/", saved.GetValue("AdditionalData", "OriginalGaragePath", ""));
            Assert.Equal(3, saved.GetValue("AdditionalData", "OriginalGarageSize", 0));
            // A CheckCar result of the string "null" is what these tests read as an empty slot.
            Assert.True(new SaveCar().CheckCar("Garage/Slot1.ini") == "null");
            // The first five description lines come from the slot written above: the colours are
            // the fixed ones TestGame.WriteSlot writes, and the plate is the one it was given.
            Assert.StartsWith("Model: Adder\nHash: -1216765807\nPrimary Color: MetallicRed\nSecondary Color: MetallicWhite\nLicense Plate: HKH 001\n",
                Assert.Single(TestGame.Submenus()).Description);
        }

        [Fact]
        public void SlotInisAreBackedUpUnderTwoIdsThatSurviveARestart()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "Adder", "HKH 001");
            TestGame.WriteSlot(2, "Zentorno", "LANDE 2");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot1.ini", "Garage/", 3, "");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot2.ini", "Garage/", 3, "");
            // Restart clears the mod's statics, so the ids and submenus checked below are rebuilt
            // from the saved files alone.
            TestGame.Restart();

            Assert.Equal(2, TestGame.SavedInis().Length);
            Assert.Equal(2, MorsMutualInsurance.UniqueIds.Distinct().Count());
            Assert.Equal(new[] { "HKH 001", "LANDE 2" }, TestGame.Submenus().Select(menu => menu.Description.Split('\n')[4]).OrderBy(plate => plate)
                .Select(plate => plate.Replace("License Plate: ", "")));
            Assert.True(new SaveCar().CheckCar("Garage/Slot2.ini") == "null");
        }

        [Fact]
        public void AVehicleWhoseModelFailsToLoadStaysInItsSlot()
        {
            TestGame.Start(false);
            TestGame.WriteSlot(1, "AddonCar", "ADDON 1");
            MorsMutualInsurance.SaveVehicleToMMIAndRemoveFromGarage_String("Garage/Slot1.ini", "Garage/", 3, "");

            // The slot still names its model, so nothing was taken out of it.
            Assert.Equal("AddonCar", TestGame.Slot(1).GetValue("Configurations", "VehicleName", ""));
            Assert.Empty(TestGame.SavedInis());
            Assert.Empty(TestGame.Submenus());
        }
    }
}
