/*
 * Keeps registered transforms facing the camera. The first registration creates a handler game
 * object and makes it the static main, and that handler's Update then rotates every registered
 * transform each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel
{
    public class BillBoardHandler : MonoBehaviour
    {
        private Transform mainCameraTransForm;

        const string GameObjectName = "BillBoardHandler";

        private ArrayList allElements = new ArrayList();

        public static BillBoardHandler main;

        public void Initial()
        {
            main = this;
            // Camera.main is read once here, so the handler follows whichever camera was main when
            // it was created.
            mainCameraTransForm = Camera.main.transform;
        }

        void Update()
        {
            foreach (Transform t in allElements)
            {
                // Destroyed transforms compare equal to null and are skipped. Using the reversed
                // camera forward makes each billboard parallel to the view plane rather than
                // pointed at the camera's position.
                if (t != null && mainCameraTransForm != null)
                    t.rotation = Quaternion.LookRotation(-mainCameraTransForm.forward, Vector3.up);
            }
        }

        public static void SpawnBillBoardhandler()
        {
            GameObject go = new GameObject(GameObjectName);
            BillBoardHandler bh = go.AddComponent<BillBoardHandler>();
            bh.Initial();
        }

        public static void AddToHandler(Transform trans)
        {
            if (main==null)
            {
                SpawnBillBoardhandler();
            }

            main.allElements.Add(trans);
        }

        public static void RemoveFromHandler(Transform trans)
        {
            main.allElements.Remove(trans);
        }
    }
}
