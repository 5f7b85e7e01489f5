/*
 * Picks the splash look from the last unlocked world at Awake: the matching skin, or the first one
 * when none matches, has its object enabled and the rest disabled. Its level skin colours go to
 * the scene's TimeOfDay and its background prefab replaces the placeholder BackgroundObject,
 * taking its position and rotation. The first child of the new background whose name contains
 * "clouds" is moved to a fixed height.
 */
using Brimerel.Enumerations;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using System;
using UnityEngine;

namespace Brimerel.SplashScreen
{
    public class SplashScreenSkin : MonoBehaviour
    {

        public WorldSplashSkin[] Skins;
        public GameObject BackgroundObject;

        [Serializable]
        public struct WorldSplashSkin
        {
            public Worlds World;
            public LevelSkin Skin;

            public GameObject Object;
        }

        // Use this for initialization
        void Awake()
        {
            WorldSplashSkin skin = GetSkin();

            foreach (WorldSplashSkin s in Skins)
            {
                s.Object.SetActive(false);
            }

            skin.Object.SetActive(true);

            // Later skybox changes then apply to this copy, not the shared material asset.
            RenderSettings.skybox = Instantiate(RenderSettings.skybox);

            TimeOfDay tod = FindObjectOfType<TimeOfDay>();
            tod.colorTop = skin.Skin.BackgroundColor;
            tod.colorBottom = skin.Skin.BackgroundColorTwo;
            GameObject background = Instantiate(skin.Skin.Background, BackgroundObject.transform.position, BackgroundObject.transform.rotation);
            // Parented to this object's parent, so it sits beside this object rather than under
            // it.
            background.transform.SetParent(transform.parent);
            
            Destroy(BackgroundObject);

            Transform cloudsTrans = null;

            for (int i = 0; i < background.transform.childCount; i++)
            {
                if (background.transform.GetChild(i).name.Contains("clouds"))
                {
                    cloudsTrans = background.transform.GetChild(i);
                    break;
                }
            }

            Vector3 cloudsPosition = cloudsTrans.position;
            cloudsPosition.y = -65.3f;
            cloudsTrans.position = cloudsPosition;
        }

        private WorldSplashSkin GetSkin()
        {
            foreach (WorldSplashSkin skin in Skins)
            {
                if (skin.World == PlayerPrefSave.GetLastUnlockedWorld())
                {
                    return skin;
                }
            }
            return Skins[0];
        }
    }
}
