using System.Collections.Generic;
using UnityEngine;

public static class StaticUtilities {

	public static class ScreenSupport {
		// The UI root keeps a fixed height; its width follows the screen's aspect ratio.
		public const float fixedUIManualHeight = 720f;

		public static float fixedUIManualWidth {
			get {
				if (Screen.height <= 0) return fixedUIManualHeight * 16f / 9f;
				return fixedUIManualHeight * Screen.width / Screen.height;
			}
		}
	}

	// The numbers from min to max, both included, leaving out the exceptions, in a random order;
	// empty when max is below min.
	public static List<int> GetRandomNonRepeatingNumbers (int min, int max, params int[] except) {
		List<int> numbers = new List<int>();
		for (int i = min; i <= max; ++i) {
			if (except == null || System.Array.IndexOf(except, i) < 0) numbers.Add(i);
		}
		// Fisher-Yates shuffle.
		for (int i = numbers.Count - 1; i > 0; --i) {
			Swap(numbers, i, Random.Range(0, i + 1));
		}
		return numbers;
	}

	public static void SetGameObjectActive (Component component, bool active) {
		if (component != null) component.gameObject.SetActive(active);
	}

	public static void SetGameObjectActive (GameObject gameObject, bool active) {
		if (gameObject != null) gameObject.SetActive(active);
	}

	public static void CopyTransformValues (Transform destination, Transform source) {
		destination.position = source.position;
		destination.rotation = source.rotation;
		destination.localScale = source.localScale;
	}

	public static void Swap<T> (List<T> list, int a, int b) {
		T temp = list[a];
		list[a] = list[b];
		list[b] = temp;
	}

	public static void Add<T> (this List<T> list, T[] items) {
		list.AddRange(items);
	}
}
