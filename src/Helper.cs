/*
 * Wraps the photo dating web service client, local key/value storage and bitmap conversion for the
 * app's activities. Most service calls create their own Service1 per call, and the Async variants
 * run one on a background task whose continuation hands back a captured variable. Photos travel as
 * FotoItem objects holding raw 4-byte-per-pixel data plus width and height. RgbValuesFromBitmap
 * writes that data in B,G,R,A order, and BytesToBitmap swaps it back before building a bitmap. The
 * stored "ID" preference written by SaveKey is what MainActivity reads to skip the login screen.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Java.Net;
using System.Collections.Generic;
using AndroidPD.PhotoDatingServiceCloud;
using System.Threading.Tasks;
using System;
using Java.Nio;

namespace AndroidPD
{
    public class Helper
    {
        /// <summary>
        /// Sent with several service calls; internal so MainActivity can pass it to its own
        /// Service1 calls.
        /// </summary>
        internal const string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// Only GetBitmapThumb, GetBitmapPhoto and GetChatPhoto use this shared instance, so their
        /// background tasks may use it at the same time.
        /// </summary>
        private Service1 client;

        public Helper()
        {
            client = new Service1();
        }

        /// <summary>
        /// Resolving the host name needs a working network; any exception, such as an unknown host,
        /// is reported as no connection.
        /// </summary>
        public bool IsInternetAvailable()
        {
            try
            {
                InetAddress addr = InetAddress.GetByName("google.com");
                return !addr.Equals("");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns two items, the photo fitted into a 500-pixel box and a thumbnail fitted into a
        /// 150-pixel box, both keeping the aspect ratio.
        /// </summary>
        public FotoItem[] GetPhotos(Bitmap btmPhoto)
        {           
            double Ratio;

            int height = btmPhoto.Height;
            int width = btmPhoto.Width;

            // Taken from the original size and reused for both targets, so the thumbnail keeps the
            // original proportions.
            Ratio = (double)width / height;

            // The longer side becomes 500, e.g. 400x800 gives ratio 0.5, so height 500 and width
            // 250; an image no larger than 500 on both sides keeps its size.
            if (width > 500 || height > 500)
            {
                if (width >= height)
                {
                    width = 500;
                    height = (int)(500 / Ratio);
                }
                else
                {
                    height = 500;
                    width = (int)(500 * Ratio);
                }
            }
            else
            {
                if (width > 500)
                {
                    width = 500;
                    height = (int)(width / Ratio);
                }

                if (height > 500)
                {
                    height = 500;
                    width = (int)(height * Ratio);
                }
            }

            // The false argument turns off filtering, so scaling picks nearest pixels.
            btmPhoto = Bitmap.CreateScaledBitmap(btmPhoto, width, height, false);

            byte[] data500 = RgbValuesFromBitmap(btmPhoto);

            FotoItem photo500 = new FotoItem();
            photo500.ByteContainer = data500;
            // Sizes are stored as short, which holds these values of at most 500.
            photo500.Width = (short)btmPhoto.Width;
            photo500.Height = (short)btmPhoto.Height;
            photo500.HeightSpecified = true;
            photo500.WidthSpecified = true;

            // Works from the already reduced size, e.g. 250x500 becomes 75x150, while an image at
            // most 150 on both sides is not enlarged.
            if (width > 150 || height > 150)
            {
                if (width >= height)
                {
                    width = 150;
                    height = (int)(150 / Ratio);
                }
                else
                {
                    height = 150;
                    width = (int)(150 * Ratio);
                }
            }
            else
            {
                if (width > 150)
                {
                    width = 150;
                    height = (int)(width / Ratio);
                }

                if (height > 150)
                {
                    height = 150;
                    width = (int)(height * Ratio);
                }
            }

            Bitmap copyThumb = Bitmap.CreateScaledBitmap(btmPhoto, width, height, false);

            byte[] dataThumb = RgbValuesFromBitmap(copyThumb);

            FotoItem photoThumb = new FotoItem();
            photoThumb.ByteContainer = dataThumb;
            photoThumb.Width = (short)copyThumb.Width;
            photoThumb.Height = (short)copyThumb.Height;
            photoThumb.HeightSpecified = true;
            photoThumb.WidthSpecified = true;

            return new FotoItem[] { photo500, photoThumb };
        }

        /// <summary>
        /// Any failure, including a service reply that does not parse as a Guid, leaves the default
        /// Guid, which MainActivity treats as a wrong user name or PIN.
        /// </summary>
        public Guid GetID(string UserName, string Pin)
        {
            Guid result = new Guid();
            try
            {
                Service1 client = new Service1();
                result = new Guid(client.CheckPin(UserName, Pin));
            }
            catch
            {
            }

            return result;

        }

        /// <summary>
        /// Returns null on any exception, which MainActivity uses as the sign that a stored ID is
        /// no longer valid.
        /// </summary>
        public Persoon GetPersoonByID(Guid ID)
        {
            Persoon per = new Persoon();
            try
            {
                Service1 client = new Service1();
                per = client.GetPersoonByID(ID.ToString());
            }
            catch 
            {
                return null;
            }
            return per;
        }

        /// <summary>
        /// Unlike GetPersoonByID, a failure returns a fresh empty Persoon rather than null.
        /// </summary>
        public Persoon GetPersoonByIDProfile(Guid ID, Guid IDVan)
        {
            Persoon per = new Persoon();
            try
            {
                Service1 client = new Service1();
                per = client.GetPersonByIDProfile(ID.ToString(), IDVan.ToString());
            }
            catch
            {
            }
            return per;
        }

        public async Task<Persoon[]> GetMatches(Persoon Persoon, int Min, int Max)
        {
            Persoon[] perList = null;
            // The work runs on the thread pool and fills perList, and ContinueWith returns it
            // whether or not the call threw, so a service failure gives a null result instead of
            // an exception.
            return await Task.Factory.StartNew(() =>
            {
                Service1 client = new Service1();
                perList = client.GetMatchesPerRow(Persoon, Min, true, Max, true);

            }).ContinueWith((x) => { return perList; } );
        }

        public async Task<Message[]> GetMessageList(List<string> MessageHolder)
        {
            Message[] messageList = null;
            return await Task.Factory.StartNew(() =>
            {
                Service1 client = new Service1();
                // Element 1 is passed before element 0; in the list MainActivity builds these are
                // the contact ID and the sender's ID.
                messageList = client.GetBerichten(ApiKey, MessageHolder[1], MessageHolder[0]);

            }).ContinueWith((x) => { return messageList; });
        }

        /// <summary>
        /// Synchronous form of GetMatches, so service exceptions reach the caller.
        /// </summary>
        public Persoon[] GetMoreMatches(Persoon Persoon, int Min, int Max)
        {
            Service1 client = new Service1();
            return client.GetMatchesPerRow(Persoon, Min, true, Max, true);
        }

        public Persoon[] GetHeartsReceived(string ID)
        {
            Service1 client = new Service1();
            return client.GetOtherFavorites(ID, ApiKey);
        }

        public Persoon[] GetHeartsSend(string ID)
        {
            Service1 client = new Service1();
            return client.GetFavorites(ID, ApiKey);
        }

        public async Task<Persoon[]> GetHeartsReceivedAsync(string ID)
        {
            Persoon[] perList = null;

            return await Task.Factory.StartNew(() =>
            {
                Service1 client = new Service1();
                perList = client.GetOtherFavorites(ID, ApiKey);

            }).ContinueWith((x) => { return perList; });

        }

        public async Task<Persoon[]> GetHeartsSendAsync(string ID)
        {
            Persoon[] perList = null;

            return await Task.Factory.StartNew(() =>
            {
                Service1 client = new Service1();
                perList = client.GetFavorites(ID, ApiKey);

            }).ContinueWith((x) => { return perList; });
        }

        public Contact[] GetChatList(string ID, string UserName)
        {
            Service1 client = new Service1();
            return client.GetContacts(ApiKey, ID, UserName);
        }

        /// <summary>
        /// Loads the profile of the other party of each of the first Count contacts; Count must not
        /// exceed the length of contactList.
        /// </summary>
        public async Task<Persoon[]> GetChatListAsync(string ID, int Count, Contact[] contactList)
        {
            Persoon[] perList = new Persoon[Count];
    
            return await Task.Factory.StartNew(() =>
            {
                string IDString;
                Service1 client = new Service1();

                for (int i = 0; i < Count; i++)
                {
                    // When this user is the receiver the other party is the sender, otherwise the
                    // receiver.
                    if (contactList[i].NaarID == ID.ToString())
                    {
                        IDString = contactList[i].VanID;
                    }
                    else
                    {
                        IDString = contactList[i].NaarID;
                    }
                    // If a call throws, the continuation still returns the array, with entries
                    // from that contact on left null.
                    perList[i] = client.GetPersonByIDProfile(IDString, ID.ToString());
                }

            }).ContinueWith((x) => { return perList; });
        }

        public void SaveKey(string Key, string Value)
        {
            var pref = GetContextPref();
            ISharedPreferencesEditor editor = pref.Edit();
            editor.PutString(Key, Value);
            // Commit writes synchronously, so the value is stored before the method returns.
            editor.Commit();
        }

        public string GetStringFromKey(string Key)
        {
            var pref = GetContextPref();
            // A missing key yields an empty string, not null.
            return pref.GetString(Key, "");
        }

        public void DeleteKeyAndString(string Key)
        {
            var pref = GetContextPref();
            ISharedPreferencesEditor editor = pref.Edit();
            editor.Remove(Key);
            editor.Commit();
        }

        static ISharedPreferences GetContextPref()
        {
            // All keys live in one private preferences file shared by every Helper instance.
            return Application.Context.GetSharedPreferences("PhotoDating", FileCreationMode.Private);
        }

        public async Task<Bitmap> GetBitmapThumb(string UserName)
        {
            Bitmap bitmap = null;
            return await Task.Factory.StartNew(() =>
            {
                FotoItem fotoItem = client.GetThumb(UserName);
                // A width of zero marks a user without a stored photo, which gets a 50x50
                // transparent bitmap instead.
                if (fotoItem.Width != 0)
                {
                    bitmap = BytesToBitmap(fotoItem);
                }
                else
                {
                    bitmap = Bitmap.CreateBitmap(50, 50, Bitmap.Config.Argb8888);
                }

            }).ContinueWith((x) => { return bitmap; });
        }

        /// <summary>
        /// Unlike the thumbnail, a missing photo here gives a null bitmap.
        /// </summary>
        public async Task<Bitmap> GetBitmapPhoto(string ID)
        {
            Bitmap bitmap = null;
            return await Task.Factory.StartNew(() =>
            {
                FotoItem fotoItem = client.GetPasPhotoData(ID);
                if (fotoItem.Width != 0)
                {
                    bitmap = BytesToBitmap(fotoItem);
                }

            }).ContinueWith((x) => { return bitmap; });
        }

        public async Task<Bitmap> GetChatPhoto(string ID)
        {
            Bitmap bitmap = null;
            return await Task.Factory.StartNew(() =>
            {
                FotoItem fotoItem = client.GetChatPhotoData(ID);
                if (fotoItem.Width != 0)
                {
                    bitmap = BytesToBitmap(fotoItem);
                }

            }).ContinueWith((x) => { return bitmap; });
        }

        public Bitmap PhotoPlusToBitmap(PhotoItemPlus photo)
        {
            return BytesToBitmap(photo);
        }

        /// <summary>
        /// Rebuilds a bitmap from B,G,R,A bytes; the swap is done in place on photo.ByteContainer,
        /// so converting the same item twice swaps the bytes back.
        /// </summary>
        public Bitmap BytesToBitmap(FotoItem photo)
        {
            byte[] byteArrayData = photo.ByteContainer;
            int size = byteArrayData.Length / 4;

            int j = 0;
            // Swapping bytes 0 and 2 of each pixel turns B,G,R,A into R,G,B,A, the byte order
            // CopyPixelsFromBuffer reads for Argb8888.
            for (int i=0; i< size; i++)
            {
                byte temp = byteArrayData[j];
                byteArrayData[j] = byteArrayData[j + 2];
                byteArrayData[j + 2] = temp;

                j = j + 4;
            }

            ByteBuffer pixelBuffer = ByteBuffer.Wrap(byteArrayData);
            // Puts the buffer position back at zero so the copy starts at the first pixel.
            pixelBuffer.Rewind();

            Bitmap bitmapHolder = Bitmap.CreateBitmap(photo.Width, photo.Height, Bitmap.Config.Argb8888);
            bitmapHolder.CopyPixelsFromBuffer(pixelBuffer);

            return bitmapHolder;

        }


        /// <summary>
        /// Returns width times height times 4 bytes, e.g. 16 bytes for a 2x2 image.
        /// </summary>
        public byte[] RgbValuesFromBitmap(Bitmap bitmap)
        {
            // Drawing through an identity color matrix onto a new Argb8888 bitmap gives pixels in
            // that configuration whatever the source uses.
            ColorFilter filter = new ColorMatrixColorFilter(new ColorMatrix());
            Bitmap bitmap2 = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, Bitmap.Config.Argb8888);
            Canvas c = new Canvas(bitmap2);
            Paint paint = new Paint();
            paint.SetColorFilter(filter);
            c.DrawBitmap(bitmap, 0, 0, paint);

            int iWidth = bitmap.Width;
            int iHeight = bitmap.Height;
            int iBytes = 4;

            int iSize = iWidth * iHeight;

            // Create an array big enough for the entire image, NumberOfColorComponents bytes per pixel.
            byte[] result = new byte[iSize * iBytes];
            int[] intArrayData = new int[iSize];

            bitmap2.GetPixels(intArrayData, 0, iWidth, 0, 0, iWidth, iHeight);

            for (int i = 0; i < iSize; i++)
            {
                int iData = intArrayData[i];
                int r = Color.GetRedComponent(iData);
                int g = Color.GetGreenComponent(iData);
                int b = Color.GetBlueComponent(iData);
                int alpha = Color.GetAlphaComponent(iData);
                // Each packed pixel is written out as blue, green, red, alpha, the order
                // BytesToBitmap expects.
                result[i * iBytes] = (byte)b;
                result[i * iBytes + 1] = (byte)g;
                result[i * iBytes + 2] = (byte)r;
                result[i * iBytes + 3] = (byte)alpha;
            }

            return result;
        }

        public string GetAfstandString(string Afstand)
        {
            // These two distance values are shown as a question mark; all others are returned
            // unchanged.
            if (Afstand == "22222" || Afstand == "13808")
            {
                return "?";
            }
            return Afstand;
        }

        /// <summary>
        /// Adds Aantal, which may be negative, to the local credits and reports only the change to
        /// the service; exceptions are swallowed after the local value has already changed.
        /// </summary>
        public void AddCredits(Persoon perCurrent, int Aantal)
        {
            try
            {
                perCurrent.Credits += Aantal;

                // A total below zero is clamped to zero and the service is not called, e.g. 3
                // credits plus -5 ends at 0 with no call.
                if (perCurrent.Credits < 0)
                {
                    perCurrent.Credits = 0;
                }
                else
                {
                    Service1 client = new Service1();
                    client.AddCredits(Aantal, true, perCurrent.Id, perCurrent.UserName, ApiKey);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Age in whole years, one less than the year difference when this year's birthday is still
        /// to come, e.g. five days before it.
        /// </summary>
        public string GetYear(DateTime Dat)
        {
            int result = 0;
            DateTime Today = DateTime.Now.ToLocalTime();

            result = (Today.Year - Dat.Year);

            if ((Today.Month < Dat.Month) || ((Today.Month == Dat.Month) && (Today.Day < Dat.Day)))
            {
                result--;
            }
            return result + " years";
        }

    }

}
