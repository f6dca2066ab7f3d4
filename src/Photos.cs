/*
 * Shows one photo. It takes the first entry of the intent's "I_Ds" list as an ID, awaits the
 * helper's bitmap for it and sets that bitmap on the image view.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace AndroidPD
{
    [Activity(Label = "Photos", Icon = "@drawable/icon")]
    public class Photos : Activity
    {
        private Helper helper = new Helper();
        private ImageView Image;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Photos);

            Image = FindViewById<ImageView>(Resource.Id.imageView);

            ShowPhoto(Intent.Extras.GetStringArrayList("I_Ds")[0]);
        }

        private async void ShowPhoto(string ID)
        {
            Image.SetImageBitmap(await helper.GetBitmapPhoto(ID));
        }
    }
}
