/*
 * Fills tutorial image and text slots from lists passed in through ISendTutorialUIChanges. Slot i
 * takes element i, image slots without a matching sprite are hidden, and text slots beyond the
 * list keep their current text.
 */
using System;
using System.Collections.Generic;
using Brimerel.Singleplayer.OldTutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brimerel.Singleplayer.NewTutorial
{
	public class TutorialUI : MonoBehaviour, ISendTutorialUIChanges
	{
		private TutorialController tutorial;

		public List<Image> Images = new List<Image>();
		public List<Text> Texts = new List<Text>();

		void ISendTutorialUIChanges.SendChanges (TutorialController t, List<Sprite> images,
			List<Brimerel.Enumerations.UILanguageText> texts)
		{
			SendChanges (t, images, texts);
		}

		private void SendChanges (TutorialController t, List<Sprite> images, List<Brimerel.Enumerations.UILanguageText> texts)
		{
			tutorial = t;

			// Example: with 3 Images and 2 sprites, slots 0 and 1 get sprites and slot 2's
			// GameObject is deactivated.
			for (int i = 0; i < Images.Count; i++) {
				if (i >= images.Count) {
					Images [i].gameObject.SetActive (false);
					continue;
				}
				Images [i].sprite = images [i];
			}
				
			for (int i = 0; i < Texts.Count; i++) {
				if (i >= texts.Count)
					break;

				Texts [i].text = LanguageSystem.GetString (texts [i].Text);
			}
		}
	}
}
