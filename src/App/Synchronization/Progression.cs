/*
 * Serializable progression value ordered only by totalCompletedLevels, so two values with equal
 * counts compare as equal.
 */
using System;
using Kahoot.Synchronization;

namespace TalreLin.Geometry.App.Synchronization {
	[Serializable]
	public struct Progression : IComparable<Progression> {
		public int totalCompletedLevels;
		public int CompareTo(Progression other) {
			return totalCompletedLevels.CompareTo(other.totalCompletedLevels);
		}
	}
}
