// Stand-in for the parts of Xamarin's libraries that the app touches: Android.Runtime's ResourceIdManager,
// Play Services (Android.Gms.Common: this device has no Play Services), and the resource classes of Gcm.Client and Xamarin.InAppBilling.
using Android.Content;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.ServiceMissing;
        }

        // Missing, out of date, disabled and invalid services are what the user can mend.
        public bool IsUserResolvableError(int errorCode)
        {
            return errorCode == 1 || errorCode == 2 || errorCode == 3 || errorCode == 9;
        }
    }
}

namespace Gcm.Client
{
    public class Resource
    {
        public class String
        {
            public static int library_name;
        }
    }
}

namespace Xamarin.InAppBilling
{
    public class Resource
    {
        public class String
        {
            public static int library_name;
        }
    }
}
