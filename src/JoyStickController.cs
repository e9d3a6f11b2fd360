/*
 * Routes on-screen button input to the current player controller, which is set through
 * SetPlayerController, and manages the joystick's visibility. Every action is dropped while no
 * controller is set, and most are also dropped during a team switch or while
 * SpawnManager.isSomethingHappening is true. A single instance is exposed statically so scripts
 * such as GuardController can reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoyStickController : MonoBehaviour
{
    public static JoyStickController instance;

    public Transform joyStick;
    public Transform joyStickMarker;

    [SerializeField] private GameObject attackButton;
    [SerializeField] private GameObject guardButton;
    [SerializeField] private GameObject specialButton;
    [SerializeField] private GameObject switchButton;

    CPController playerController;

    UI2DSprite joyStickCenter;

    bool _isStickCenterActive = false;
    public bool isStickCenterActive { get { return _isStickCenterActive; } }

    public bool isJoyStickEnabled = true;
    
    void Awake()
    {
        // Assigns itself unless it is already the instance, so the most recently awoken controller
        // becomes the static one.
        if (instance == null || instance != this)
        {
            instance = this;
        }

        joyStickCenter = joyStick.GetComponent<UI2DSprite>();
    }

    public void AttackDown()
    {
    }

    public void AttackPress()
    {
        // Unlike guard and special, attack is also blocked while a special attack pattern runs.
        if (playerController == null || TeamMemberSwitchController.instance.isSwitching || SpawnManager.isSomethingHappening || playerController.onSpecialAttackPattern)
        {
            return;
        }

        playerController.AttackPattern();
    }

    public void AttackUp()
    { 
    }

    public void SwitchDown()
    {
        // Unlike the other actions, switching is not blocked by isSwitching.
        if (playerController == null || SpawnManager.isSomethingHappening)
        {
            return;
        }

        playerController.SwitchMember();
    }

    public void SwitchPress()
    {
    }

    public void SwitchUp()
    {
    }

    /// <summary>
    /// Returns true only when the block state actually changes. Guarding twice in a row gives true,
    /// then false.
    /// </summary>
    public bool SetGuard(bool isGuard)
    {
        if (playerController == null || TeamMemberSwitchController.instance.isSwitching || SpawnManager.isSomethingHappening)
        {
            return false;
        }
        else
        {
            if(playerController.onBlock != isGuard)
            {
                playerController.onBlock = isGuard;
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public void SetPlayerController(CPController playerController)
    {
        this.playerController = playerController;
    }

    public void SpecialDown()
    {
        if (playerController == null || TeamMemberSwitchController.instance.isSwitching ||  SpawnManager.isSomethingHappening)
        {
            return;
        }

        playerController.SpecialAttackPattern();
    }

    public void SpecialPress()
    {
        SpecialDown();
    }

    public void SpecialUp()
    {
    }

    public void HideAtkAndGuardBtn()
    {
        AttackUp();
        // Guard is released before its button is hidden, so the player is not left blocking once
        // the button is gone.
        SetGuard(false);
        attackButton.SetActive(false);
        guardButton.SetActive(false);
        specialButton.SetActive(false);
        switchButton.SetActive(false);
    }

    public void EnableAll(bool enabled)
    {
        isJoyStickEnabled = enabled;
        gameObject.SetActive(enabled);
    }

    public void EnableJoyStickOnly(bool willShowJoyStick)
    {
        isJoyStickEnabled = true;
        gameObject.SetActive(true);
        HideAtkAndGuardBtn();

        if(willShowJoyStick)
        {
            ShowJoyStick();
        }
        else
        {
            joyStickCenter.alpha = 0;
        }
    }

    public void ShowJoyStick()
    {
        // Any running fade is stopped first, or it would keep lowering the alpha set here.
        StopCoroutine("FadeJoyStickCoroutine");
        joyStick.gameObject.SetActive(true);
        joyStickCenter.alpha = 1;
        _isStickCenterActive = true;
    }

    public void FadeJoyStick(float alpha)
    {
        // Unity cannot start a coroutine on an inactive object, so the fade is skipped in that
        // case.
        if (gameObject.activeSelf)
        {
            StopCoroutine("FadeJoyStickCoroutine");
            StartCoroutine("FadeJoyStickCoroutine", alpha);
        }
    }

    /// <summary>
    /// Lerps the center's alpha from 1, not from its current value, to the target over one second;
    /// halfway through, a fade-out gives 0.5. A fade-out also pulls the marker back toward the
    /// stick. The final alpha is then set exactly, and the center is marked inactive even when the
    /// target is not zero.
    /// </summary>
    IEnumerator FadeJoyStickCoroutine(float alpha)
    {
        float time = 0;
        float dur = 1;

        bool isfadeOut = alpha == 0;

        time += Time.deltaTime;
        while (time < dur)
        {
            joyStickCenter.alpha = Mathf.Lerp(1, alpha, time / dur);
            if(isfadeOut)
                joyStickMarker.position = Vector3.Lerp(joyStickMarker.position, joyStick.position, time / dur);

            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        joyStickCenter.alpha = alpha;
        _isStickCenterActive = false;
    }
}
