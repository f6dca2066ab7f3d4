/*
 * Gives each test a fresh, isolated world. The instance creates a temporary folder and writes the
 * seed members, favorites, contacts and messages into data.json there. It points PHOTODATING_DATA
 * (the service's store) and ANDROID_DATA (the preferences folder) at that folder and puts the SDK
 * level back to P. Dispose deletes the folder. Parallel tests are switched off for the assembly
 * because the environment variables, the SDK level and the Device stack are process-wide. The
 * static helpers drive the Device and fail the test whenever it answers with an error message
 * instead of null.
 */
using System;
using System.IO;
using System.Text.Json;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidPD.PhotoDatingServiceCloud;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AndroidPD.Tests
{
    // Each test gets its own data file and preferences folder, and a device at the default SDK level.
    public abstract class DeviceTest : IDisposable
    {
        protected const string Admin = "00000000-0000-0000-0000-000000000001";
        protected const string Anna = "00000000-0000-0000-0000-000000000002";
        protected const string Bob = "00000000-0000-0000-0000-000000000003";
        protected const string Carol = "00000000-0000-0000-0000-000000000004";
        protected const string AdminAnnaChat = "00000000-0000-0000-0000-0000000000c1";

        /// <summary>
        /// Seed store: Bob has no coordinates, so any distance involving him comes out as 22222.
        /// Anna and Carol carry a Photo, Anna's 2x1 and Carol's 1x1. Anna has hearted Admin. There
        /// is one Admin–Anna chat whose two messages are stored in this order.
        /// </summary>
        const string Data = @"{""Members"": [
{""Id"": """ + Admin + @""", ""UserName"": ""AdminUser01"", ""Pin"": ""1234"", ""Credits"": 10, ""Latitude"": 52.3676, ""Longitude"": 4.9041, ""Stad"": ""Amsterdam"", ""Man"": true, ""GeboorteDatum"": ""1980-05-01T00:00:00"", ""Omschrijving"": ""The admin.""},
{""Id"": """ + Anna + @""", ""UserName"": ""anna"", ""Pin"": ""1111"", ""Credits"": 5, ""Latitude"": 52.0907, ""Longitude"": 5.1214, ""Stad"": ""Utrecht"", ""Vrouw"": true, ""ExtraFotos"": true, ""GeboorteDatum"": ""1992-03-15T00:00:00"", ""Omschrijving"": ""Loves hiking."",
 ""Photo"": {""ByteContainer"": ""AAD///8AAP8="", ""Width"": 2, ""Height"": 1}},
{""Id"": """ + Bob + @""", ""UserName"": ""bob"", ""Pin"": ""2222"", ""Credits"": 1, ""Stad"": """", ""Man"": true, ""GeboorteDatum"": ""1988-11-30T00:00:00""},
{""Id"": """ + Carol + @""", ""UserName"": ""carol"", ""Pin"": ""3333"", ""Credits"": 3, ""IsMiles"": true, ""Latitude"": 51.9244, ""Longitude"": 4.4777, ""Stad"": ""Rotterdam"", ""Other"": true, ""GeboorteDatum"": ""1995-07-04T00:00:00"",
 ""Photo"": {""ByteContainer"": ""AAD//w=="", ""Width"": 1, ""Height"": 1}}],
""Favorites"": [{""VanID"": """ + Anna + @""", ""NaarID"": """ + Admin + @"""}],
""Contacts"": [{""Index"": """ + AdminAnnaChat + @""", ""VanID"": """ + Admin + @""", ""NaarID"": """ + Anna + @"""}],
""Messages"": [{""Index"": """ + AdminAnnaChat + @""", ""VanID"": """ + Admin + @""", ""Tekst"": ""Hi anna!""},
 {""Index"": """ + AdminAnnaChat + @""", ""VanID"": """ + Anna + @""", ""Tekst"": ""Hello Admin!""}]}";

        /// <summary>
        /// A field initializer, so the folder exists before the constructor body runs; xUnit builds
        /// a new instance per test, so no two tests share a data file.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("photodating").FullName;
        protected readonly Helper helper = new Helper();

        protected DeviceTest()
        {
            Environment.SetEnvironmentVariable("PHOTODATING_DATA", Path.Combine(folder, "data.json"));
            Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(folder, "prefs"));
            File.WriteAllText(Path.Combine(folder, "data.json"), Data);
            // SdkInt is static and a test may lower it, so it is reset here before every test.
            Build.VERSION.SdkInt = BuildVersionCodes.P;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        protected Store Stored()
        {
            // Reads the file straight from disk, so a test can check what a Helper or Service1
            // call actually saved.
            return JsonSerializer.Deserialize<Store>(File.ReadAllText(Path.Combine(folder, "data.json")));
        }

        protected static void Tap(string target)
        {
            // Device.Tap returns null on success and a message when the view is missing, hidden or
            // disabled, so the assertion shows that message on failure.
            Assert.Null(Device.Tap(target));
        }

        protected static void Type(string id, string text)
        {
            Assert.Null(Device.Type(id, text));
        }

        protected static string Text(string id)
        {
            // Find gives null for an unknown id or a view that is not a TextView, and then reading
            // Text throws.
            return Device.Find<TextView>(id).Text;
        }

        protected static void Login(string userName, string pin)
        {
            // Start clears the stack, toasts, log and dialog, so every login begins on a fresh
            // device.
            Device.Start(typeof(MainActivity));
            Tap("buttonEnterPin");
            Type("texLoginUserName", userName);
            Type("texLoginPIN", pin);
            Tap("buttonEnterPinOK");
        }

        // Opens a member's profile as the matches and notifications do: I_Ds [viewer, member].
        protected static void OpenProfile(string viewer, string member)
        {
            Device.Start(typeof(Profile), new Android.Content.Intent().PutStringArrayListExtra("I_Ds", new[] { viewer, member }));
        }

        protected static int Age(int year, int month, int day)
        {
            DateTime today = DateTime.Today;
            // Subtracts one when this year's birthday has not come yet, so someone born in year Y
            // whose birthday is later this year is today.Year − Y − 1.
            return today.Year - year - (today < new DateTime(today.Year, month, day) ? 1 : 0);
        }
    }
}
