// A working replacement of the PhotoDating cloud service (the client the app calls, Service1), written from this app's calls; it stores everything in the JSON file that PHOTODATING_DATA names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace AndroidPD.PhotoDatingServiceCloud
{
    public class Persoon
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public int Credits { get; set; }
        public bool IsMiles { get; set; }
        public short Afstand { get; set; }
        public DateTime GeboorteDatum { get; set; }
        public string Stad { get; set; }
        public bool Vrouw { get; set; }
        public bool Man { get; set; }
        public bool Other { get; set; }
        public bool ExtraFotos { get; set; }
        public string Omschrijving { get; set; }
    }

    public class FotoItem
    {
        public byte[] ByteContainer { get; set; }
        public short Width { get; set; }
        public short Height { get; set; }
        public bool WidthSpecified { get; set; }
        public bool HeightSpecified { get; set; }
    }

    public class PhotoItemPlus : FotoItem
    {
    }

    public class Contact
    {
        public string Index { get; set; }
        public string VanID { get; set; }
        public string NaarID { get; set; }
        public string UserNameVan { get; set; }
        public string UserNameNaar { get; set; }
        public string UserNameOther { get; set; }
    }

    public class Message
    {
        public string VanID { get; set; }
        public string Tekst { get; set; }
    }

    public class Member : Persoon
    {
        public string Pin { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public FotoItem Photo { get; set; }
        public FotoItem Thumb { get; set; }
    }

    public class Favorite
    {
        public string VanID { get; set; }
        public string NaarID { get; set; }
    }

    public class StoredContact
    {
        public string Index { get; set; }
        public string VanID { get; set; }
        public string NaarID { get; set; }
    }

    public class StoredMessage
    {
        public string Index { get; set; }
        public string VanID { get; set; }
        public string Tekst { get; set; }
    }

    public class Store
    {
        public List<Member> Members { get; set; } = new List<Member>();
        public List<Favorite> Favorites { get; set; } = new List<Favorite>();
        public List<StoredContact> Contacts { get; set; } = new List<StoredContact>();
        public List<StoredMessage> Messages { get; set; } = new List<StoredMessage>();
    }

    public class Service1
    {
        private const short NoDistance = 22222;
        private static readonly object Gate = new object();
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };

        private static string DataPath()
        {
            return Environment.GetEnvironmentVariable("PHOTODATING_DATA") ?? "members.json";
        }

        // Runs action on the store read from the file; writes it back when save is true.
        private static T Use<T>(bool save, Func<Store, T> action)
        {
            lock (Gate)
            {
                string path = DataPath();
                Store store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Options) : new Store();
                T result = action(store);
                if (save)
                {
                    File.WriteAllText(path, JsonSerializer.Serialize(store, Options));
                }
                return result;
            }
        }

        private static void Change(Action<Store> action)
        {
            Use(true, s => { action(s); return 0; });
        }

        private static Member Find(Store store, string ID)
        {
            return store.Members.FirstOrDefault(m => m.Id == ID);
        }

        private static Member FindOrThrow(Store store, string ID)
        {
            return Find(store, ID) ?? throw new Exception("Member not found");
        }

        private static string NameOf(Store store, string ID)
        {
            return Find(store, ID)?.UserName ?? "";
        }

        private static Persoon ToPersoon(Member m, short afstand)
        {
            return new Persoon
            {
                Id = m.Id, UserName = m.UserName, Credits = m.Credits, IsMiles = m.IsMiles, Afstand = afstand,
                GeboorteDatum = m.GeboorteDatum, Stad = m.Stad, Vrouw = m.Vrouw, Man = m.Man, Other = m.Other,
                ExtraFotos = m.ExtraFotos, Omschrijving = m.Omschrijving
            };
        }

        // Whole kilometres along the great circle, or 22222 when a location is missing.
        private static short Distance(Member a, Member b)
        {
            if (a == null || b == null || a.Latitude == null || a.Longitude == null || b.Latitude == null || b.Longitude == null)
            {
                return NoDistance;
            }
            double rad = Math.PI / 180;
            double dLat = (b.Latitude.Value - a.Latitude.Value) * rad;
            double dLon = (b.Longitude.Value - a.Longitude.Value) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Latitude.Value * rad) * Math.Cos(b.Latitude.Value * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return (short)Math.Round(2 * 6371 * Math.Asin(Math.Sqrt(h)));
        }

        public string CheckPin(string UserName, string Pin)
        {
            return Use(false, s => s.Members.FirstOrDefault(m => m.UserName == UserName && m.Pin == Pin)?.Id ?? Guid.Empty.ToString());
        }

        public Persoon GetPersoonByID(string ID)
        {
            return Use(false, s => ToPersoon(FindOrThrow(s, ID), 0));
        }

        public Persoon GetPersonByIDProfile(string ID, string IDVan)
        {
            return Use(false, s =>
            {
                Member member = FindOrThrow(s, ID);
                return ToPersoon(member, Distance(member, Find(s, IDVan)));
            });
        }

        public Persoon[] GetMatchesPerRow(Persoon Persoon, int Min, bool MinSpecified, int Max, bool MaxSpecified)
        {
            return Use(false, s =>
            {
                Member self = Find(s, Persoon.Id);
                return s.Members.Where(m => m.Id != Persoon.Id)
                    .Select(m => ToPersoon(m, Distance(self, m)))
                    .OrderBy(p => p.Afstand)
                    .Skip(Min).Take(Max - Min).ToArray();
            });
        }

        public string GetIDByUserNameExtern(string UserName, string key)
        {
            return Use(false, s => s.Members.FirstOrDefault(m => m.UserName == UserName)?.Id);
        }

        public Persoon[] GetFavorites(string ID, string key)
        {
            return Use(false, s => s.Favorites.Where(f => f.VanID == ID).Select(f => Find(s, f.NaarID))
                .Where(m => m != null).Select(m => ToPersoon(m, 0)).ToArray());
        }

        public Persoon[] GetOtherFavorites(string ID, string key)
        {
            return Use(false, s => s.Favorites.Where(f => f.NaarID == ID).Select(f => Find(s, f.VanID))
                .Where(m => m != null).Select(m => ToPersoon(m, 0)).ToArray());
        }

        public void SetFavorietAsync(string ID, string IDOther, string key)
        {
            Change(s =>
            {
                if (!s.Favorites.Any(f => f.VanID == ID && f.NaarID == IDOther))
                {
                    s.Favorites.Add(new Favorite { VanID = ID, NaarID = IDOther });
                }
            });
        }

        public Contact[] GetContacts(string key, string ID, string UserName)
        {
            return Use(false, s => s.Contacts.Where(c => c.VanID == ID || c.NaarID == ID).Select(c => new Contact
            {
                Index = c.Index, VanID = c.VanID, NaarID = c.NaarID,
                UserNameVan = NameOf(s, c.VanID), UserNameNaar = NameOf(s, c.NaarID),
                UserNameOther = NameOf(s, c.VanID == ID ? c.NaarID : c.VanID)
            }).ToArray());
        }

        public string GetContactID(string ID, string IDOther, string key)
        {
            return Use(false, s => s.Contacts.FirstOrDefault(c => (c.VanID == ID && c.NaarID == IDOther) || (c.VanID == IDOther && c.NaarID == ID))?.Index
                ?? Guid.Empty.ToString());
        }

        public Message[] GetBerichten(string key, string ContactID, string VanID)
        {
            return Use(false, s => s.Messages.Where(m => m.Index == ContactID).Select(m => new Message { VanID = m.VanID, Tekst = m.Tekst }).ToArray());
        }

        public FotoItem GetThumb(string UserName)
        {
            return Use(false, s => s.Members.FirstOrDefault(m => m.UserName == UserName)?.Thumb ?? new FotoItem());
        }

        public FotoItem GetPasPhotoData(string ID)
        {
            return Use(false, s => Find(s, ID)?.Photo ?? new FotoItem());
        }

        public FotoItem GetChatPhotoData(string ID)
        {
            return Use(false, s => Find(s, ID)?.Thumb ?? new FotoItem());
        }

        public void AddCredits(int Aantal, bool AantalSpecified, string ID, string UserName, string key)
        {
            Change(s =>
            {
                Member member = Find(s, ID);
                if (member != null)
                {
                    member.Credits += Aantal;
                }
            });
        }

        public void DeleteUser(string key, string ID, string UserName)
        {
            Change(s =>
            {
                HashSet<string> gone = new HashSet<string>(s.Contacts.Where(c => c.VanID == ID || c.NaarID == ID).Select(c => c.Index));
                s.Members.RemoveAll(m => m.Id == ID);
                s.Favorites.RemoveAll(f => f.VanID == ID || f.NaarID == ID);
                s.Contacts.RemoveAll(c => gone.Contains(c.Index));
                s.Messages.RemoveAll(m => gone.Contains(m.Index));
            });
        }

        public string AddPersoon(string UserName, string Pin)
        {
            return Use(true, s =>
            {
                if (s.Members.Any(m => m.UserName == UserName))
                {
                    return Guid.Empty.ToString();
                }
                Member member = new Member { Id = Guid.NewGuid().ToString(), UserName = UserName, Pin = Pin, Stad = "", Omschrijving = "" };
                s.Members.Add(member);
                return member.Id;
            });
        }
    }
}
