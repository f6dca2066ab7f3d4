/*
 * Opens Profile for a given viewer and member through OpenProfile and checks the details shown,
 * which buttons that viewer may use, and what Stored() reads back after likes, info reads and
 * deletes. One test lowers the Android SDK version to show chat refused on Lollipop, and one
 * starts from a notification to check where Back leads.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xunit;

namespace AndroidPD.Tests
{
    public class ProfileTests : DeviceTest
    {
        [Fact]
        public void ShowsTheMemberWithDistanceInTheViewersUnit()
        {
            OpenProfile(Admin, Anna);
            Assert.Equal("anna", Text("UserNametextView"));
            // The same member seen by Carol shows miles, so the distance unit follows the viewer.
            Assert.Equal("34 km", Text("AfstandtextView"));
            // Age builds the expected years from the birth date when the test runs, so the text
            // stays right over time.
            Assert.Equal(Age(1992, 3, 15) + " years", Text("LeeftijdtextView"));
            Assert.Equal("woman (utrecht)", Text("Geaardheidtext"));
            Assert.Equal(2, Device.Find<ImageView>("imagePerson").Bitmap.Width);
            Assert.True(Device.Find<Button>("photos").Enabled);
            Assert.False(Device.Find<View>("progressBarProfile").IsShown);

            OpenProfile(Carol, Anna);
            Assert.Equal("30 mi", Text("AfstandtextView"));

            // For Bob the distance is unknown, the text after his gender is empty, leaving a
            // trailing space, and photos is disabled.
            OpenProfile(Admin, Bob);
            Assert.Equal("? km", Text("AfstandtextView"));
            Assert.Equal("man ", Text("Geaardheidtext"));
            Assert.False(Device.Find<Button>("photos").Enabled);
        }

        [Fact]
        public void UnknownMemberIsNoLongerActive()
        {
            // An ID that matches no member gives the inactive toast.
            OpenProfile(Admin, "00000000-0000-0000-0000-0000000000ff");

            Assert.Contains("Member is no longer active.", Device.Toasts);
            // The info, chat, like and photos buttons are all disabled for such a member.
            Assert.Equal("profiel is disabled", Device.Tap("profiel"));
            Assert.False(Device.Find<Button>("chat").Enabled || Device.Find<Button>("like").Enabled || Device.Find<Button>("photos").Enabled);
        }

        [Fact]
        public void HeartIsRecorded()
        {
            OpenProfile(Admin, Carol);
            Tap("like");

            Assert.Equal("Heart sent!", Device.Toasts.Last());
            // The stored favorite runs from the viewer (VanID) to the liked member (NaarID).
            Assert.Contains(Stored().Favorites, f => f.VanID == Admin && f.NaarID == Carol);
        }

        [Fact]
        public void ChatOpensTheContactButNotOnLollipop()
        {
            OpenProfile(Anna, Admin);
            Tap("chat");
            Assert.Equal(new[] { Anna, AdminAnnaChat, "anna", Admin, "AdminUser01" }, Device.Top.Intent.Extras.GetStringArrayList("MessageHolder"));

            // Setting SdkInt to Lollipop makes the same tap keep Profile on top with an upgrade
            // toast.
            Build.VERSION.SdkInt = BuildVersionCodes.Lollipop;
            OpenProfile(Anna, Admin);
            Tap("chat");
            Assert.IsType<Profile>(Device.Top);
            Assert.Equal("Please upgrade to higher version of Android to chat.", Device.Toasts.Last());
        }

        [Fact]
        public void InfoCostsOneCreditOnce()
        {
            OpenProfile(Anna, Carol);
            // The first tap shows the info and leaves Anna 4 credits, both in the toast and in
            // storage.
            Tap("profiel");
            Assert.True(Device.Find<TextView>("InfoText").IsShown);
            Assert.Equal("Credits left = 4", Device.Toasts.Last());
            Assert.Equal(4, Stored().Members.Single(m => m.Id == Anna).Credits);

            // A second tap hides the info again without charging another credit.
            Tap("profiel");
            Assert.False(Device.Find<TextView>("InfoText").IsShown);
            Assert.Equal(4, Stored().Members.Single(m => m.Id == Anna).Credits);

            // Bob's tap gives only the refusal toast, and the info stays hidden.
            OpenProfile(Bob, Anna);
            Tap("profiel");
            Assert.Equal(new[] { "Not enough credits to read the info." }, Device.Toasts);
            Assert.False(Device.Find<TextView>("InfoText").IsShown);
        }

        [Fact]
        public void OnlyTheAdminDeletesAMember()
        {
            OpenProfile(Anna, Bob);
            // For a non-admin viewer the delete button is hidden.
            Assert.Equal("delete is hidden", Device.Tap("delete"));

            OpenProfile(Admin, Bob);
            Tap("delete");
            // Confirming the dialog with YES deletes Bob, toasts it and removes him from stored
            // members.
            Assert.Null(Device.PressDialog("YES"));

            Assert.Equal("This account is deleted", Device.Toasts.Last());
            Assert.DoesNotContain(Stored().Members, m => m.Id == Bob);
        }

        [Fact]
        public void NotificationOpensTheMemberAndBackTheMatches()
        {
            // With Admin saved, a notification whose value names carol opens her profile, and Back
            // leads to MatchList with Admin as the last ID.
            helper.SaveKey("ID", Admin);
            Device.Start(typeof(MainActivity));
            Device.Notify("Profile", "customParam", "match: carol");
            Assert.Equal("carol", Text("UserNametextView"));

            Device.Back();
            Assert.IsType<MatchList>(Device.Top);
            Assert.Equal(Admin, Device.Top.Intent.Extras.GetStringArrayList("I_Ds").Last());
        }
    }
}
