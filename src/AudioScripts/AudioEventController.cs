/*
 * Every UpdateTime seconds of scaled time, picks the music variant from the most crowded spot on
 * the map. Start copies every field of the generated grid into a flat list once. Each tick sums
 * the units on each field and on its neighbors that test true, and maps the maximum to
 * currentVariant. Start needs AudioController.main and FieldGeneration.main to be assigned
 * already.
 */
using System.Collections.Generic;
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.AudioScripts {
	public class AudioEventController : MonoBehaviour {
		/// <summary>
		/// Audio controller
		/// </summary>
		private AudioController audioController;
		/// <summary>
		/// Fields to show if attack is close.
		/// </summary>
		private List<Field> fields = new List<Field>();
		/// <summary>
		/// Generation for initial empty field saving.
		/// </summary>
		private FieldGeneration fieldGeneration;
		
		public float UpdateTime = 0.5F;
		private float Timer;

		private void Start() {
			audioController = AudioController.main;
			fieldGeneration = FieldGeneration.main;

			Field field;
			var fArray = fieldGeneration.GetFields();
			var width = fArray.GetLength(0);
			var height = fArray.GetLength(1);
			for (var i = 0; i < width; i++) {
				for (var j = 0; j < height; j++) {
					field = fArray[i, j];
					fields.Add(field);
				}
			}
		}

		private void Update() {
			Timer += Time.deltaTime;
			if (Timer >= UpdateTime) {
				var maxValue = float.MinValue;
				foreach (var field in fields) {
					var sum = 0f;
					sum += field.UnitsOnField.Count;
					foreach (var neighbor in field.GetNeighbors()) {
						if (neighbor) {
							sum += neighbor.UnitsOnField.Count;
						}
					}
					if (maxValue < sum) {
						maxValue = sum;
					}
				}
				// For example, 10 units on a field plus 8 on its neighbors gives 18, so variant 2
				// is chosen. With no fields, maxValue stays float.MinValue and variant 1 is
				// chosen.
				if (maxValue > 25) {
					audioController.currentVariant = 3;
				} else if (maxValue > 15) {
					audioController.currentVariant = 2;
				} else {
					audioController.currentVariant = 1;
				}
				Timer = 0;
			}
		}
	}
}
