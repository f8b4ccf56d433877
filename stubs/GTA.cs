// Stand-in for ScriptHookVDotNet 3 and the game (GTA V), which are not served and not rebuilt:
// a small in-memory world, a game clock that the host moves on, and the members that src/ calls.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event EventHandler Aborted;

        // The host's part: one frame of the game, and the end of the scripts
        public void DoTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
        public void Abort()
        {
            Aborted?.Invoke(this, EventArgs.Empty);
        }
        // The game goes on while a script waits
        public static void Wait(int ms)
        {
            // ScriptHookVDotNet's Wait yields the script and lets the game run frames; this stub
            // only adds ms to GameTime and returns at once, so no other script ticks meanwhile.
            Game.GameTime += ms;
        }
    }
    public static class Game
    {
        public static int GameTime { get; set; }
        public static Player Player { get; } = new Player();
    }
    public class Player
    {
        public Ped Character { get; } = new Ped(new Model("player_zero"));
    }
    // Entities, blips and cameras exist until they are deleted
    public abstract class PoolObject
    {
        internal static readonly List<PoolObject> Existing = new List<PoolObject>();
        protected PoolObject()
        {
            Existing.Add(this);
        }
        public bool Exists()
        {
            return Existing.Contains(this);
        }
        public void Delete()
        {
            Existing.Remove(this);
        }
    }
    public class Blip : PoolObject
    {
    }
    public class Camera : PoolObject
    {
    }
    public class Entity : PoolObject
    {
        public Entity(Model model)
        {
            Model = model;
        }
        public Model Model { get; }
        public int Opacity { get; set; } = 255;
        public bool IsPositionFrozen { get; set; }
        public bool IsVisible { get; set; } = true;
    }
    public class Ped : Entity
    {
        public Ped(Model model) : base(model) { }
    }
    public class Prop : Entity
    {
        public Prop(Model model) : base(model) { }
    }
    public class Vehicle : Entity
    {
        public Vehicle(Model model) : base(model) { }
        public string DisplayName => Model.ToString();
        public VehicleModCollection Mods { get; } = new VehicleModCollection();
    }
    public class VehicleModCollection
    {
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
        public string LicensePlate { get; set; } = "";
    }
    public struct Model
    {
        static readonly HashSet<int> Loaded = new HashSet<int>();
        public Model(int hash)
        {
            Hash = hash;
        }
        public Model(VehicleHash hash) : this((int)hash) { }
        // The game names a model by the joaat hash of its name, null and "" hash to 0
        public Model(string name)
        {
            uint hash = 0;
            foreach (char c in (name ?? "").ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            Hash = (int)hash;
        }
        public static implicit operator Model(string name) => new Model(name);
        public static bool operator ==(Model left, Model right) => left.Hash == right.Hash;
        public static bool operator !=(Model left, Model right) => left.Hash != right.Hash;
        public override bool Equals(object obj) => obj is Model other && other == this;
        public override int GetHashCode() => Hash;
        public override string ToString() => ((VehicleHash)Hash).ToString();

        public int Hash { get; }
        // The stand-in game knows only its vehicle models
        public bool IsInCdImage => Enum.IsDefined(typeof(VehicleHash), (uint)Hash);
        public bool IsValid => IsInCdImage;
        public bool IsLoaded => Loaded.Contains(Hash);
        public void Request(int timeout)
        {
            // The timeout is ignored here: a valid model loads at once, unlike ScriptHookVDotNet,
            // which waits for the game to stream it in.
            if (IsValid)
                Loaded.Add(Hash);
        }
        public void MarkAsNoLongerNeeded()
        {
            Loaded.Remove(Hash);
        }
    }
    public enum VehicleHash : uint
    {
        Adder = 0xB779A091,
        Banshee = 0xC1E908D2,
        Comet2 = 0xC1AE4D16,
        Infernus = 0x18F25AC7,
        Sultan = 0x39DA2754,
        Zentorno = 0xAC5DF515,
    }
    public enum VehicleColor
    {
        MetallicBlack = 0,
        MetallicSilver = 4,
        MetallicRed = 27,
        MetallicOrange = 38,
        MetallicWhite = 111,
    }
    public enum PickupType
    {
        CustomScript,
    }
    public static class World
    {
        public static Entity[] GetAllEntities() => PoolObject.Existing.OfType<Entity>().ToArray();
        /// <summary>
        /// Every creator here ignores position, rotation and heading, unlike ScriptHookVDotNet,
        /// which places the object in the world.
        /// </summary>
        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fov) => new Camera();
        public static Blip CreateBlip(Vector3 position, float radius = 0f) => new Blip();
        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) => new Ped(model);
        public static Ped CreateRandomPed(Vector3 position) => new Ped(new Model("a_m_y_skater_01"));
        /// <summary>
        /// This CreateVehicle checks only IsValid and needs no prior Request, unlike
        /// ScriptHookVDotNet, which loads the model itself.
        /// </summary>
        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f) => model.IsValid ? new Vehicle(model) : null;
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) => new Prop(model);
        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround) => new Prop(model);
        public static Prop CreateAmbientPickup(PickupType type, Vector3 position, Model model, int value) => new Prop(model);
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;
        public static Vector3 Zero => new Vector3();
    }
    public struct Vector2
    {
        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
        public float X, Y;
    }
}

namespace GTA.UI
{
    public static class Notification
    {
        public static void Show(string message)
        {
            // Writes the text to the console, unlike ScriptHookVDotNet, which shows it in the
            // game's notification feed.
            Console.WriteLine(message);
        }
    }
}
