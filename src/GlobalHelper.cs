/*
 * Registers every camera, blip, ped, vehicle, prop and looped particle effect created through its
 * static Create helpers in shared static lists. Each helper calls the world or native API, appends
 * the result to the matching list and returns it. The script's tick prunes the lists every 150000
 * ms of game time, dropping null entries and anything that no longer exists in the world. When the
 * script aborts, the shutdown handler deletes every entry still listed and turns off script
 * cameras, clears focus and restores the player's visibility and movement. It also offers blocking
 * model loading and simple on-screen text drawing.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;

namespace LandeLor
{
    internal class GlobalHelper : Script
    {
        /// <summary>
        /// Vertical step added after each ShowScriptRunning call, in screen-relative units.
        /// </summary>
        public static float NextTextOffset = 0.03f;
        /// <summary>
        /// Y position of the next ShowScriptRunning line; starting at 0.09 it moves to 0.12, then
        /// 0.15, so successive lines stack downward.
        /// </summary>
        public static float NextTextDraw = 0.09f;

        public GlobalHelper()
        {
            Tick += OnTick;
            Aborted += OnShutdown;
        }

        /// <summary>
        /// Draws the text in white at x 0.1 and scale 0.3 at the current cursor, then advances the
        /// cursor by NextTextOffset.
        /// </summary>
        public static void ShowScriptRunning(string Input)
        {
            drawText(Input, 0.1f, NextTextDraw, 0.3f, 255, 255, 255);
            NextTextDraw += NextTextOffset;
        }

        /// <summary>
        /// The format and the text component must be set before DISPLAY_TEXT, which consumes them;
        /// colour always uses alpha 255, and only the second SET_TEXT_SCALE argument receives the
        /// scale.
        /// </summary>
        public static void drawText(string text, float x, float y, float scale, int r, int g, int b)
        {
            Function.Call(Hash.SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(Hash.SET_TEXT_SCALE, 0f, scale);
            Function.Call(Hash.DISPLAY_TEXT, x, y, 0.1);
        }

        /// <summary>
        /// Game time in milliseconds at which the next pruning pass runs; starting at 0 lets the
        /// first tick after game time passes 0 run it.
        /// </summary>
        public static int NextCheck = 0;

        // Delete all Objects on script abort
        private void OnShutdown(object sender, EventArgs e)
        {
            foreach (Blip blipItem in Mod_Blips)
            {
                if (blipItem != null)
                {
                    blipItem.Delete();
                }
            }

            foreach (Vehicle vehicleItem in Mod_Vehicles)
            {
                if (vehicleItem != null)
                {
                    vehicleItem.Delete();
                }
            }

            foreach (Ped pedItem in Mod_Peds)
            {
                if (pedItem != null)
                {
                    pedItem.Delete();
                }
            }

            foreach (Prop propItem in Mod_Props)
            {
                if (propItem != null)
                {
                    propItem.Delete();
                }
            }

            foreach (Camera cameraItem in Mod_Cameras)
            {
                if (cameraItem != null)
                {
                    cameraItem.Delete();
                }
            }

            // A handle of -1 is treated as no effect and skipped.
            foreach (int ptfxItem in Mod_PTFX)
            {
                if (ptfxItem != -1)
                {
                    Function.Call(Hash.REMOVE_PARTICLE_FX, ptfxItem, false);
                }
            }

            // Switches rendering from script cameras back to the gameplay camera with a 3000 ms
            // ease.
            Function.Call(Hash.RENDER_SCRIPT_CAMS, 0, 0, 3000, 1, 0);
            // Returns streaming focus to its default after any scripted focus change.
            Function.Call(Hash.CLEAR_FOCUS);
            // Undoes any freezing, hiding or fading applied to the player, so they are not left
            // stuck or invisible after the script stops.
            Game.Player.Character.IsPositionFrozen = false;
            Game.Player.Character.IsVisible = true;
            Game.Player.Character.Opacity = 255;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Before NextCheck nothing happens; when GameTime equals NextCheck exactly neither
            // branch runs, so the pass waits for a later tick.
            if (Game.GameTime < NextCheck)
            {
                // Do nothing!
            }
            else if (Game.GameTime > NextCheck)
            {
                // Schedules the next pass 150000 ms (2.5 minutes) later; for example, a pass at
                // 1000 ms sets NextCheck to 151000.
                NextCheck = Game.GameTime + 150000;

                // CHECK IF CAMERA HAS BEEN DELETED
                if (Mod_Cameras.Count > 0)
                {
                    // Walks from the last entry to the first using index i - 1, so RemoveAt only
                    // shifts entries already visited and none is skipped; the same pattern is used
                    // for every list below.
                    for (int i = Mod_Cameras.Count; i > 0; i--)
                    {
                        if (i - 1 >= 0)
                        {
                            // If camera has been built in another mod and not cleared up it will have nulled out. This clears it out.
                            if (Mod_Cameras[i - 1] == null)
                            {
                                Mod_Cameras.RemoveAt(i - 1);
                            }
                            else
                            {
                                // Camera actually exists as an object - check if it exists in the game world
                                if (!Mod_Cameras[i - 1].Exists())
                                {
                                    Mod_Cameras.RemoveAt(i - 1);
                                }
                            }
                        }
                    }
                }

                // CHECK IF BLIPS HAVE BEEN DELETED
                if (Mod_Blips.Count > 0)
                {
                    // Same backward walk for blips; dropping dead blips keeps shutdown from
                    // calling Delete on them.
                    for (int i = Mod_Blips.Count; i > 0; i--)
                    {
                        if (i - 1 >= 0)
                        {
                            // If blip has been built in another mod and not cleared up it will have nulled out. This clears it out.
                            if (Mod_Blips[i - 1] == null)
                            {
                                Mod_Blips.RemoveAt(i - 1);
                            }
                            else
                            {
                                // Blip actually exists as an object - check if it exists in the game world
                                if (!Mod_Blips[i - 1].Exists())
                                {
                                    Mod_Blips.RemoveAt(i - 1);
                                }
                            }
                        }
                    }
                }

                // CHECK IF VEHICLES HAVE BEEN DELETED
                if (Mod_Vehicles.Count > 0)
                {
                    // Same backward walk for vehicles.
                    for (int i = Mod_Vehicles.Count; i > 0; i--)
                    {
                        if (i - 1 >= 0)
                        {
                            // If vehicle has been built in another mod and not cleared up it will have nulled out. This clears it out.
                            if (Mod_Vehicles[i - 1] == null)
                            {
                                Mod_Vehicles.RemoveAt(i - 1);
                            }
                            else
                            {
                                // Vehicle actually exists as an object - check if it exists in the game world
                                if (!Mod_Vehicles[i - 1].Exists())
                                {
                                    Mod_Vehicles.RemoveAt(i - 1);
                                }
                            }
                        }
                    }
                }

                // CHECK IF PEDS HAVE BEEN DELETED
                if (Mod_Peds.Count > 0)
                {
                    // Same backward walk for peds.
                    for (int i = Mod_Peds.Count; i > 0; i--)
                    {
                        if (i - 1 >= 0)
                        {
                            // If ped has been built in another mod and not cleared up it will have nulled out. This clears it out.
                            if (Mod_Peds[i - 1] == null)
                            {
                                Mod_Peds.RemoveAt(i - 1);
                            }
                            else
                            {
                                // Ped actually exists as an object - check if it exists in the game world
                                if (!Mod_Peds[i - 1].Exists())
                                {
                                    Mod_Peds.RemoveAt(i - 1);
                                }
                            }
                        }
                    }
                }

                // CHECK IF PROPS HAVE BEEN DELETED
                if (Mod_Props.Count > 0)
                {
                    // Same backward walk for props, which includes ambient pickups.
                    for (int i = Mod_Props.Count; i > 0; i--)
                    {
                        if (i - 1 >= 0)
                        {
                            // If prop has been built in another mod and not cleared up it will have nulled out. This clears it out.
                            if (Mod_Props[i - 1] == null)
                            {
                                Mod_Props.RemoveAt(i - 1);
                            }
                            else
                            {
                                // Prop actually exists as an object - check if it exists in the game world
                                if (!Mod_Props[i - 1].Exists())
                                {
                                    Mod_Props.RemoveAt(i - 1);
                                }
                            }
                        }
                    }
                }

                // CHECK THAT PTFX EFFECTS ARE STILL THERE
                if (Mod_PTFX.Count > 0)
                {
                    for (int i = Mod_PTFX.Count; i > 0; i--)
                    {
                        if (i - 1 >= 0)
                        {
                            // Particle handles are plain ints with no null state, so existence is
                            // checked through the native using the stored handle.
                            if (!Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, Mod_PTFX[i - 1]))
                            {
                                Mod_PTFX.RemoveAt(i - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared static registries filled by the Create helpers, pruned by OnTick and emptied into
        /// the world's delete calls by OnShutdown; because they are static, any code calling the
        /// helpers adds to the same lists.
        /// </summary>
        public static List<int> Mod_PTFX = new List<int>();
        public static List<Camera> Mod_Cameras = new List<Camera>();
        public static List<Blip> Mod_Blips = new List<Blip>();
        public static List<Vehicle> Mod_Vehicles = new List<Vehicle>();
        public static List<Ped> Mod_Peds = new List<Ped>();
        public static List<Prop> Mod_Props = new List<Prop>();

        #region Model handling

        /// <summary>
        /// Requests the model with a 250 ms timeout; if it is valid and in the CD image, waits in 1
        /// ms steps until loaded with no upper limit, otherwise marks it no longer needed and still
        /// returns it, so callers should check it is loaded before use.
        /// </summary>
        public static Model RequestModel(string modelName)
        {
            var Model = new Model(modelName);
            Model.Request(250);
            if (Model.IsInCdImage && Model.IsValid)
            {
                while (!Model.IsLoaded) Wait(1);
                return Model;
            }
            else
            {
                Model.MarkAsNoLongerNeeded();
                return Model;
            }
        }

        /// <summary>
        /// Same loading rules as the name-based overload, keyed by vehicle hash.
        /// </summary>
        public static Model RequestModel(VehicleHash vehicleHash)
        {
            var Model = new Model(vehicleHash);
            Model.Request(250);
            if (Model.IsInCdImage && Model.IsValid)
            {
                while (!Model.IsLoaded) Wait(1);
                return Model;
            }
            else
            {
                Model.MarkAsNoLongerNeeded();
                return Model;
            }
        }

        /// <summary>
        /// Same loading rules, keyed by a raw model hash.
        /// </summary>
        public static Model RequestModel(int modelHash)
        {
            var Model = new Model(modelHash);
            Model.Request(250);
            if (Model.IsInCdImage && Model.IsValid)
            {
                while (!Model.IsLoaded) Wait(1);
                return Model;
            }
            else
            {
                Model.MarkAsNoLongerNeeded();
                return Model;
            }
        }

        #endregion Model handling

        #region Creation Methods

        // This function creates a camera, and also adds it to a collection (for mod cleanup) and returns it in one step
        public static Camera CreateCamera(Vector3 position, Vector3 Rotation, float fov)
        {
            Camera camera = World.CreateCamera(position, Rotation, fov);
            Mod_Cameras.Add(camera);
            return camera;
        }

        public static int CreatePTFX_LoopedOnEntityBone(string effectName, Entity entity, float xOffset, float yOffset, float zOffset, float xRot, float yRot, float zRot, int boneIndex, float scale, bool xAxis, bool yAxis, bool zAxis)
        {
            // The returned handle is registered so OnTick can test it with
            // DOES_PARTICLE_FX_LOOPED_EXIST and shutdown can remove it.
            int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, effectName, entity, xOffset, yOffset, zOffset, xRot, yRot, zRot, boneIndex, scale, xAxis, yAxis, zAxis);
            Mod_PTFX.Add(handle);
            return handle;
        }

        public static int CreatePTFX_LoopedOnEntityBone(string effectName, Entity entity, double xOffset, double yOffset, double zOffset, double xRot, double yRot, double zRot, int boneIndex, double scale, bool xAxis, bool yAxis, bool zAxis)
        {
            // The native takes floats, so each double is narrowed with a cast before the call;
            // otherwise identical to the float overload.
            int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, effectName, entity, (float)xOffset, (float)yOffset, (float)zOffset, (float)xRot, (float)yRot, (float)zRot, boneIndex, (float)scale, xAxis, yAxis, zAxis);
            Mod_PTFX.Add(handle);
            return handle;
        }

        public static int CreatePTFX_LoopedOnEntity(string effectName, Entity entity, float xOffset, float yOffset, float zOffset, float xRot, float yRot, float zRot, float scale, bool xAxis, bool yAxis, bool zAxis)
        {
            // Same registration as the bone variant, attaching to the entity itself rather than a
            // bone.
            int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY, effectName, entity, xOffset, yOffset, zOffset, xRot, yRot, zRot, scale, xAxis, yAxis, zAxis);
            Mod_PTFX.Add(handle);
            return handle;
        }

        public static int CreatePTFX_LoopedOnEntity(string effectName, Entity entity, double xOffset, double yOffset, double zOffset, double xRot, double yRot, double zRot, double scale, bool xAxis, bool yAxis, bool zAxis)
        {
            // Double arguments are cast to float before the call, as in the other double
            // overloads.
            int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY, effectName, entity, (float)xOffset, (float)yOffset, (float)zOffset, (float)xRot, (float)yRot, (float)zRot, (float)scale, xAxis, yAxis, zAxis);
            Mod_PTFX.Add(handle);
            return handle;
        }

        public static int CreatePTFX_LoopedAtCoord(string effectName, float x, float y, float z, float xRot, float yRot, float zRot, float scale, bool xAxis, bool yAxis, bool zAxis, bool p11)
        {
            // Places the effect at fixed world coordinates rather than on an entity; p11 is passed
            // through unchanged.
            int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, effectName, x, y, z, xRot, yRot, zRot, scale, xAxis, yAxis, zAxis, p11);
            Mod_PTFX.Add(handle);
            return handle;
        }

        public static int CreatePTFX_LoopedAtCoord(string effectName, double x, double y, double z, double xRot, double yRot, double zRot, double scale, bool xAxis, bool yAxis, bool zAxis, bool p11)
        {
            // Double arguments are cast to float before the call.
            int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, effectName, (float)x, (float)y, (float)z, (float)xRot, (float)yRot, (float)zRot, (float)scale, xAxis, yAxis, zAxis, p11);
            Mod_PTFX.Add(handle);
            return handle;
        }

        public static Blip CreateBlip(Vector3 position)
        {
            // Registers the blip so it is deleted on shutdown unless already removed from the
            // world.
            Blip Blip = World.CreateBlip(position);
            Mod_Blips.Add(Blip);
            return Blip;
        }

        public static Blip CreateBlip(Vector3 position, float radius)
        {
            // The radius overload creates an area blip around the position instead of a point
            // blip.
            Blip Blip = World.CreateBlip(position, radius);
            Mod_Blips.Add(Blip);
            return Blip;
        }

        public static Ped CreatePed(Model model, Vector3 position)
        {
            // Registers the ped; the model should already be loaded, for example through
            // RequestModel.
            Ped Ped = World.CreatePed(model, position);
            Mod_Peds.Add(Ped);
            return Ped;
        }

        public static Ped CreatePed(Model model, Vector3 position, float heading)
        {
            // Same as the overload above, with an initial heading.
            Ped Ped = World.CreatePed(model, position, heading);
            Mod_Peds.Add(Ped);
            return Ped;
        }

        public static Ped CreateRandomPed(Vector3 position)
        {
            // The ped's model is chosen by the game, so no model needs loading first.
            Ped Ped = World.CreateRandomPed(position);
            Mod_Peds.Add(Ped);
            return Ped;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position)
        {
            // Registers the vehicle for pruning and shutdown deletion.
            Vehicle Vehicle = World.CreateVehicle(model, position);
            Mod_Vehicles.Add(Vehicle);
            return Vehicle;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading)
        {
            // Same as the overload above, with an initial heading.
            Vehicle Vehicle = World.CreateVehicle(model, position, heading);
            Mod_Vehicles.Add(Vehicle);
            return Vehicle;
        }

        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            // Registers the prop; dynamic and placeOnGround are passed straight to
            // World.CreateProp.
            Prop Prop = World.CreateProp(model, position, dynamic, placeOnGround);
            Mod_Props.Add(Prop);
            return Prop;
        }

        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround)
        {
            // Same as the overload above, with an explicit rotation.
            Prop Prop = World.CreateProp(model, position, rotation, dynamic, placeOnGround);
            Mod_Props.Add(Prop);
            return Prop;
        }

        public static Prop CreateAmbientPickup(PickupType type, Vector3 position, Model model, int value)
        {
            // Ambient pickups are Props, so they go into Mod_Props and are pruned and deleted like
            // any other prop.
            Prop Prop = World.CreateAmbientPickup(type, position, model, value);
            Mod_Props.Add(Prop);
            return Prop;
        }

        #endregion Creation Methods
    }
}
