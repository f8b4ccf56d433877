// Stand-in for iFruitAddon2 (not served): the phone keeps its contacts, and a contact that the
// player calls answers once its DialTimeout of game time has passed; nothing is drawn.
using System.Collections.Generic;
using System.Drawing;
using GTA;

namespace iFruitAddon2
{
    public enum SoftKeyIcon
    {
        Fire,
        Police,
        Website,
    }
    public enum ContactIcon
    {
        MP_MorsMutual,
    }
    public class Wallpaper
    {
        public static readonly Wallpaper BadgerDefault = new Wallpaper("BadgerDefault");
        public Wallpaper(string name) { }
    }
    public delegate void ContactAnsweredEvent(iFruitContact contact);
    public class iFruitContact
    {
        public iFruitContact(string name)
        {
            Name = name;
        }
        public event ContactAnsweredEvent Answered;
        public string Name { get; set; }
        public int DialTimeout { get; set; }
        public bool Active { get; set; }
        public ContactIcon Icon { get; set; }
        internal void Answer()
        {
            Answered?.Invoke(this);
        }
    }
    public class CustomiFruit
    {
        iFruitContact Dialling;
        int AnswerTime;

        public Color CenterButtonColor { get; set; }
        public Color LeftButtonColor { get; set; }
        public Color RightButtonColor { get; set; }
        public SoftKeyIcon CenterButtonIcon { get; set; }
        public SoftKeyIcon LeftButtonIcon { get; set; }
        public SoftKeyIcon RightButtonIcon { get; set; }
        public List<iFruitContact> Contacts { get; } = new List<iFruitContact>();
        public bool IsOpen { get; private set; }
        public void SetWallpaper(Wallpaper wallpaper)
        {
        }
        // The player opens the phone and calls a contact
        public void Call(string name)
        {
            IsOpen = true;
            Dialling = Contacts.Find(contact => contact.Active && contact.Name == name);
            AnswerTime = Game.GameTime + (Dialling?.DialTimeout ?? 0);
        }
        public void Update()
        {
            // This stub's Update only answers a pending call, unlike iFruitAddon2, whose Update
            // also draws the phone and reads its controls.
            if (Dialling != null && Game.GameTime >= AnswerTime)
            {
                iFruitContact contact = Dialling;
                Dialling = null;
                contact.Answer();
            }
        }
        public void Close()
        {
            IsOpen = false;
            Dialling = null;
        }
    }
}
