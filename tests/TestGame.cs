/*
 * Gives each test a fresh game session. It creates a new temporary folder as the working
 * directory, with the save and garage folders and, when asked, PersistentRides.dll, then resets
 * the mod's statics and starts its scripts. The working directory and those statics are shared by
 * the whole process, which is why the assembly attribute turns off parallel tests.
 */
using System;
using System.IO;
using System.Linq;
using GTA;
using LemonUI.Menus;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LandeLor.Tests
{
    // Each test plays in a game folder of its own, with the mod's scripts started by the example host
    static class TestGame
    {
        public static void Start(bool persistentRides)
        {
            // A new GUID on each call keeps files from earlier tests out of this one.
            string folder = Path.Combine(Path.GetTempPath(), "mmi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "scripts/LandeLor/SavedVehicles"));
            Directory.CreateDirectory(Path.Combine(folder, "Garage"));
            if (persistentRides)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentRides.dll"), Path.Combine(folder, "scripts/PersistentRides.dll"));
            // From here on, every relative path the mod and the tests use, such as
            // "Garage/Slot1.ini", resolves inside this folder.
            Environment.CurrentDirectory = folder;
            Restart();
        }
        // A new game session: the mod's statics are as the game loads them, and its scripts are created again
        public static void Restart()
        {
            MorsMutualInsurance.SavedVehicles.Clear();
            MorsMutualInsurance.UniqueIds.Clear();
            // True is the checkbox state the tests expect before any saved state is read.
            MorsMutualInsurance.SaveAsPersistantRide = true;
            MorsMutualInsurance.SetupContact = false;
            MorsMutualInsurance.ShouldUpdateGarageNow = 0;
            EntityFlickerEffect.VehicleFadeEffects.Clear();
            // Scripts from the previous session are dropped so they don't run alongside the new
            // ones.
            Host.Scripts.Clear();
            Host.Start(typeof(MorsMutualInsurance).Assembly);
        }
        public static void WriteSlot(int slot, string model, string plate)
        {
            // The hash comes from the Model, so it matches a vehicle spawned from the slot, and
            // the colours are always MetallicRed and MetallicWhite, which the tests assert.
            File.WriteAllText("Garage/Slot" + slot + ".ini", "[Configurations]\nVehicleName=" + model + "\nVehicleHash=" + new Model(model).Hash
                + "\nPrimaryColor=MetallicRed\nSecondaryColor=MetallicWhite\nPlanteNo=" + plate + "\n");
        }
        public static ScriptSettings Slot(int slot)
        {
            return ScriptSettings.Load("Garage/Slot" + slot + ".ini");
        }
        public static string[] SavedInis()
        {
            return Directory.GetFiles("scripts/LandeLor/SavedVehicles");
        }
        public static NativeMenu[] Submenus()
        {
            // Only submenu items are taken, so the checkbox in the main menu is left out.
            return MorsMutualInsurance.mainMenu.Items.OfType<NativeSubmenuItem>().Select(item => item.Menu).ToArray();
        }
    }
}
