// Stand-in for Persistent Rides, the maker's other mod, which can't be had; written from how
// Mors Mutual Insurance calls it by reflection. A ride is saved as a file of its own under
// scripts/PersistentRides/ and removed again by that file or by the vehicle it holds.
using System;
using System.IO;
using GTA;
using GTA.UI;

namespace PersistantRides
{
    public static class Class1
    {
        const string SaveFolder = "scripts/PersistentRides/";

        public static string SaveVehicleToPersistantRides(Vehicle vehicle)
        {
            Directory.CreateDirectory(SaveFolder);
            string savePath = SaveFolder + "Ride_" + Guid.NewGuid().ToString("N") + ".ini";
            ScriptSettings ride = ScriptSettings.Load(savePath);
            ride.SetValue("Vehicle", "Model", vehicle.Model.Hash);
            ride.SetValue("Vehicle", "PrimaryColor", vehicle.Mods.PrimaryColor);
            ride.SetValue("Vehicle", "SecondaryColor", vehicle.Mods.SecondaryColor);
            ride.SetValue("Vehicle", "LicensePlate", vehicle.Mods.LicensePlate);
            ride.Save();
            return savePath;
        }
        public static void RemoveVehicleFromPersistantRides(Vehicle vehicle, bool notify)
        {
            foreach (string savePath in Directory.Exists(SaveFolder) ? Directory.GetFiles(SaveFolder, "*.ini") : new string[0])
            {
                ScriptSettings ride = ScriptSettings.Load(savePath);
                if (ride.GetValue("Vehicle", "Model", 0) == vehicle.Model.Hash && ride.GetValue("Vehicle", "LicensePlate", "") == vehicle.Mods.LicensePlate)
                    RemoveVehicleFromPersistantRidesSavePath(savePath, notify);
            }
        }
        public static void RemoveVehicleFromPersistantRidesSavePath(string savePath, bool notify)
        {
            File.Delete(savePath);
            if (notify)
                Notification.Show("Persistant Rides: removed " + savePath);
        }
    }
}
