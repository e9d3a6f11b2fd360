/*
 * Routes clicks on fight club buttons to FightClubManager by matching text in the clicked object's
 * name: back to the main menu, select one of three buttons, or show, toggle, confirm or close a
 * notice.
 */
using UnityEngine;

public class FightClubButtonScript : MonoBehaviour
{
    /// <summary>
    /// The checks are separate ifs rather than else-ifs, so a name containing several keys runs
    /// each matching branch; Contains is case-sensitive.
    /// </summary>
    void OnClick(){
        if (gameObject.name.Contains("Back")) {
            TransitionManager.instance.TransitionTo("mainmenu");
        }        
        if (gameObject.name.Contains("Button0")) {
            FightClubManager.instance.selectedButtonIndex = 0;
            FightClubManager.instance.ShadeUnselectedButtons();
        }
        if (gameObject.name.Contains("Button1")) {
            FightClubManager.instance.selectedButtonIndex = 1;
            FightClubManager.instance.ShadeUnselectedButtons();
        }
        if (gameObject.name.Contains("Button2")) {
            FightClubManager.instance.selectedButtonIndex = 2;
            FightClubManager.instance.ShadeUnselectedButtons();
        }
        // The panel opens the notice only while showNotice is set.
        if (gameObject.name.Contains("Panel") && FightClubManager.instance.showNotice) {
            FightClubManager.instance.notice.SetActive(true);
        }
        // Check and Uncheck only flip the pending value; Agree copies it into showNotice, and
        // Cancel closes the notice without copying it.
        if (gameObject.name.Contains("Check") || gameObject.name.Contains("Uncheck")) {
            if (FightClubManager.instance.showNoticeTempValue == true) {
                FightClubManager.instance.showNoticeTempValue = false;
            } else {
                FightClubManager.instance.showNoticeTempValue = true;
            }
        }

        if (gameObject.name.Contains("Agree")) {
            FightClubManager.instance.showNotice = FightClubManager.instance.showNoticeTempValue;
            FightClubManager.instance.notice.SetActive(false);
        }

        if (gameObject.name.Contains("Cancel")) {
            FightClubManager.instance.notice.SetActive(false);
        }
    }
}
