using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The loading scene between the menus and a level: the logo screen under the cloud fade. The
    // LevelManager (kept across scenes) decides here what loads next, and the single-player host
    // comes back here when it stops. The ad manager, which lives on across scenes, wakes here
    // if no earlier scene made it.
    public static partial class Scenes
    {
        static void Loading()
        {
            MainCamera().backgroundColor = Color.black;
            EventSystem();
            var canvas = Canvas("Canvas");
            Add<Image>("Background", canvas.transform).color = Color.black;
            Text("Logo", canvas.transform, "Brimerel");
            Text("Loading", canvas.transform, "Loading...");
            CloudFade(canvas.transform);
            SavesTrophyUnlock(canvas.transform, canvas.transform.Find("Loading").gameObject, canvas.transform.Find("Logo").gameObject);
            Make("AdvertisementManager", null, typeof(AdvertisementManager));
        }
    }
}
