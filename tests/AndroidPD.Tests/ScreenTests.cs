/*
 * Checks the screens reached after login or a profile: the match list, chat, photos and
 * registration. Asserts match a fragment of the Device.Screen() text, so names or messages must
 * appear in the given order as neighbouring text views.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using Xunit;

namespace AndroidPD.Tests
{
    public class ScreenTests : DeviceTest
    {
        [Fact]
        public void MatchListOpensTheTappedMembersProfile()
        {
            Login("AdminUser01", "1234");
            // Anna, carol and bob are listed in this order; tapping carol opens her profile with
            // the viewer and member IDs.
            Assert.Contains("- TextView \"anna\"\n  - TextView \"carol\"\n  - TextView \"bob\"\n", Device.Screen());
            Tap("carol");

            Assert.IsType<Profile>(Device.Top);
            Assert.Equal(new[] { Admin, Carol }, Device.Top.Intent.Extras.GetStringArrayList("I_Ds"));
            Assert.Equal("carol", Text("UserNametextView"));
        }

        [Fact]
        public void ChatShowsTheMessagesOrNone()
        {
            OpenProfile(Anna, Admin);
            Tap("chat");
            Assert.Equal("AdminUser01", Text("UserNameText"));
            // Each message line shows the sender's name, a colon and the text.
            Assert.Contains("- TextView \"AdminUser01: Hi anna!\"\n  - TextView \"anna: Hello Admin!\"\n", Device.Screen());

            OpenProfile(Carol, Bob);
            Tap("chat");
            Assert.Equal("bob", Text("UserNameText"));
            // Carol and bob have no messages, so a single placeholder line shows.
            Assert.Contains("- TextView \"No messages yet.\"\n", Device.Screen());
        }

        [Fact]
        public void PhotosShowsTheMembersPhoto()
        {
            OpenProfile(Admin, Anna);
            Tap("photos");

            Assert.IsType<Photos>(Device.Top);
            Assert.Equal(1, Device.Find<ImageView>("imageView").Bitmap.Height);
        }

        [Fact]
        public void MyProfileRegistersANewMemberWhoCanLogIn()
        {
            Device.Start(typeof(MainActivity));
            Tap("buttonMainRegister");
            Type("txtMyUserName", "anna");
            Type("txtMyPinCode", "5555");
            Tap("btnSave");
            // A taken name is refused with a toast, and the entered PIN stays for the retry.
            Assert.Equal("This user name is taken, choose another please.", Device.Toasts.Last());

            Type("txtMyUserName", "dave");
            Tap("btnSave");
            Assert.IsType<MatchList>(Device.Top);
            // A free name saves the member and opens MatchList with the saved ID as the last
            // entry.
            Assert.Equal(helper.GetStringFromKey("ID"), Device.Top.Intent.Extras.GetStringArrayList("I_Ds").Last());

            // Clearing the saved ID forces the form, where the new name and PIN log in.
            new Helper().DeleteKeyAndString("ID");
            Login("dave", "5555");
            Assert.IsType<MatchList>(Device.Top);
        }
    }
}
