/*
 * Backs up vehicles taken out of garage slot ini files into a folder of ini copies, lists them in
 * a LemonUI menu opened from a phone contact, and can copy them back to their garage. The
 * constructor loads settings, builds the main menu and reads every ini in the SavedVehicles folder
 * into SavedVehicles, giving each one a submenu. The first tick registers the phone contact, and
 * answering it shows the menu. Saving and restoring both go through DuplicateVehicleIni, which
 * moves data between ini files by spawning a temporary vehicle, and through the shared SaveCar
 * instance SC, whose loaded file decides what its calls read and write. Removing an entry deletes
 * its ini and rebuilds the whole main menu from SavedVehicles, while EntityFlickerEffect flickers
 * queued entities three times before deleting them or leaving them at a final opacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.UI;
using System.Drawing;
using iFruitAddon2;
using System.IO;
using System.Reflection;
using GTA.Native;
using static HKHModHelperNew.SaveCar;
using LemonUI;
using HKHModHelperNew;
using LemonUI.Menus;
using LemonUI.Elements;

namespace LandeLor
{
    public class MorsMutualInsurance : Script
    {
        #region Variables And Lists
        /// <summary>
        /// One backed-up vehicle: where it came from (its garage slot ini, garage folder and slot
        /// count), where its copy lives (NewIniPath) and the details shown in its submenu. SavedVeh
        /// is set only when the entry was made from a live vehicle, and Menu only once
        /// AddMMIVehicleTomenu has built its submenu.
        /// </summary>
        public class MMIVehicle
        {
            public Vehicle SavedVeh      {   get;        set;    }
            public NativeMenu Menu     {   get;    set;    }
            public int UniqueID     {   get;    set;    }
            public string OriginalIniPath     {   get;    set;    }
            public string OriginalGaragePath     {   get;    set;    }
            /// <summary>
            /// Path returned by the reflected Persistent Rides save call; it stays null or empty
            /// when no such save was made, and then the submenu offers no Persistent Rides removal
            /// item.
            /// </summary>
            public string PersistantRidesSavePath     {   get;    set;    }
            public int OriginalGarageSize    {   get;    set;    }
            public string NewIniPath     {   get;    set;    }
            public VehicleColor PrimaryColor    {   get;    set;    }
            public VehicleColor SecondaryColor      {   get;    set;    }
            public string VehName   {   get;    set;    }
            public int VehHash     {   get;    set;    }
            public string LicensePlateText     {   get;    set;    }
        }
        /// <summary>
        /// Shared banner for every menu built through the one-argument SetBanner; CreateBanner
        /// replaces it with an opaque black, zero-sized rectangle before any menu uses it.
        /// </summary>
        public static ScaledRectangle RectangleGUI = new ScaledRectangle(Point.Empty, new Size(0, 0));
        public static List<NativeMenu> GLemonUIMenusNativeMenus = new List<NativeMenu>();
        public static bool SaveAsPersistantRide = true;
        /// <summary>
        /// IDs already taken by saved entries, filled from disk in ReadAllInis and on each new
        /// save, so GetUniqueID skips them and the MMISavedVehicle_&lt;id&gt;.ini names stay
        /// distinct.
        /// </summary>
        public static List<int> UniqueIds = new List<int>();
        /// <summary>
        /// Single SaveCar helper used for all garage ini work; its calls act on whichever file was
        /// last passed to its LoadIniFile, so the order of LoadIniFile calls in the methods below
        /// matters.
        /// </summary>
        public static HKHModHelperNew.SaveCar SC = new HKHModHelperNew.SaveCar();
        /// <summary>
        /// In-memory list that mirrors the ini files in scripts/LandeLor/SavedVehicles/; the main
        /// menu is rebuilt from it after every removal.
        /// </summary>
        public static List<MMIVehicle> SavedVehicles = new List<MMIVehicle>();
        public static LemonUI.ObjectPool modLemonUIObjectPool;
        public static NativeMenu mainMenu;
        public static CustomiFruit ifruit;
        /// <summary>
        /// Set on the first tick once the phone contact exists, so the contact is added only once.
        /// </summary>
        public static bool SetupContact = false;

        /// <summary>
        /// Vehicle spawned by DuplicateVehicleIni to carry data between ini files; any earlier one
        /// is deleted before a new one is made.
        /// </summary>
        public static Vehicle TempVehicle;
        /// <summary>
        /// Raised to 1 by SaveMMIVehicleBackToGarage and exposed through the getter and setter
        /// below; nothing in this class sets it back to 0.
        /// </summary>
        public static int ShouldUpdateGarageNow = 0;
        #endregion
        /// <summary>
        /// Handler for the phone contact being answered: shows the main menu if it has been built,
        /// then closes the phone.
        /// </summary>
        public static void loadMenu(iFruitContact contact)
        {
            if (mainMenu!=null)
                mainMenu.Visible = true;
            ifruit.Close();
        }
        /// <summary>
        /// Gives the menu a 512 by 128 texture banner from a streamed texture dictionary instead of
        /// the shared rectangle.
        /// </summary>
        public static void SetBanner(NativeMenu menu, int unk)
        {
            menu.Banner = new ScaledTexture(System.Drawing.PointF.Empty, new System.Drawing.SizeF(512, 128), "thumbnail_prixluxuryrealestate_com", "thumbnail_prixluxuryrealestate_com");
        }
        public static void SetBanner(NativeMenu menu)
        {
            menu.Banner = RectangleGUI;
        }
        public static void CreateBanner()
        {
            RectangleGUI = new ScaledRectangle(new PointF(0, 0), new SizeF(0, 0));
            RectangleGUI.Color = System.Drawing.Color.FromArgb(255,0, 0, 0);
        }
        #region INI File Data
        /// <summary>
        /// Settings for the file last passed to LoadIniFile; it is reused for Main.ini and for each
        /// saved vehicle ini, so it must be reloaded before writing to a particular file.
        /// </summary>
        public static ScriptSettings Config;
        /// <summary>
        /// Loads an ini into Config and refreshes SaveAsPersistantRide from it, keeping the current
        /// value when the key is absent; this happens even when the file is a saved vehicle ini. A
        /// failed load only shows a notification and leaves Config at its previous value.
        /// </summary>
        public static void LoadIniFile(string iniName)
        {
            try
            {
                Config = ScriptSettings.Load(iniName);
                SaveAsPersistantRide = Config.GetValue<bool>("PersistantRides_Intergration", "SaveAsPersistantRide", SaveAsPersistantRide);
            }
            catch (Exception)
            {
                Notification.Show("~r~Error~w~: Config.ini Failed To Load.");
            }
        }
        #endregion
        #region Main Constructor
        /// <summary>
        /// Order matters: the banner rectangle must exist before SetBanner, and mainMenu and the
        /// pool must exist before the checkbox and the saved-vehicle submenus are added to them.
        /// </summary>
        public MorsMutualInsurance()
        {
            LoadIniFile("scripts//LandeLor//Main.ini");
            CreateBanner();
            modLemonUIObjectPool = new LemonUI.ObjectPool();
            mainMenu = new NativeMenu("", "Select an option.");
            modLemonUIObjectPool.Add(mainMenu);
            mainMenu.NoItemsText = "No Saved Vehicles";
            SetBanner(mainMenu);
            Tick += onTick;
            Aborted += onShutdown;
            AddPersistantRidesOption();
            // The SavedVehicles folder must exist at this point, because Directory.GetFiles throws
            // when it does not.
            ReadAllInis();
        }
        /// <summary>
        /// Adds the persistence toggle as the first item, and only when PersistentRides.dll is
        /// present; it is added again each time the main menu is rebuilt after a removal.
        /// </summary>
        public static void AddPersistantRidesOption()
        {
            if (File.Exists("scripts//PersistentRides.dll"))
            {
                NativeCheckboxItem Item = new NativeCheckboxItem("Save As Persistant Ride", SaveAsPersistantRide);
                mainMenu.Add(Item);
                Item.Description = "When a vehicle is removed from a garage and backed up to MMI, it will also be saved as Persistant Ride (Using Persistant Rides Mod)";
                Item.CheckboxChanged += (sender, item) =>
                {
                    // Main.ini is reloaded first because Config may still point at the last saved
                    // vehicle ini read or written, and this setting belongs in Main.ini.
                    LoadIniFile("scripts//LandeLor//Main.ini");
                    SaveAsPersistantRide = Item.Checked;
                    Config.SetValue<bool>("PersistantRides_Intergration", "SaveAsPersistantRide", SaveAsPersistantRide);
                    Config.Save();
                };
            }
        }
        /// <summary>
        /// Draws random IDs from the game's random range until one is not in UniqueIds, yielding
        /// for 1 ms between tries. It does not reserve the ID, so callers add it to UniqueIds
        /// themselves. Because it calls Script.Wait, it must run on the script's thread.
        /// </summary>
        public static int GetUniqueID()
        {
            int UID = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 999999);
            while (UniqueIds.Contains(UID))
            {
                Script.Wait(1);
                UID = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 999999);
            }
            return UID;
        }
        /// <summary>
        /// Loads PersistentRides.dll by reflection and calls its static
        /// SaveVehicleToPersistantRides with the vehicle, returning the path it gives back; returns
        /// an empty string when the DLL is absent.
        /// </summary>
        public static string SaveVehicleToPersistantRides(Vehicle V)
        {
            string SavePath = "";
            if (File.Exists("scripts//PersistentRides.dll"))
            {
                Assembly PersistentRides = Assembly.LoadFrom("scripts/PersistentRides.dll");

                Type PersistantRidesClass = PersistentRides.GetType("PersistantRides.Class1");
                MethodInfo SaveMethod = PersistantRidesClass.GetMethod("SaveVehicleToPersistantRides");

                object[] Arguments = { V };
                SavePath = (string)SaveMethod.Invoke(null, Arguments);
            }
            return SavePath;
        }
        /// <summary>
        /// Same reflection route, calling the static remover with the vehicle and false as its
        /// second argument.
        /// </summary>
        public static void RemoveVehicleFromPersistantRides(Vehicle V)
        {
            if (File.Exists("scripts//PersistentRides.dll"))
            {
                Assembly PersistentRides = Assembly.LoadFrom("scripts/PersistentRides.dll");

                Type PersistantRidesClass = PersistentRides.GetType("PersistantRides.Class1");
                MethodInfo RemoveMethod = PersistantRidesClass.GetMethod("RemoveVehicleFromPersistantRides");

                object[] Arguments = { V, false };
                RemoveMethod.Invoke(null, Arguments);
            }
        }
        /// <summary>
        /// Removes by save path instead of by vehicle, passing true as the second argument to the
        /// static method found by reflection.
        /// </summary>
        public static void RemoveVehicleFromPersistantRidesString(string SavePath)
        {
            if (File.Exists("scripts//PersistentRides.dll"))
            {
                Assembly PersistentRides = Assembly.LoadFrom("scripts/PersistentRides.dll");

                Type PersistantRidesClass = PersistentRides.GetType("PersistantRides.Class1");
                MethodInfo RemoveMethod = PersistantRidesClass.GetMethod("RemoveVehicleFromPersistantRidesSavePath");

                object[] Arguments = { SavePath, true };
                RemoveMethod.Invoke(null, Arguments);
            }
        }
        /// <summary>
        /// Requests the model and, when it is in the game files and valid, waits in 50 ms steps
        /// until it is loaded. Otherwise it releases the request and still returns the model, so
        /// callers must check IsLoaded or IsValid themselves.
        /// </summary>
        public Model RequestModel(string Name)
        {
            Model model = new Model(Name);
            model.Request(250);
            if (model.IsInCdImage && model.IsValid)
            {
                while (!model.IsLoaded)
                {
                    Script.Wait(50);
                }
                return model;
            }
            else
            {
                model.MarkAsNoLongerNeeded();
                return model;
            }
        }
        /// <summary>
        /// Same as the string overload, but builds the model from a hash.
        /// </summary>
        public Model RequestModel(int Name)
        {
            Model model = new Model(Name);
            model.Request(250);
            if (model.IsInCdImage && model.IsValid)
            {
                while (!model.IsLoaded)
                {
                    Script.Wait(50);
                }
                return model;
            }
            else
            {
                model.MarkAsNoLongerNeeded();
                return model;
            }
        }
        /// <summary>
        /// Copies a saved vehicle from one ini to another. It spawns the vehicle at the world
        /// origin from OldPath with SC.Load, calls SC.RemoveVehicleFromFile while SC still has
        /// OldPath loaded, then switches SC to NewPath, saves, and deletes the temporary vehicle.
        /// Returns false with nothing copied when either path is null or empty or the vehicle could
        /// not be created, and true otherwise.
        /// </summary>
        public static bool DuplicateVehicleIni(string OldPath, string NewPath)
        {
            GTA.UI.Notification.Show("Old Path ~b~" + OldPath);
            GTA.UI.Notification.Show("New Path ~b~" + NewPath);
            if (string.IsNullOrEmpty(NewPath))
                return false;
            if (string.IsNullOrEmpty(OldPath))
                return false;
            SC.LoadIniFile(OldPath);

            // A leftover temporary vehicle from an earlier call is removed before a new one is
            // spawned.
            TempVehicle?.Delete();
            TempVehicle = GlobalHelper.CreateVehicle(GlobalHelper.RequestModel(SC.VehicleHash), GTA.Math.Vector3.Zero, 0f);
            if (TempVehicle == null)
                return false;
            SC.Load(TempVehicle);
            SC.RemoveVehicleFromFile();
            SC.LoadIniFile(NewPath);
            SC.SaveWithoutDelete(TempVehicle);
            TempVehicle.Delete();
            return true;
        }
        public static int GetShouldUpdateGarageNow()
        {
            return ShouldUpdateGarageNow;
        }
        public static void SetShouldUpdateGarageNow(int id)
        {
            ShouldUpdateGarageNow = id;
        }
        /// <summary>
        /// Finds the first empty SlotN.ini in a garage folder, checking slots 1 to MaxSlots in
        /// order. SlotID and Slot change only while Slot still reads NoSlotFree, so callers pass
        /// that marker in and read it back. With MaxSlots 10 and slots 1 to 3 taken, the call
        /// leaves SlotID 4 and Slot "4". When no slot is empty, both refs stay as passed.
        /// </summary>
        public static void GetSlotID(string Path, bool IsEclipse, int MaxSlots, ref int SlotID, ref string Slot)
        {
            for (int i = 1; i <= MaxSlots; i++)
            {
                SC.LoadIniFile(Path + "/Slot" + i.ToString() + ".ini");
                Model VNull = SC.CheckCar(Path + "/Slot" + i.ToString() + ".ini");
                // A slot counts as empty when CheckCar gives the "null" model or a null string.
                if (VNull == "null" || VNull == (string)null)
                {
                    if (Slot.Equals("NoSlotFree"))
                    {
                        SlotID = i;
                        Slot = SlotID.ToString();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Finds saved entries whose original slot ini equals this vehicle's ini, or whose MMI copy
        /// SC.DoVehiclesMatch pairs with the vehicle. It deletes their copy and drops them,
        /// rebuilding the main menu after each drop. The vehicle is then passed to the Persistent
        /// Rides remover whether or not any entry matched.
        /// </summary>
        public static void RemoveFromMMIAndPersistantRides(Vehicle vehicle)
        {
            string SavePath = HKHModHelperNew.SaveCar.GetSavedVehicleIniFromVehicle(vehicle);
            for (int i = 0; i < SavedVehicles.Count; i++)
            {
                var SavedVehicle = SavedVehicles[i];
                if (SavePath.Equals(SavedVehicle.OriginalIniPath) || SC.DoVehiclesMatch(SavedVehicle.NewIniPath, vehicle))
                {
                    if (File.Exists(SavedVehicle.NewIniPath))
                    {
                        File.Delete(SavedVehicle.NewIniPath);
                    }
                    SavedVehicles.Remove(SavedVehicle);
                    // Rebuild step: close all menus, empty the main menu, then add the toggle and
                    // one submenu per remaining entry so the list shows the current state.
                    modLemonUIObjectPool.HideAll();
                    mainMenu.Clear();
                    AddPersistantRidesOption();
                    foreach (var RemainingVehicle in SavedVehicles)
                    {
                        AddMMIVehicleTomenu(RemainingVehicle);
                    }
                }
            }
            RemoveVehicleFromPersistantRides(vehicle);
        }
        /// <summary>
        /// Puts a backed-up vehicle back in its garage. If its original slot is empty the copy goes
        /// there; otherwise it goes to the first empty slot in the original garage. If there is no
        /// empty slot, nothing is copied and the entry stays in the backup. Only a successful copy
        /// removes the entry from the backup.
        /// </summary>
        public static void SaveMMIVehicleBackToGarage(MMIVehicle vehicle)
        {
            if (vehicle.SavedVeh != null)
            {
                // A spawned copy of this vehicle is queued to flicker and then be deleted, since
                // DoNotDelete is passed as false.
                EntityFlickerEffect.VehicleFadeEffects.Add(new EntityFlickerEffect.FadeEffect(vehicle.SavedVeh, false, 0));
            }

            // A path without .ini is taken as a garage folder and pointed at its first slot file;
            // the change is kept on the entry.
            if (!(vehicle.OriginalIniPath.Contains(".ini")))
                vehicle.OriginalIniPath = vehicle.OriginalIniPath + "/Slot1.ini";

            // CheckCar reports what the original slot holds now; the null marker means it is free.
            Model VNull = SC.CheckCar(vehicle.OriginalIniPath);
            if (VNull == "null" || VNull == (string)null)
            {
                Notification.Show("Old Path~b~ " + vehicle.NewIniPath);
                Notification.Show("New Path~b~ " + vehicle.OriginalIniPath);
                if (DuplicateVehicleIni(vehicle.NewIniPath, vehicle.OriginalIniPath))
                    RemoveVehicleFromMMI(vehicle);
            }
            else
            {
                string Slot = "NoSlotFree";
                int SlotID = 1;
                // Slot starts as the NoSlotFree marker; if GetSlotID finds nothing it stays so,
                // and the copy is skipped.
                GetSlotID(vehicle.OriginalGaragePath, false, vehicle.OriginalGarageSize, ref SlotID, ref Slot);
                if (!Slot.Equals("NoSlotFree"))
                {
                    if (DuplicateVehicleIni(vehicle.NewIniPath, vehicle.OriginalGaragePath + "Slot" + SlotID.ToString() + ".ini"))
                        RemoveVehicleFromMMI(vehicle);
                }
            }
            // Set on every path through this method, including when nothing was copied.
            ShouldUpdateGarageNow = 1;
        }
        /// <summary>
        /// Drops an entry. It queues the spawned vehicle for the flicker-and-delete effect, deletes
        /// the MMI ini copy, removes the entry from SavedVehicles, rebuilds the main menu and shows
        /// it again. The entry's ID stays in UniqueIds.
        /// </summary>
        public static void RemoveVehicleFromMMI(MMIVehicle vehicle)
        {
            if (vehicle.SavedVeh!=null)
            {
                EntityFlickerEffect.VehicleFadeEffects.Add(new EntityFlickerEffect.FadeEffect(vehicle.SavedVeh, false, 0));
            }
            if (File.Exists(vehicle.NewIniPath))
            {
                File.Delete(vehicle.NewIniPath);
            }
            SavedVehicles.Remove(vehicle);
            modLemonUIObjectPool.HideAll();
            mainMenu.Clear();
            AddPersistantRidesOption();
            foreach (var RemainingVehicle in SavedVehicles)
            {
                AddMMIVehicleTomenu(RemainingVehicle);
            }
            mainMenu.Visible = true; 
        }
        /// <summary>
        /// Backs up a live garage vehicle. Its slot and garage paths come from the vehicle, and the
        /// ini is copied to scripts/LandeLor/SavedVehicles/MMISavedVehicle_&lt;id&gt;.ini. The
        /// origin details are then written into that copy's AdditionalData section, so ReadAllInis
        /// can rebuild the entry on the next start.
        /// </summary>
        public static void SaveVehicleToMMIAndRemoveFromGarage(Vehicle vehicle, int GarageSize, string Data)
        {
            // The ID is reserved before the path check, so it stays taken even when the method
            // returns early.
            int UID = GetUniqueID();
            UniqueIds.Add(UID);
            string NewPath = "scripts/LandeLor/SavedVehicles/";
            string VehicleIniPath = HKHModHelperNew.SaveCar.GetSavedVehicleIniFromVehicle(vehicle);
            string VehicleGaragePath = HKHModHelperNew.SaveCar.GetSavedVehicleGarageIniFromVehicle(vehicle);

            // Nothing is saved when the vehicle has no known slot ini or garage folder.
            if (!string.IsNullOrWhiteSpace(VehicleIniPath) && !string.IsNullOrWhiteSpace(VehicleGaragePath))
            {
                string[] Names = Data.Split('-');
                MMIVehicle New_Car = new MMIVehicle();
                New_Car.SavedVeh = vehicle;
                New_Car.UniqueID = UID;
                New_Car.OriginalIniPath = VehicleIniPath;
                New_Car.OriginalGaragePath = VehicleGaragePath;
                New_Car.OriginalGarageSize = GarageSize;
                New_Car.NewIniPath = NewPath + "MMISavedVehicle_" + UID.ToString() + ".ini";
                // Display details are read from the garage slot ini before it is copied; a missing
                // key keeps the empty default.
                SC.LoadIniFile(VehicleIniPath);
                New_Car.PrimaryColor = SC.Config.GetValue<VehicleColor>("Configurations", "PrimaryColor", New_Car.PrimaryColor);
                New_Car.SecondaryColor = SC.Config.GetValue<VehicleColor>("Configurations", "SecondaryColor", New_Car.SecondaryColor);
                New_Car.VehName = SC.Config.GetValue<string>("Configurations", "VehicleName", New_Car.VehName);
                New_Car.VehHash = SC.Config.GetValue<int>("Configurations", "VehicleHash", New_Car.VehHash);
                New_Car.LicensePlateText = SC.Config.GetValue<string>("Configurations", "PlanteNo", New_Car.LicensePlateText);
                // A failed copy returns before the entry is listed or the vehicle is removed from
                // the garage.
                if (!DuplicateVehicleIni(New_Car.OriginalIniPath, New_Car.NewIniPath))
                    return;
                SavedVehicles.Add(New_Car);
                if (File.Exists("scripts//PersistentRides.dll"))
                {
                    if (SaveAsPersistantRide)
                    {
                        // Only this live-vehicle path saves to Persistent Rides; the returned path
                        // is kept so the submenu can offer to remove it later.
                        New_Car.PersistantRidesSavePath = SaveVehicleToPersistantRides(vehicle);
                    }
                }
                HKHModHelperNew.SaveCar.RemoveVehicleAndSaveToMMI(vehicle);
                AddMMIVehicleTomenu(New_Car);
                // Config now points at the new copy, so the AdditionalData keys below are written
                // into it.
                LoadIniFile(New_Car.NewIniPath);
                Config.SetValue<int>("AdditionalData", "UniqueID", New_Car.UniqueID);
                // Replace turns a backslash followed by two forward slashes into one backslash, so
                // scripts\//Garage becomes scripts\Garage.
                Config.SetValue<string>("AdditionalData", "OriginalIniPath", New_Car.OriginalIniPath.Replace("\\//","\\"));
                Config.SetValue<string>("AdditionalData", "OriginalGaragePath", New_Car.OriginalGaragePath.Replace("\\//", "\\"));
                if (!string.IsNullOrEmpty(New_Car.PersistantRidesSavePath))
                    Config.SetValue<string>("AdditionalData", "PersistantRidesSavePath", New_Car.PersistantRidesSavePath.Replace("\\//", "\\"));
                Config.SetValue<int>("AdditionalData", "OriginalGarageSize", New_Car.OriginalGarageSize);
                Config.Save();
            }
        }
        /// <summary>
        /// Same backup as above, but starting from a slot ini path and garage folder instead of a
        /// live vehicle. SavedVeh stays null and no Persistent Rides save is made, so
        /// PersistantRidesSavePath stays null and its key is not written.
        /// </summary>
        public static void SaveVehicleToMMIAndRemoveFromGarage_String(string vehicleIni, string VehicleGaragePath, int GarageSize, string Data)
        {
            int UID = GetUniqueID();
            UniqueIds.Add(UID);
            string NewPath = "scripts/LandeLor/SavedVehicles/";
 
            if (!string.IsNullOrWhiteSpace(vehicleIni) && !string.IsNullOrWhiteSpace(VehicleGaragePath))
            {
                string[] Names = Data.Split('-');
                MMIVehicle New_Car = new MMIVehicle();
                New_Car.UniqueID = UID;
                New_Car.OriginalIniPath = vehicleIni;
                New_Car.OriginalGaragePath = VehicleGaragePath;
                New_Car.OriginalGarageSize = GarageSize;
                New_Car.NewIniPath = NewPath + "MMISavedVehicle_" + UID.ToString() + ".ini";
                SC.LoadIniFile(vehicleIni);
                New_Car.PrimaryColor = SC.Config.GetValue<VehicleColor>("Configurations", "PrimaryColor", New_Car.PrimaryColor);
                New_Car.SecondaryColor = SC.Config.GetValue<VehicleColor>("Configurations", "SecondaryColor", New_Car.SecondaryColor);
                New_Car.VehName = SC.Config.GetValue<string>("Configurations", "VehicleName", New_Car.VehName);
                New_Car.VehHash = SC.Config.GetValue<int>("Configurations", "VehicleHash", New_Car.VehHash);
                New_Car.LicensePlateText = SC.Config.GetValue<string>("Configurations", "PlanteNo", New_Car.LicensePlateText);

                if (!DuplicateVehicleIni(New_Car.OriginalIniPath, New_Car.NewIniPath))
                    return;
                SavedVehicles.Add(New_Car);
                // Removal from the garage goes by ini path here, since there is no vehicle object.
                HKHModHelperNew.SaveCar.RemoveVehicleAndSaveToMMI_String(vehicleIni);
                AddMMIVehicleTomenu(New_Car);
                LoadIniFile(New_Car.NewIniPath);
                Config.SetValue<int>("AdditionalData", "UniqueID", New_Car.UniqueID);
                Config.SetValue<string>("AdditionalData", "OriginalIniPath", New_Car.OriginalIniPath.Replace("\\//", "\\"));
                Config.SetValue<string>("AdditionalData", "OriginalGaragePath", New_Car.OriginalGaragePath.Replace("\\//", "\\"));
                if (!string.IsNullOrEmpty(New_Car.PersistantRidesSavePath))
                    Config.SetValue<string>("AdditionalData", "PersistantRidesSavePath", New_Car.PersistantRidesSavePath.Replace("\\//", "\\"));
                Config.SetValue<int>("AdditionalData", "OriginalGarageSize", New_Car.OriginalGarageSize);
                Config.Save();
            }
        }
        /// <summary>
        /// Rebuilds SavedVehicles and the submenus from every .ini in the folder at start-up. Each
        /// file's own path becomes its NewIniPath, and its ID is registered so new saves pick
        /// different ones. Keys missing from a file leave defaults such as 0 or null. A file
        /// without OriginalIniPath is still listed but gets no submenu.
        /// </summary>
        public static void ReadAllInis()
        {
            string[] fileEntries = Directory.GetFiles("scripts/LandeLor/SavedVehicles/", "*.ini");
            foreach (string fullPath in fileEntries)
            {
                LoadIniFile(fullPath);
                MMIVehicle New_Car = new MMIVehicle();
                New_Car.PrimaryColor = Config.GetValue<VehicleColor>("Configurations", "PrimaryColor", New_Car.PrimaryColor);
                New_Car.SecondaryColor = Config.GetValue<VehicleColor>("Configurations", "SecondaryColor", New_Car.SecondaryColor);
                New_Car.VehName = Config.GetValue<string>("Configurations", "VehicleName", New_Car.VehName);
                New_Car.VehHash = Config.GetValue<int>("Configurations", "VehicleHash", New_Car.VehHash);
                New_Car.LicensePlateText = Config.GetValue<string>("Configurations", "PlanteNo", New_Car.LicensePlateText);

                New_Car.UniqueID = Config.GetValue<int>("AdditionalData", "UniqueID", New_Car.UniqueID);
                UniqueIds.Add(New_Car.UniqueID);
                New_Car.OriginalIniPath = Config.GetValue<string>("AdditionalData", "OriginalIniPath", New_Car.OriginalIniPath);
                New_Car.OriginalGaragePath = Config.GetValue<string>("AdditionalData", "OriginalGaragePath", New_Car.OriginalGaragePath);
                New_Car.OriginalGarageSize = Config.GetValue<int>("AdditionalData", "OriginalGarageSize", New_Car.OriginalGarageSize);
                New_Car.PersistantRidesSavePath = Config.GetValue<string>("AdditionalData", "PersistantRidesSavePath", New_Car.PersistantRidesSavePath);
                New_Car.NewIniPath = fullPath;
                SavedVehicles.Add(New_Car);
                AddMMIVehicleTomenu(New_Car);
            }
        }
        /// <summary>
        /// Builds the submenu for one entry: a description of the stored details and the copy's
        /// file creation time, a restore item, a Persistent Rides removal item, and a remove item.
        /// The Persistent Rides item appears only when the DLL exists and a save path is known.
        /// Entries missing either ini path get no submenu, and each handler captures this entry
        /// object, so it acts on the entry it was built for.
        /// </summary>
        public static void AddMMIVehicleTomenu(MMIVehicle MMIVehicle)
        {
            if (string.IsNullOrEmpty(MMIVehicle.OriginalIniPath) || string.IsNullOrEmpty(MMIVehicle.NewIniPath))
                return;
            MMIVehicle.Menu = new NativeMenu("", "MMI Vehicle #" + MMIVehicle.UniqueID.ToString());
            SetBanner(MMIVehicle.Menu);
            MMIVehicle.Menu.Description = "Model: " + MMIVehicle.VehName
                + "\nHash: " + MMIVehicle.VehHash
                + "\nPrimary Color: " + MMIVehicle.PrimaryColor
                + "\nSecondary Color: " + MMIVehicle.SecondaryColor
                + "\nLicense Plate: " + MMIVehicle.LicensePlateText
                + "\nCreation Date: " + File.GetCreationTime(MMIVehicle.NewIniPath) + "\n" + "Original Ini: \n" + MMIVehicle.OriginalIniPath
                ;
            mainMenu.AddSubMenu(MMIVehicle.Menu);
            // The submenu must be in the object pool as well as under the main menu, since onTick
            // processes only menus in the pool.
            modLemonUIObjectPool.Add(MMIVehicle.Menu);
            var RestoreItem = new NativeItem("Restore Vehicle To Garage");
            MMIVehicle.Menu.Add(RestoreItem);
            RestoreItem.Description = "Restore Vehicle to Garage\n\nMors Mutual Insurance Vehicle Info" + "\nModel: " + MMIVehicle.VehName
                + "\nHash: " + MMIVehicle.VehHash
                + "\nPrimary Color: " + MMIVehicle.PrimaryColor
                + "\nSecondary Color: " + MMIVehicle.SecondaryColor
                + "\nLicense Plate: " + MMIVehicle.LicensePlateText
                + "\nCreation Date: " + File.GetCreationTime(MMIVehicle.NewIniPath)
                ;
            RestoreItem.Activated += (sender, item) =>
            {
                SaveMMIVehicleBackToGarage(MMIVehicle);
            };
            if (File.Exists("scripts//PersistentRides.dll"))
            {
                if (!string.IsNullOrEmpty(MMIVehicle.PersistantRidesSavePath))
                {
                    NativeItem RemoveFromPersistantRidesItem = new NativeItem("Remvoe Vehicle From Persistant Rides");
                    MMIVehicle.Menu.Add(RemoveFromPersistantRidesItem);
                    RemoveFromPersistantRidesItem.Description = "Delete Vehicle From Persistant Rides  (~r~This proccess is irreversible~w~)\n\nMors Mutual Insurance Vehicle Info" + "\nModel: " + MMIVehicle.VehName
                        + "\nHash: " + MMIVehicle.VehHash
                        + "\nPrimary Color: " + MMIVehicle.PrimaryColor
                        + "\nSecondary Color: " + MMIVehicle.SecondaryColor
                        + "\nLicense Plate: " + MMIVehicle.LicensePlateText
                        + "\nCreation Date: " + File.GetCreationTime(MMIVehicle.NewIniPath)
                        ;
                    RemoveFromPersistantRidesItem.Activated += (sender, item) =>
                    {
                        RemoveVehicleFromPersistantRidesString(MMIVehicle.PersistantRidesSavePath);
                    };
                }
            }
            NativeItem RemoveItem = new NativeItem("Remove Vehicle");
            MMIVehicle.Menu.Add(RemoveItem);
            RemoveItem.Description = "Delete Vehicle From MMI and Original Garage (~r~This proccess is irreversible~w~)\n\nMors Mutual Insurance Vehicle Info" + "\nModel: " + MMIVehicle.VehName
                + "\nHash: " + MMIVehicle.VehHash
                + "\nPrimary Color: " + MMIVehicle.PrimaryColor
                + "\nSecondary Color: " + MMIVehicle.SecondaryColor
                + "\nLicense Plate: " + MMIVehicle.LicensePlateText
                + "\nCreation Date: " + File.GetCreationTime(MMIVehicle.NewIniPath)
                ;
            RemoveItem.Activated += (sender, item) =>
            {
                RemoveVehicleFromMMI(MMIVehicle);
            };
        }
        #endregion
        #region OnTick
        /// <summary>
        /// The first tick builds the phone and registers the contact once; every tick then updates
        /// the phone and processes the LemonUI pool, which draws visible menus and handles their
        /// input.
        /// </summary>
        public void onTick(object sender, EventArgs e)
        {
            if (!SetupContact)
            {
                ifruit = new CustomiFruit
                {
                    CenterButtonColor = Color.Orange,
                    LeftButtonColor = Color.LimeGreen,
                    RightButtonColor = Color.Purple,
                    CenterButtonIcon = SoftKeyIcon.Fire,
                    LeftButtonIcon = SoftKeyIcon.Police,
                    RightButtonIcon = SoftKeyIcon.Website
                };

                // Background Wallpaper
                ifruit.SetWallpaper(new Wallpaper("char_facebook"));

                // Set Wallpaper back to iFruit background
                ifruit.SetWallpaper(Wallpaper.BadgerDefault);
                iFruitAddon2.iFruitContact contact = new iFruitAddon2.iFruitContact("Mors Mutual Insurance (HKH)");
                contact.Answered += loadMenu;
                // Dial delay, in milliseconds, before the Answered handler loadMenu runs.
                contact.DialTimeout = 3000;
                contact.Active = true;
                contact.Icon = ContactIcon.MP_MorsMutual;
                contact.Name = "Mors Mutual Insurance (HKH)";
                ifruit.Contacts.Add(contact);
                SetupContact = true;
            }
            if (ifruit != null)
            {
                ifruit.Update();
            }
            if (modLemonUIObjectPool != null)
            {
                modLemonUIObjectPool.Process();
            }
        }
        #endregion
        #region OnShutdown
        public void onShutdown(object sender, EventArgs e)
        {
        }
        #endregion
    }
    /// <summary>
    /// Runs its own tick loop over VehicleFadeEffects, the shared queue that other code adds to,
    /// and flickers each entity by stepping its opacity down and up in steps of 60.
    /// </summary>
    class EntityFlickerEffect : Script
    {
        public EntityFlickerEffect()
        {

            Tick += Ontick;
        }
        /// <summary>
        /// One queued flicker. FadeCycle 0 is the fade-out half and 1 the fade-in half;
        /// StagesCompleted counts full out-and-in cycles, and the effect finishes at 3. Setting
        /// NextFadeTime to GameTime plus 1 lets the first step happen on a later tick.
        /// </summary>
        public class FadeEffect
        {
            public FadeEffect()
            {
            }
            public FadeEffect(Entity V, int unk)
            {
                Entity = V;
                StagesCompleted = 0;
                FadeCycle = 0;
                NextFadeTime = Game.GameTime + 1;
                MarkForDeletion = 1;
            }
            public int FinalAlpha { get; set; }
            /// <summary>
            /// Used by the backup code: with DoNotDelete false the entity is deleted when the
            /// effect finishes, and with true it is left at FinalAlpha, where -1 means 0.
            /// </summary>
            public FadeEffect(Entity V, bool donotdelete, int FA)
            {
                FinalAlpha = FA;
                Entity = V;
                DoNotDelete = donotdelete;
                StagesCompleted = 0;
                FadeCycle = 0;
                NextFadeTime = Game.GameTime + 1;
                MarkForDeletion = 1;
            }
            public bool DoNotDelete { get; set; }
            public int Timeout { get; set; }
            public string VehicleID { get; set; }
            public FadeEffect(Entity V, string ID)
            {
                Entity = V;
                VehicleID = ID;
                StagesCompleted = 0;
                FadeCycle = 0;
                NextFadeTime = Game.GameTime + 1;
            }
            public Entity Entity { get; set; }
            public int StagesCompleted { get; set; }
            public int FadeCycle { get; set; }
            public int NextFadeTime { get; set; }
            public int MarkForDeletion { get; set; }
        }
        /// <summary>
        /// Shared queue; an effect leaves it once its entity is null or it finishes.
        /// </summary>
        public static List<FadeEffect> VehicleFadeEffects = new List<FadeEffect>();

        /// <summary>
        /// Projects a world position to screen coordinates through two output arguments filled by
        /// the native.
        /// </summary>
        public static Vector2 World3DToScreen2d(Vector3 pos)
        {
            OutputArgument x = new OutputArgument();
            OutputArgument y = new OutputArgument();
            Function.Call<bool>(GTA.Native.Hash.GET_SCREEN_COORD_FROM_WORLD_COORD, pos.X, pos.Y, pos.Z, x, y);
            return new Vector2(x.GetResult<float>(), y.GetResult<float>());
        }
        /// <summary>
        /// Draws a single line of text at screen position x, y with the given colour and scale, at
        /// full alpha.
        /// </summary>
        public static void drawText(string text, float x, float y, float scale, int r, int g, int b)
        {
            Function.Call(GTA.Native.Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(GTA.Native.Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(GTA.Native.Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(GTA.Native.Hash.SET_TEXT_SCALE, 0.0f, scale);
            Function.Call(GTA.Native.Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0.1);
        }
        /// <summary>
        /// Walks the queue each tick and moves each effect one opacity step once its NextFadeTime
        /// has come. Traced from 255, fade-out gives 195, 135, 75 and 15; then 15 - 60 would go
        /// below 0, so it sets 0 and turns to fade-in. Fade-in gives 60, 120, 180 and 240; then 240
        /// + 60 would pass 255, so it sets 255 and counts one stage. After three stages, the next
        /// pass finishes the effect.
        /// </summary>
        public void Ontick(object sender, EventArgs e)
        {
            if (VehicleFadeEffects.Count == 0)
                return;
            for (int i = 0; i < VehicleFadeEffects.Count; ++i)
            {
                var Effect = VehicleFadeEffects[i];
                if (Effect.Entity == null)
                {
                    VehicleFadeEffects.RemoveAt(i);
                    Effect.StagesCompleted = 10;
                }
                if (Effect.Entity != null)
                {
                    if (Effect.StagesCompleted != 3)
                    {
                        //Fade-out
                        if (Effect.FadeCycle == 0)
                        {
                            if (Game.GameTime >= Effect.NextFadeTime)
                            {
                                // Moving NextFadeTime 1 ms ahead limits each effect to one step
                                // per tick, and it stops the fade-in block below from acting in
                                // the same pass right after the switch.
                                Effect.NextFadeTime = Game.GameTime + 1;
                                if (Effect.Entity.Opacity - 60 < 0)
                                {
                                    Effect.Entity.Opacity = 0;
                                    Effect.FadeCycle = 1;
                                }
                                else
                                    Effect.Entity.Opacity -= 60;
                            }
                        }
                        //Fade-in
                        if (Effect.FadeCycle == 1)
                        {
                            if (Game.GameTime >= Effect.NextFadeTime)
                            {
                                Effect.NextFadeTime = Game.GameTime + 1;
                                if (Effect.Entity.Opacity + 60 > 255)
                                {
                                    ++Effect.StagesCompleted;
                                    Effect.Entity.Opacity = 255;
                                    Effect.FadeCycle = 0;
                                }
                                else
                                    Effect.Entity.Opacity += 60;
                            }
                        }
                    }
                    else //Done
                    {
                        // Finishing: opacity is restored first, then the entity is deleted unless
                        // DoNotDelete is set, in which case FinalAlpha is applied.
                        Effect.Entity.Opacity = 255;
                        Effect.StagesCompleted = 10;
                        if (Effect.DoNotDelete == false)
                            Effect.Entity.Delete();
                        else
                        {
                            Effect.Entity.Opacity = Effect.FinalAlpha == -1 ? 0 : Effect.FinalAlpha;
                        }
                        VehicleFadeEffects.RemoveAt(i);
                    }
                }
            }
        }
    }
}
