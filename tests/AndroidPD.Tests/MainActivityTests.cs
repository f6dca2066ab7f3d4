/*
 * Drives MainActivity through the inherited DeviceTest helpers: launching it, logging in with a
 * user name and PIN, restoring a saved ID and handling an activity result that names a member.
 * Each test checks what the activity shows, its toasts, the saved ID key and the extras handed to
 * the activity that ends up on top.
 */
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Xunit;

namespace AndroidPD.Tests
{
    public class MainActivityTests : DeviceTest
    {
        [Fact]
        public void LaunchAsksToRegisterOrLogIn()
        {
            Device.Start(typeof(MainActivity));

            Assert.IsType<MainActivity>(Device.Top);
            // On a launch with no saved ID, the PIN button shows while the PIN entry layout stays
            // hidden, and no error text is set yet.
            Assert.True(Device.Find<Button>("buttonEnterPin").IsShown);
            Assert.False(Device.Find<LinearLayout>("EnterPinLayout").IsShown);
            Assert.Equal("", Text("textMainError"));
            Assert.Equal(new[] { "Register or fill in your credentials please." }, Device.Toasts);
        }

        [Fact]
        public void LoginRefusesShortPinEmptyNameAndWrongPin()
        {
            // "111" has three characters, one fewer than the four the error asks for, so it is
            // refused before the name is checked.
            Login("anna", "111");
            Assert.Equal("The PIN needs at least 4 characters.", Text("textMainError"));

            // The name is cleared while the PIN is a valid four characters, so only the empty-name
            // check can fail.
            Type("texLoginUserName", "");
            Type("texLoginPIN", "1111");
            Tap("buttonEnterPinOK");
            Assert.Equal("Enter your user name please.", Text("textMainError"));

            // Hiding the register button first lets the last asserts show that a wrong PIN makes
            // it visible again while MainActivity stays on top.
            Device.Find<Button>("buttonMainRegister").Visibility = ViewStates.Gone;
            Type("texLoginUserName", "anna");
            Type("texLoginPIN", "1112");
            Tap("buttonEnterPinOK");
            Assert.Equal("Wrong user name or PIN.", Text("textMainError"));
            Assert.True(Device.Find<Button>("buttonMainRegister").IsShown);
            Assert.IsType<MainActivity>(Device.Top);
        }

        [Fact]
        public void LoginSavesTheIDAndOpensTheMatches()
        {
            Login("anna", "1111");

            Assert.Equal(Anna, helper.GetStringFromKey("ID"));
            Assert.IsType<MatchList>(Device.Top);
            // The logged-in ID reaches MatchList as the only entry of the I_Ds string list.
            Assert.Equal(Anna, Device.Top.Intent.Extras.GetStringArrayList("I_Ds").Single());

            // After going back, a second login passes only the new member's ID, not both.
            Device.Back();
            Type("texLoginUserName", "carol");
            Type("texLoginPIN", "3333");
            Tap("buttonEnterPinOK");
            Assert.Equal(Carol, Device.Top.Intent.Extras.GetStringArrayList("I_Ds").Single());
        }

        [Fact]
        public void SavedLoginOpensTheMatchesUnlessTheMemberIsGone()
        {
            helper.SaveKey("ID", Carol);
            Device.Start(typeof(MainActivity));
            // A saved ID skips the form: the log shows MainActivity starting and then starting
            // MatchList.
            Assert.Equal(new[] { "started MainActivity", "started MatchList" }, Device.Log);
            Device.Back();
            Assert.IsType<MainActivity>(Device.Top);

            // A fresh GUID names no stored member, so the launch stays on MainActivity with the
            // generic error toast.
            helper.SaveKey("ID", Guid.NewGuid().ToString());
            Device.Start(typeof(MainActivity));
            Assert.IsType<MainActivity>(Device.Top);
            Assert.Equal(new[] { "Something went wrong, try again later please." }, Device.Toasts);
        }

        [Fact]
        public void ResultOpensTheChatOrProfileOfTheMemberItNames()
        {
            Device.Start(typeof(MainActivity));
            // Before any login, a result naming a member opens nothing.
            Tap("buttonMainRegister");
            Device.Result("customParam", "Mail=anna");
            Assert.IsType<MainActivity>(Device.Top);

            Login("AdminUser01", "1234");
            // A result with neither key nor value also opens nothing.
            Device.Result(null, null);
            Assert.IsType<MainActivity>(Device.Top);
            Tap("buttonEnterPinOK");
            Device.Result("customParam", "Mail=anna");
            // The Chat extras hold the viewer's ID, the chat ID, the viewer's name, then the named
            // member's ID and name.
            Assert.Equal(new[] { Admin, AdminAnnaChat, "AdminUser01", Anna, "anna" }, Assert.IsType<Chat>(Device.Top).Intent.Extras.GetStringArrayList("MessageHolder"));

            // Removing the saved ID makes the next Login go through the form; admin and carol have
            // no chat, so its ID is the empty GUID.
            helper.DeleteKeyAndString("ID");
            Login("AdminUser01", "1234");
            Device.Result("customParam", "Mail=carol");
            Assert.Equal(new[] { Admin, Guid.Empty.ToString(), "AdminUser01", Carol, "carol" }, Assert.IsType<Chat>(Device.Top).Intent.Extras.GetStringArrayList("MessageHolder"));

            helper.DeleteKeyAndString("ID");
            Login("AdminUser01", "1234");
            // A Profile= value opens the member's profile instead, passing the viewer and member
            // IDs.
            Device.Result("customParam", "Profile=anna");
            Assert.Equal(new[] { Admin, Anna }, Assert.IsType<Profile>(Device.Top).Intent.Extras.GetStringArrayList("I_Ds"));
        }
    }
}
