using System.Collections;
using System.Collections.Generic;
using Brimerel;
using UnityEngine;

namespace Brimerel.UnitScripts
{
    // A class that handle all the circle controller
    public class CircleControllerHandler : MonoBehaviour
    {
        private const string GameObjectName = "CircleControllerHandler";
        private ArrayList allElements = new ArrayList();
        public static CircleControllerHandler main;

        // Main camera's transform
        private Transform mainCameraTransForm;

        // Called to set up the handler
        public void Initial()
        {
            main = this;

            // The camera is read once here, so a camera tagged MainCamera must exist when the
            // first circle starts.
            mainCameraTransForm = Camera.main.transform;
        }

        // A function to quickly spawn a circle controller handler
        public static void SpawnCircleControllerHandler()
        {
            GameObject handlerObject = new GameObject(GameObjectName);
            CircleControllerHandler handler = handlerObject.AddComponent<CircleControllerHandler>();
            handler.Initial();
        }

        // Called to update the circle controllers
        void Update()
        {
            // Update all elements
            foreach (CircleController element in allElements)
            {
                // Life is updated before rotation, so a changed segment count is rebuilt before
                // the circle is turned.
                element.UpdateLife();
                element.UpdateMovment(mainCameraTransForm);
            }
        }

        // A function to add a CircleController to the handler
        public static void AddToHandler(CircleController con)
        {
            // If no main handler then spawn
            if (main == null)
            {
                SpawnCircleControllerHandler();
            }
            // The first circle that registers creates the handler, so no handler needs to be
            // placed in the scene.
            main.allElements.Add(con);
        }

        // A function to remove a CircleController from the handler
        public static void RemoveFromHandler(CircleController con)
        {
            // Removing a circle that is not in the list leaves the list unchanged.
            main.allElements.Remove(con);
        }
    }
}
