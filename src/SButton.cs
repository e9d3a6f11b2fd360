/*
 * Passes mouse-down on this collider to onDown and then onPress(true), and mouse-up to onClick and
 * then onPress(false). Reset removes all three callbacks.
 */
using UnityEngine;
using System;

public class SButton : MonoBehaviour {

	public Action onClick;
	bool _isPressed;
	public Action<bool> onPress;
	public Action onDown;

	void OnMouseDown(){

		if (onDown != null) {
			onDown();
		}

		if (onPress != null) {
			onPress(true);
		}

	}

	void OnMouseUp(){

		if (onClick != null) {
			onClick ();
		}

		if (onPress != null) {
			onPress(false);
		}

	}

	public void Reset(){

		onClick = null;
		onPress = null;
		onDown = null;

	}

}
