using UnityEngine;

/// <summary>
/// The High/Low table's own popup: the generic popup on the table's NGUI root, with its own
/// instance so it never takes over GenericPopupManager.instance, and a Yes/No form with a header
/// color.
/// </summary>
public class GamblePopupManager : GenericPopupManager
{
	public static new GamblePopupManager instance = null;

	void Awake()
	{
		if(instance == null)
			instance = this;
	}

	public void ShowGenericYesNoPopup(string header, string lower,
		System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed, Color headerColor, float time = 0.1f)
	{
		ShowGenericYesNoPopup(header, lower, OnClickYes, OnClickNo, OnPopupClosed, time);
		HeaderText.color = headerColor;
	}
}
