/*
 * Pairs a field with the path leading to it. The field's type is cast to SpecialFieldType once, in
 * the constructor, and the distance is the path's element count.
 */
using System.Collections.Generic;
using Brimerel.GenerationScripts;

namespace Brimerel.AiScripts {
	public class SpecialField {
		public SpecialField(Field f, List<Field> path) {
			Field = f;
			PathToField = path;
			Type = (SpecialFieldType)Field.GetFieldType();
		}

		public Field Field { get; private set; }

		public List<Field> PathToField { get; private set; }

		public SpecialFieldType Type { get; private set; }

		public int GetDistance() {
			return PathToField.Count;
		}
	}
}
