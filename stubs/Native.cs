// Stand-in for ScriptHookVDotNet 3's native calls into the game: the natives that src/ names.
// Random numbers and particle effects are real; the text, screen and camera natives go to the
// renderer, which is not rebuilt, so they are taken and answer nothing.
using System;
using System.Collections.Generic;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        BEGIN_TEXT_COMMAND_DISPLAY_TEXT,
        CLEAR_FOCUS,
        DISPLAY_TEXT,
        DOES_PARTICLE_FX_LOOPED_EXIST,
        END_TEXT_COMMAND_DISPLAY_TEXT,
        GET_RANDOM_INT_IN_RANGE,
        GET_SCREEN_COORD_FROM_WORLD_COORD,
        REMOVE_PARTICLE_FX,
        RENDER_SCRIPT_CAMS,
        SET_TEXT_COLOUR,
        SET_TEXT_COMPONENT_FORMAT,
        SET_TEXT_SCALE,
        START_PARTICLE_FX_LOOPED_AT_COORD,
        START_PARTICLE_FX_LOOPED_ON_ENTITY,
        START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE,
    }
    public class OutputArgument
    {
        // No native of the stand-in writes to an output argument
        public T GetResult<T>() => default(T);
    }
    public static class Function
    {
        static readonly Random Random = new Random();
        static readonly HashSet<int> ParticleEffects = new HashSet<int>();
        static int LastHandle;

        public static void Call(Hash hash, params object[] arguments)
        {
            Call<object>(hash, arguments);
        }
        public static T Call<T>(Hash hash, params object[] arguments)
        {
            object result = null;
            switch (hash)
            {
                case Hash.GET_RANDOM_INT_IN_RANGE:
                    result = Random.Next((int)arguments[0], (int)arguments[1]);
                    break;
                case Hash.START_PARTICLE_FX_LOOPED_AT_COORD:
                case Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY:
                case Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE:
                    ParticleEffects.Add(++LastHandle);
                    result = LastHandle;
                    break;
                case Hash.DOES_PARTICLE_FX_LOOPED_EXIST:
                    result = ParticleEffects.Contains((int)arguments[0]);
                    break;
                case Hash.REMOVE_PARTICLE_FX:
                    ParticleEffects.Remove((int)arguments[0]);
                    break;
            }
            return result == null ? default(T) : (T)result;
        }
    }
}
