// The host's part of GTA V and ScriptHookVDotNet, as one short example. Run in a game folder, it
// loads scripts/*.dll, creates every Script class in them, ticks them while game time goes on,
// and reads commands from standard input, so that a person acts as the player and as a garage mod.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GTA;
using GTA.Math;
using iFruitAddon2;
using LemonUI;
using LemonUI.Menus;

public static class Host
{
    /// <summary>
    /// Every script instance that Start created; Wait ticks them in this order and the quit command
    /// aborts them.
    /// </summary>
    public static readonly List<Script> Scripts = new List<Script>();
    /// <summary>
    /// Vehicles made by the spawn command; later commands name one by its 1-based place here, so
    /// "drop 2" uses Spawned[1].
    /// </summary>
    static readonly List<Vehicle> Spawned = new List<Vehicle>();
    /// <summary>
    /// Set by Start, and searched by Find; Call and Spawn therefore work only after Start has run.
    /// </summary>
    static Assembly[] ScriptAssemblies;

    // Creates every Script class, public or not, and runs the first frame
    public static void Start(params Assembly[] assemblies)
    {
        ScriptAssemblies = assemblies;
        // A Script subclass with no parameterless constructor, or an assembly whose types fail to
        // load, throws here; Start runs outside the command loop's try, so Main ends before
        // reading any command.
        foreach (Type type in assemblies.SelectMany(assembly => assembly.GetTypes()).Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(Script))))
            Scripts.Add((Script)Activator.CreateInstance(type, true));
        // One frame of 10 ms, so every script gets its first tick before any command is read.
        Wait(10);
    }
    // Game time goes on by ms, a frame each 10 ms, and every script ticks each frame
    public static void Wait(int ms)
    {
        // The end time is fixed once, and each pass advances at most 10 ms without passing it:
        // from 0, Wait(25) ticks at 10, 20 and 25, three frames, while Wait(0) or a negative value
        // ticks none. A script that calls Script.Wait during its tick also moves GameTime, so
        // fewer frames follow.
        for (int end = Game.GameTime + ms; Game.GameTime < end;)
        {
            Game.GameTime = Math.Min(Game.GameTime + 10, end);
            Scripts.ForEach(script => script.DoTick());
        }
    }
    static Type Find(string name)
    {
        // Takes the type from the first loaded assembly that defines this full name; First throws
        // when none does, and the command loop reports that as an error.
        return ScriptAssemblies.Select(assembly => assembly.GetType(name)).First(type => type != null);
    }
    static object Call(string type, string method, object target, params object[] arguments)
    {
        // GetField together with InvokeMethod lets one helper either read a field, as with
        // modLemonUIObjectPool and ifruit, or call a method; a null target means a static member.
        // An exception inside the invoked method arrives wrapped, which is why Main prints
        // InnerException.
        return Find(type).InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.GetField | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance, null, target, arguments);
    }
    // As a garage mod brings a slot's vehicle out
    public static Vehicle Spawn(string slotIni)
    {
        // The order matters here: LoadIniFile must run before VehicleHash is read, and Load reads
        // the Config that LoadIniFile set and records the vehicle against this ini. The value that
        // RequestModel returns is passed on to CreateVehicle unchanged.
        object garage = Activator.CreateInstance(Find("HKHModHelperNew.SaveCar"));
        Call("HKHModHelperNew.SaveCar", "LoadIniFile", garage, slotIni);
        object model = Call("LandeLor.GlobalHelper", "RequestModel", null, Call("HKHModHelperNew.SaveCar", "VehicleHash", garage));
        Vehicle vehicle = (Vehicle)Call("LandeLor.GlobalHelper", "CreateVehicle", null, model, Vector3.Zero);
        Call("HKHModHelperNew.SaveCar", "Load", garage, vehicle);
        return vehicle;
    }
    public static NativeMenu OpenMenu()
    {
        // List.Find returns null when no menu in the pool is visible, so the press command then
        // throws and prints an error.
        return ((ObjectPool)Call("LandeLor.MorsMutualInsurance", "modLemonUIObjectPool", null)).Find(menu => menu.Visible);
    }
    static void PrintWorld()
    {
        // Lists only entities that still exist, because Delete takes them out of the world.
        foreach (Entity entity in World.GetAllEntities())
            Console.WriteLine(entity.GetType().Name + " " + entity.Model + " opacity " + entity.Opacity + (entity.IsVisible ? "" : " hidden") + (entity.IsPositionFrozen ? " frozen" : ""));
    }
    public static void Main()
    {
        // The scripts folder is taken relative to the current directory.
        Start(Directory.GetFiles("scripts", "*.dll").Select(file => Assembly.LoadFrom(file)).ToArray());
        // The loop ends at the end of input, where ReadLine gives null, or at the quit command.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // RemoveEmptyEntries keeps repeated spaces from making empty words; a blank line gives
            // no words, so FirstOrDefault is null and no case matches.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.FirstOrDefault())
                {
                    case "spawn":
                        // A missing argument throws IndexOutOfRangeException, which is reported as
                        // an error.
                        Spawned.Add(Spawn(words[1]));
                        // The count printed is the 1-based number that backup and drop later take
                        // for this vehicle.
                        Console.WriteLine("vehicle " + Spawned.Count);
                        break;
                    case "backup":
                        // The form is backup <vehicle number> <int>; the number counts from 1 into
                        // Spawned.
                        Call("LandeLor.MorsMutualInsurance", "SaveVehicleToMMIAndRemoveFromGarage", null, Spawned[int.Parse(words[1]) - 1], int.Parse(words[2]), "");
                        break;
                    case "backup-ini":
                        // The form is backup-ini <word> <word> <int>; the two words are passed on
                        // as given.
                        Call("LandeLor.MorsMutualInsurance", "SaveVehicleToMMIAndRemoveFromGarage_String", null, words[1], words[2], int.Parse(words[3]), "");
                        break;
                    case "drop":
                        Call("LandeLor.MorsMutualInsurance", "RemoveFromMMIAndPersistantRides", null, Spawned[int.Parse(words[1]) - 1]);
                        break;
                    // Dialling only starts the call; the contact answers once game time has passed
                    // its DialTimeout and the phone's Update runs, so a wait command has to
                    // follow.
                    case "call":
                        ((CustomiFruit)Call("LandeLor.MorsMutualInsurance", "ifruit", null)).Call("Mors Mutual Insurance (HKH)");
                        break;
                    case "menu":
                        NativeMenu menu = OpenMenu();
                        Console.WriteLine("phone " + (((CustomiFruit)Call("LandeLor.MorsMutualInsurance", "ifruit", null)).IsOpen ? "open" : "closed"));
                        // NoItemsText is printed only when the open menu has no items.
                        Console.WriteLine(menu == null ? "no menu open" : "== " + menu.Subtitle + "\n" + menu.Description + (menu.Items.Count == 0 ? "\n" + menu.NoItemsText : ""));
                        // The menu != null test inside the loop condition skips the items when no
                        // menu is open.
                        for (int i = 0; menu != null && i < menu.Items.Count; i++)
                        {
                            NativeCheckboxItem checkbox = menu.Items[i] as NativeCheckboxItem;
                            Console.WriteLine((i + 1) + ". " + menu.Items[i].Title + (checkbox == null ? "" : checkbox.Checked ? " [x]" : " [ ]"));
                            // Every line of a multi-line description is indented to sit under its
                            // item.
                            Console.WriteLine("   " + menu.Items[i].Description.Replace("\n", "\n   "));
                        }
                        break;
                    case "press":
                        // The number counts from 1 among the items of whichever menu is visible at
                        // this moment.
                        OpenMenu().Items[int.Parse(words[1]) - 1].Activate();
                        break;
                    case "wait":
                        Wait(int.Parse(words[1]));
                        break;
                    case "world":
                        PrintWorld();
                        break;
                    case "garage":
                        // The flag is printed first and then reset to 0, so the next garage
                        // command shows only what changed since this one.
                        Console.WriteLine("update garage now: " + Call("LandeLor.MorsMutualInsurance", "GetShouldUpdateGarageNow", null));
                        Call("LandeLor.MorsMutualInsurance", "SetShouldUpdateGarageNow", null, 0);
                        break;
                    case "quit":
                        // Aborting every script and then printing the world shows what the scripts
                        // left behind when they ended.
                        Scripts.ForEach(script => script.Abort());
                        PrintWorld();
                        return;
                }
            }
            catch (Exception error)
            {
                // Only one level is unwrapped, which is enough for the wrapper that InvokeMember
                // adds.
                Console.WriteLine("error: " + (error.InnerException ?? error).Message);
            }
        }
    }
}
