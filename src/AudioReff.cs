/*
 * Holds the data for one spoken line: the Gxt value, one or more sentence IDs and the sentence
 * picked from them, a map from ped keys to speaker names, and playback flags. Each constructor
 * fills a different subset, and any property it does not set keeps its initializer, so a
 * default-constructed instance has "null" as AudioLine and X24_OSCAR as Talker.
 */
using System.Collections.Generic;

namespace LandeLor
{
    public class AudioReff
    {
        public bool IsPlaying { get; set; }
        public bool JustFinished { get; set; }

        public string Gxt { get; set; }

        public string PickedSentance { get; set; }
        public List<string> SentanceStringID { get; set; } = new List<string>();
        public List<string> SentanceStringIDRaw { get; set; } = new List<string>();
        public Dictionary<int, string> PedsTalkers { get; set; } = new Dictionary<int, string>();
        /// <summary>
        /// Unlike the other collections this one starts as null rather than empty, so readers must
        /// null-check it before use.
        /// </summary>
        public Dictionary<int, int> OveridePedSpeakers { get; set; } = null;
        public string AudioLine { get; set; } = "null";
        public string Talker { get; set; } = "X24_OSCAR";

        public AudioReff()
        {
        }

        /// <summary>
        /// The single stringID becomes both the only entry of SentanceStringID and PickedSentance;
        /// the Talkers dictionary reference is stored, so later changes to the caller's dictionary
        /// show up here.
        /// </summary>
        public AudioReff(string gxt, Dictionary<int, string> Talkers, string stringID, List<string> subtitle)
        {
            Gxt = gxt;
            SentanceStringID.Clear();
            SentanceStringID.Add(stringID);
            PickedSentance = stringID;
            PedsTalkers = Talkers;
        }

        public AudioReff(string gxt, Dictionary<int, string> Talkers, string stringID, List<string> stringRaw, List<string> subtitle)
        {
            SentanceStringIDRaw = stringRaw;
            Gxt = gxt;
            SentanceStringID.Clear();
            SentanceStringID.Add(stringID);
            PickedSentance = stringID;
            PedsTalkers = Talkers;
        }

        /// <summary>
        /// The whole list is copied into SentanceStringID, but PickedSentance is not set and stays
        /// null until a caller picks one.
        /// </summary>
        public AudioReff(string gxt, List<string> stringID, Dictionary<int, string> Talkers)
        {
            Gxt = gxt;
            SentanceStringID.Clear();
            SentanceStringID.AddRange(stringID);
            PedsTalkers = Talkers;
        }

        /// <summary>
        /// Sets only Talker and AudioLine; the Gxt and sentence fields keep their defaults.
        /// </summary>
        public AudioReff(string stringID, string T)
        {
            Talker = T;
            AudioLine = stringID;
        }
    }
}
