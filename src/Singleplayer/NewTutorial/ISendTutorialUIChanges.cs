/*
 * An event-system handler interface that lets ExecuteEvents deliver tutorial sprites and language
 * texts to UI objects.
 */
using Brimerel.Enumerations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brimerel.Singleplayer.NewTutorial
{
    public interface ISendTutorialUIChanges : IEventSystemHandler
    {
        /// <summary>
        /// Receives the calling TutorialController, so an implementer can refer back to it, along
        /// with the images and texts to show.
        /// </summary>
        void SendChanges(TutorialController t, List<Sprite> images, List<UILanguageText> texts);
    }

}
