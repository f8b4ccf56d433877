/*
 * Reads and writes one garage slot ini through ScriptSettings, and keeps a static map, shared by
 * all instances, from each vehicle that Load dressed to the ini it came from. An instance must
 * call LoadIniFile first, because that sets Config and IniPath, which Load, SaveWithoutDelete and
 * RemoveVehicleFromFile all use. The static helpers look a vehicle up in that map.
 * RemoveVehicleAndSaveToMMI then empties that slot through a fresh instance by writing VehicleName
 * "null" and VehicleHash 0.
 */
using System.Collections.Generic;
using System.IO;
using GTA;

namespace HKHModHelperNew
{
    // A garage slot ini: [Configurations] VehicleName, VehicleHash, PrimaryColor, SecondaryColor, PlanteNo
    public class SaveCar
    {
        // The slot ini that each loaded vehicle came from
        static readonly Dictionary<Vehicle, string> VehicleInis = new Dictionary<Vehicle, string>();
        /// <summary>
        /// Null until LoadIniFile runs.
        /// </summary>
        public ScriptSettings Config;
        string IniPath;
        /// <summary>
        /// Set to 0 when the ini has no VehicleHash or when that value does not read as an int.
        /// </summary>
        public int VehicleHash;

        public void LoadIniFile(string iniName)
        {
            IniPath = iniName;
            Config = ScriptSettings.Load(iniName);
            VehicleHash = Config.GetValue<int>("Configurations", "VehicleHash", 0);
        }
        // An empty slot holds the model "null", or none at all
        public Model CheckCar(string iniName)
        {
            return new Model(ScriptSettings.Load(iniName).GetValue<string>("Configurations", "VehicleName", "null"));
        }
        public void Load(Vehicle vehicle)
        {
            // Each read falls back to the vehicle's current value, so a slot without colours or a
            // plate leaves the vehicle as it was created.
            vehicle.Mods.PrimaryColor = Config.GetValue<VehicleColor>("Configurations", "PrimaryColor", vehicle.Mods.PrimaryColor);
            vehicle.Mods.SecondaryColor = Config.GetValue<VehicleColor>("Configurations", "SecondaryColor", vehicle.Mods.SecondaryColor);
            vehicle.Mods.LicensePlate = Config.GetValue<string>("Configurations", "PlanteNo", vehicle.Mods.LicensePlate);
            // A vehicle loaded twice keeps the later ini; nothing in this class removes an entry.
            VehicleInis[vehicle] = IniPath;
        }
        public void SaveWithoutDelete(Vehicle vehicle)
        {
            // Writes back into the same file that LoadIniFile read; Save rewrites the whole file.
            Config.SetValue<string>("Configurations", "VehicleName", vehicle.DisplayName);
            Config.SetValue<int>("Configurations", "VehicleHash", vehicle.Model.Hash);
            Config.SetValue<VehicleColor>("Configurations", "PrimaryColor", vehicle.Mods.PrimaryColor);
            Config.SetValue<VehicleColor>("Configurations", "SecondaryColor", vehicle.Mods.SecondaryColor);
            Config.SetValue<string>("Configurations", "PlanteNo", vehicle.Mods.LicensePlate);
            Config.Save();
        }
        public void RemoveVehicleFromFile()
        {
            // Writes the same "null" that CheckCar returns for a missing name, so an emptied slot
            // and an unnamed one read alike; colours and plate stay in the file.
            Config.SetValue<string>("Configurations", "VehicleName", "null");
            Config.SetValue<int>("Configurations", "VehicleHash", 0);
            Config.Save();
        }
        public bool DoVehiclesMatch(string iniName, Vehicle vehicle)
        {
            ScriptSettings Saved = ScriptSettings.Load(iniName);
            // Both the model hash and the plate must match; a missing hash reads as 0 and a
            // missing plate as "".
            return Saved.GetValue<int>("Configurations", "VehicleHash", 0) == vehicle.Model.Hash
                && Saved.GetValue<string>("Configurations", "PlanteNo", "") == vehicle.Mods.LicensePlate;
        }
        public static string GetSavedVehicleIniFromVehicle(Vehicle vehicle)
        {
            // Gives "" for any vehicle that Load never dressed.
            return VehicleInis.TryGetValue(vehicle, out string iniName) ? iniName : "";
        }
        public static string GetSavedVehicleGarageIniFromVehicle(Vehicle vehicle)
        {
            string iniName = GetSavedVehicleIniFromVehicle(vehicle);
            // Returns the slot's folder with a trailing separator, so "garage/slot1.ini" gives
            // "garage/" (a backslash on Windows), while a bare "slot1.ini" gives the separator
            // alone.
            return iniName == "" ? "" : Path.GetDirectoryName(iniName) + Path.DirectorySeparatorChar;
        }
        public static void RemoveVehicleAndSaveToMMI(Vehicle vehicle)
        {
            RemoveVehicleAndSaveToMMI_String(GetSavedVehicleIniFromVehicle(vehicle));
        }
        public static void RemoveVehicleAndSaveToMMI_String(string iniName)
        {
            // A fresh instance leaves the caller's Config untouched, and it clears only the name
            // and hash of this slot.
            SaveCar Slot = new SaveCar();
            Slot.LoadIniFile(iniName);
            Slot.RemoveVehicleFromFile();
        }
    }
}
