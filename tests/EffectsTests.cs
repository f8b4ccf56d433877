/*
 * Tests the vehicle fade effect and GlobalHelper's tracking of vehicles, blips and looped particle
 * effects. The first test steps the host in 10 ms frames and samples one vehicle's opacity each
 * frame. The second lets time pass so the helper drops what no longer exists, then aborts every
 * script. It then checks that the cleanup removed what the helper created and restored the player.
 */
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;

namespace LandeLor.Tests
{
    public class EffectsTests
    {
        [Fact]
        public void FadeEffectFlickersThreeTimesThenDeletesOrLeavesTheFinalAlpha()
        {
            TestGame.Start(false);
            Vehicle deleted = new Vehicle(new Model(VehicleHash.Adder));
            Vehicle kept = new Vehicle(new Model(VehicleHash.Adder));
            Vehicle hidden = new Vehicle(new Model(VehicleHash.Adder));
            // The three effects are set up so that deleted is removed, kept ends at alpha 100, and
            // hidden, given -1, ends at opacity 0.
            EntityFlickerEffect.VehicleFadeEffects.Add(new EntityFlickerEffect.FadeEffect(deleted, false, 0));
            EntityFlickerEffect.VehicleFadeEffects.Add(new EntityFlickerEffect.FadeEffect(kept, true, 100));
            EntityFlickerEffect.VehicleFadeEffects.Add(new EntityFlickerEffect.FadeEffect(hidden, true, -1));
            List<int> opacities = new List<int>();
            // 40 frames of 10 ms give the effects 400 ms, in which exactly three sampled frames
            // must show opacity 0.
            for (int frame = 0; frame < 40; frame++)
            {
                Host.Wait(10);
                opacities.Add(deleted.Opacity);
            }

            Assert.Equal(3, opacities.Count(opacity => opacity == 0));
            Assert.False(deleted.Exists());
            Assert.True(kept.Exists());
            Assert.Equal(100, kept.Opacity);
            Assert.Equal(0, hidden.Opacity);
            Assert.Empty(EntityFlickerEffect.VehicleFadeEffects);
        }

        [Fact]
        public void GlobalHelperDropsWhatIsGoneAndCleansUpWhenAborted()
        {
            TestGame.Start(false);
            Vehicle gone = GlobalHelper.CreateVehicle(GlobalHelper.RequestModel(VehicleHash.Adder), Vector3.Zero);
            Vehicle vehicle = GlobalHelper.CreateVehicle(GlobalHelper.RequestModel("zentorno"), Vector3.Zero, 0f);
            Blip blip = GlobalHelper.CreateBlip(Vector3.Zero, 5f);
            // The stub hands out particle handles from a rising counter and keeps live ones in a
            // set, so removing this one below makes DOES_PARTICLE_FX_LOOPED_EXIST false for it.
            int removed = GlobalHelper.CreatePTFX_LoopedOnEntity("scr_fire", vehicle, 0f, 0f, 0f, 0f, 0f, 0f, 1f, false, false, false);
            int effect = GlobalHelper.CreatePTFX_LoopedAtCoord("scr_fire", 0f, 0f, 0f, 0f, 0f, 0f, 1f, false, false, false, false);
            gone.Delete();
            Function.Call(Hash.REMOVE_PARTICLE_FX, removed, false);
            // After this wait the asserts expect the deleted vehicle and the removed effect to be
            // gone from the helper's lists, while the live ones stay.
            Host.Wait(150010);

            Assert.DoesNotContain(gone, GlobalHelper.Mod_Vehicles);
            Assert.Contains(vehicle, GlobalHelper.Mod_Vehicles);
            Assert.DoesNotContain(removed, GlobalHelper.Mod_PTFX);
            Assert.Contains(effect, GlobalHelper.Mod_PTFX);

            // The player is put into a changed state so the asserts after the abort show that each
            // property was reset.
            Game.Player.Character.IsPositionFrozen = true;
            Game.Player.Character.IsVisible = false;
            Game.Player.Character.Opacity = 0;
            // Aborting every script the host started runs their cleanup, which must remove the
            // vehicle, blip and effect created through the helper.
            Host.Scripts.ForEach(script => script.Abort());
            Assert.False(vehicle.Exists());
            Assert.False(blip.Exists());
            Assert.False(Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, effect));
            Assert.False(Game.Player.Character.IsPositionFrozen);
            Assert.True(Game.Player.Character.IsVisible);
            Assert.Equal(255, Game.Player.Character.Opacity);
        }
    }
}
