/*
 * Exercises the app's Helper against the file-backed Service1 and the seed data from DeviceTest.
 * It checks photo scaling and the byte round trip, stored keys outliving a Helper, PIN login,
 * profile distances, match paging, hearts in both directions, chat lists and messages, concurrent
 * photo loading, and credit changes. Expected distances are great-circle kilometres between the
 * seed coordinates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using AndroidPD.PhotoDatingServiceCloud;
using Java.Nio;
using Xunit;

namespace AndroidPD.Tests
{
    public class HelperTests : DeviceTest
    {
        [Fact]
        public void GetPhotosScalesToFiveHundredAndThumbKeepingRatioAndBytesComeBackAsTheSamePixels()
        {
            // A landscape and a portrait case: 1000x400 has its long side scaled to 500 (500x200)
            // and to 150 for the thumb (150x60), keeping the 2.5 ratio.
            foreach (var (w, h, w500, h500, wThumb, hThumb) in new[] { (1000, 400, 500, 200, 150, 60), (400, 1000, 200, 500, 60, 150) })
            {
                byte[] rgba = new byte[w * h * 4];
                for (int i = 0; i < w * h; i++)
                {
                    // Red holds x and green holds y, both wrapped by the byte cast (x 300 becomes
                    // 44), so every scaled pixel shows which source pixel it was taken from.
                    rgba[i * 4] = (byte)(i % w);
                    rgba[i * 4 + 1] = (byte)(i / w);
                    rgba[i * 4 + 2] = 7;
                    rgba[i * 4 + 3] = 255;
                }
                Bitmap source = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
                source.CopyPixelsFromBuffer(ByteBuffer.Wrap(rgba));

                FotoItem[] photos = helper.GetPhotos(source);

                Assert.Equal(new[] { w500, h500, wThumb, hThumb }, new int[] { photos[0].Width, photos[0].Height, photos[1].Width, photos[1].Height });
                int[] pixels = new int[w500 * h500];
                helper.BytesToBitmap(photos[0]).GetPixels(pixels, 0, w500, 0, 0, w500, h500);
                // Halved: pixel (x, y) is the source's (2x, 2y).
                Assert.Equal(Enumerable.Range(0, w500 * h500).Select(i => 255 << 24 | (2 * (i % w500) % 256) << 16 | (2 * (i / w500) % 256) << 8 | 7), pixels);
            }
        }

        [Fact]
        public void SavedKeyOutlastsTheHelperUntilDeleted()
        {
            helper.SaveKey("ID", Anna);
            // A separate Helper reads what the first one saved, so keys are stored in the
            // preferences folder rather than in the instance.
            Assert.Equal(Anna, new Helper().GetStringFromKey("ID"));

            new Helper().DeleteKeyAndString("ID");
            // After deletion the lookup gives an empty string, not null.
            Assert.Equal("", helper.GetStringFromKey("ID"));
        }

        [Fact]
        public void GetIDAnswersTheMemberForTheRightPinOnly()
        {
            Assert.Equal(new Guid(Anna), helper.GetID("anna", "1111"));
            // A wrong PIN makes CheckPin answer Guid.Empty's string, which comes back as
            // Guid.Empty.
            Assert.Equal(Guid.Empty, helper.GetID("anna", "1112"));
        }

        [Fact]
        public void PersoonLookupsGiveDistanceOrUnknown()
        {
            Assert.Equal("anna", helper.GetPersoonByID(new Guid(Anna)).UserName);
            // An unknown ID makes Service1 throw "Member not found", and the test expects null
            // here.
            Assert.Null(helper.GetPersoonByID(Guid.NewGuid()));

            // Amsterdam (52.3676, 4.9041) to Utrecht (52.0907, 5.1214): the haversine value is
            // about 7.19e-6, so 2 × 6371 × asin(sqrt) ≈ 34.2, which rounds to 34.
            Assert.Equal(34, helper.GetPersoonByIDProfile(new Guid(Anna), new Guid(Admin)).Afstand);
            Assert.Equal(22222, helper.GetPersoonByIDProfile(new Guid(Bob), new Guid(Admin)).Afstand);
            // For an unknown member the profile lookup is expected to give an object with no user
            // name, not null.
            Assert.Null(helper.GetPersoonByIDProfile(Guid.NewGuid(), new Guid(Admin)).UserName);
        }

        [Fact]
        public async Task MatchesComeNearestFirstInRows()
        {
            Persoon admin = helper.GetPersoonByID(new Guid(Admin));

            // Seen from Admin: anna is at 34 km, carol at about 57 km (Rotterdam) and bob at
            // 22222, so the nearest-first order is anna, carol, bob.
            Assert.Equal(new[] { "anna", "carol", "bob" }, (await helper.GetMatches(admin, 0, 10)).Select(p => p.UserName));
            // Rows 1 to 2 of that order hold one member, as Skip(1).Take(2 − 1) gives, which is
            // carol.
            Assert.Equal(new[] { "carol" }, helper.GetMoreMatches(admin, 1, 2).Select(p => p.UserName));
        }

        [Fact]
        public async Task HeartsAreSentAndReceived()
        {
            // Adds Admin → Carol beside the seeded Anna → Admin, so Admin has sent one heart
            // (carol) and received one (anna), and Carol has received one (AdminUser01).
            new Service1().SetFavorietAsync(Admin, Carol, "key");

            Assert.Equal(new[] { "carol" }, helper.GetHeartsSend(Admin).Select(p => p.UserName));
            Assert.Equal(new[] { "carol" }, (await helper.GetHeartsSendAsync(Admin)).Select(p => p.UserName));
            Assert.Equal(new[] { "anna" }, helper.GetHeartsReceived(Admin).Select(p => p.UserName));
            Assert.Equal(new[] { "AdminUser01" }, (await helper.GetHeartsReceivedAsync(Carol)).Select(p => p.UserName));
        }

        [Fact]
        public async Task ChatListGivesTheContactsTheirMembersAndMessages()
        {
            Contact[] contacts = helper.GetChatList(Anna, "anna");
            Assert.Equal(AdminAnnaChat, contacts.Single().Index);
            // The seeded contact runs from Admin to Anna, so for Anna the other side is
            // AdminUser01.
            Assert.Equal("AdminUser01", contacts[0].UserNameOther);

            Persoon[] others = await helper.GetChatListAsync(Anna, contacts.Length, contacts);
            Assert.Equal("AdminUser01", others.Single().UserName);
            // Admin seen from Anna is again 34 km.
            Assert.Equal(34, others[0].Afstand);

            Message[] messages = await helper.GetMessageList(new[] { Admin, AdminAnnaChat, "AdminUser01", Anna, "anna" }.ToList());
            // Messages come back in the order they were stored for that contact index.
            Assert.Equal(new[] { "Hi anna!", "Hello Admin!" }, messages.Select(m => m.Tekst));
        }

        [Fact]
        public async Task EachPhotoCallGivesItsOwnMembersPhotoOrNone()
        {
            Assert.Equal(2, (await helper.GetBitmapPhoto(Anna)).Width);
            Assert.Null(await helper.GetBitmapPhoto(Bob));

            // A hundred overlapping calls alternate Anna (width 2) and Carol (width 1); expecting
            // 2 − i % 2 checks that each task gets its own member's photo and not one meant for
            // another call.
            Bitmap[] photos = await Task.WhenAll(Enumerable.Range(0, 100).Select(i => helper.GetBitmapPhoto(i % 2 == 0 ? Anna : Carol)));
            Assert.Equal(Enumerable.Range(0, 100).Select(i => 2 - i % 2), photos.Select(p => p.Width));
        }

        [Fact]
        public void AddCreditsAddsAndStopsAtZeroWithoutTheService()
        {
            Persoon bob = helper.GetPersoonByID(new Guid(Bob));
            helper.AddCredits(bob, 2);
            // Bob's seeded 1 credit plus 2 is saved as 3.
            Assert.Equal(3, Stored().Members.Single(m => m.Id == Bob).Credits);

            helper.AddCredits(bob, -5);
            // Taking 5 from 3 leaves the local Persoon at 0, while the stored value stays 3, as
            // the test name puts it.
            Assert.Equal(0, bob.Credits);
            Assert.Equal(3, Stored().Members.Single(m => m.Id == Bob).Credits);
        }
    }
}
