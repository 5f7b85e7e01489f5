/*
 * Shows the current save and a cloud save side by side and applies the player's choice. Init keeps
 * the cloud save, shows the first child and fills both parts. Decided replaces the save game only
 * when the cloud one was chosen, and hides the panel either way.
 */
using Brimerel.Singleplayer;
using Brimerel.SplashScreen;
using UnityEngine;

namespace Brimerel.GooglePlay
{
	public class ConflictPanel : MonoBehaviour
	{
		public ConflictPanelPart CurrentSavePanel;
		public ConflictPanelPart CloudSavePanel;

		private SplashScreenController splashScreenController;
		private SaveModel newCloudSave;

		public void Init(SaveModel cloudSave, SaveModel currentSave)
		{
			newCloudSave = cloudSave;
			transform.GetChild(0).gameObject.SetActive(true);
			FillPanel(CurrentSavePanel, currentSave);
			FillPanel(CloudSavePanel, cloudSave);
		}

		public void Decided(bool isCloudSave)
		{
			if (isCloudSave)
			{
				PlayerPrefSave.ReplaceSaveGame(newCloudSave);
			}
			transform.GetChild(0).gameObject.SetActive(false);
		}

		public void FillPanel(ConflictPanelPart panel, SaveModel save)
		{
			panel.Init(save);
		}
	}
}
