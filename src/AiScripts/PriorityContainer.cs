using System;

namespace Brimerel.AiScripts {
	/// <summary>
	/// Small wrapper to compare custom classes.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class PriorityContainer<T> : IComparable<PriorityContainer<T>> {
		/// <summary>
		/// Reference for the container.
		/// </summary>
		public PriorityContainer(T u, int priority) {
			Target = u;
			Priority = priority;
		}

		/// <summary>
		/// Priority for estimation.
		/// </summary>
		public int Priority { get; private set; }

		/// <summary>
		/// Reference
		/// </summary>
		public T Target { get; private set; }

		/// <summary>
		/// reset for poolling
		/// </summary>
		public void Clear() {
			Target = default(T);
			Priority = 0;
		}

		/// <summary>
		/// Sorting dictionary of priority
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(PriorityContainer<T> other) {
			// Sorts by descending priority. Comparing priority 7 against another of 3 returns -1,
			// so the 7 comes first. A null other throws.
			return other.Priority < Priority ? -1 : other.Priority > Priority ? 1 : 0;
		}
	}
}
