/*
 * Runs a slide-in menu system in which each menu type maps to a prefab in menuMappings, and only
 * one instance is kept as the active menu under this object. ButtonNextMenu and ButtonPrevousMenu
 * pick a target, set the logo size and hand off to TransitionToMenu. TransitionToMenu tweens the
 * old menu out and the new one in, then swaps the active menu and refreshes the back button when
 * the tween completes. The actionInProgress flag blocks further navigation until that completion
 * runs. Volume is set through the mixer's MasterVolume parameter from the SoundLevel preference,
 * converted from a linear 0–1 value to decibels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Main;

public class MenuController : MonoBehaviour
{
    //Tutorial
    public Vector3 ROM2DOffset;
    public Quaternion rotationOffset;
    public DeviceMode previousSelectedDeviceMode = DeviceMode.None;
    public JointType previousSelectedJointType = JointType.None;
    public int forceIncrement = 1;
    public int ROMIncrement = 1;
    public float ROMRotationMaxHalfAngle = Control.Trigonometry.DegreesToRadians(45f);
    public float ROMRotationTopHandleOffset = Control.Trigonometry.DegreesToRadians(45f);
    public float ROMRotationMovementIndicatorOffset = Control.Trigonometry.DegreesToRadians(0f);

    [Header("Menu Configuration")]
    [SerializeField] private List<MenuMapping> menuMappings;
    [SerializeField] private GameObject logoImage;
    [SerializeField] private GameObject menuCamera;
    [SerializeField] private GameObject backButton;
    [SerializeField] private GameObject licensePopUp;

    [Header("Audio Settings")]
    [SerializeField] private AudioSource menuAudioSource;
    [SerializeField] private AudioClip menuTransitionSound;
    [SerializeField] private AudioListener mainMenuAudioListener;
    [SerializeField] private UnityEngine.Audio.AudioMixer _audioMixer;

    /// <summary>
    /// Menu instance currently shown and its type; both change only in the tween completion
    /// callback, so during a transition they still describe the outgoing menu.
    /// </summary>
    private GameObject activeMenu;
    private MenusList activeMenuEnum;
    /// <summary>
    /// Set when a transition starts and cleared when its tween completes; while it is true,
    /// navigation calls return without doing anything.
    /// </summary>
    private bool actionInProgress;

    // Logo position
    private RectTransform logoRectTransform;

    [Header("Animation Settings")]
    [SerializeField] private float transitionDuration = 0.5f;
    /// <summary>
    /// Horizontal distance menus slide: new menus start this far to one side and old ones leave by
    /// the same amount to the other side.
    /// </summary>
    [SerializeField] private float transitionXOffset = 1800f;
    [SerializeField] private LeanTweenType easeType = LeanTweenType.easeOutQuart;

    [Header("Logo Position Settings (Top-Centered)")]
    [SerializeField] private float logoLargeYOffset = -305f;
    [SerializeField] private float logoSmallYOffset = -51.5f;

    private void Awake()
    {
        // Registers this instance globally so other scripts, such as the starting menu and the
        // no-connection popup, can call navigation methods on it.
        Control.LocationPointer.menuController = this;

        if (logoImage != null)
        {
            logoRectTransform = logoImage.GetComponent<RectTransform>();
        }
    }

    private void Start()
    {
        // Reads the saved linear volume, defaulting to full volume 1.0 when none is stored, which
        // maps to 0 dB.
        float levelOfSound = PlayerPrefs.GetFloat("SoundLevel", 1.0f);

        if (_audioMixer != null)
        {
            _audioMixer.SetFloat("MasterVolume", LinearToDecibel(levelOfSound));
        }

        var startingPrefab = GetMenuPrefab(MenusList.Starting);
        if (startingPrefab != null)
        {
            activeMenu = Instantiate(startingPrefab, transform);
            activeMenuEnum = MenusList.Starting;
        }
        else
        {
            Debug.LogError("[MenuController] CRITICAL: Starting menu prefab not found in mappings! Cannot initialize main menu system.");
            // Without a starting menu there is nothing to navigate from, so the component disables
            // itself and skips logo and back-button setup.
            enabled = false;
            return;
        }

        // The starting menu uses the large logo position.
        MoveLogo(false);
        CheckBackButton();
    }

    public void ShowLicenseStatusPopup(Main.DBManager.AppLicenseStatus licenseStatus, int originalNumericLicenseStatus)
    {
        // The popup appears only while the starting menu is active and a popup prefab is assigned,
        // and only when the license is not Valid or an update is available.
        if ((licenseStatus != Main.DBManager.AppLicenseStatus.Valid ||
             Main.DBManager.CurrentVersionStatus == Main.DBManager.AppVersionStatus.UpdateAvailable) &&
             licensePopUp != null && activeMenuEnum == MenusList.Starting)
        {
            // Unity names instances by appending (Clone) to the prefab name, so this lookup finds
            // a popup created by an earlier call and prevents a second one.
            if (transform.Find(licensePopUp.name + "(Clone)") == null)
            {
                GameObject simpleViewInstance = Instantiate(licensePopUp, transform);
                LicensePopUp simpleViewController = simpleViewInstance.GetComponent<LicensePopUp>();
                if (simpleViewController != null)
                {
                    simpleViewController.Initialize(licenseStatus, Main.DBManager.CurrentVersionStatus);
                }
                else
                {
                    Debug.LogError("The 'licensePopUp' prefab is missing the required LicensePopUp.cs script!");
                }
            }
        }
    }

    private GameObject GetMenuPrefab(MenusList menuType)
    {
        // The first mapping with a matching type wins, so later duplicate entries for the same
        // menu type are ignored.
        var mapping = menuMappings.FirstOrDefault(m => m.menuType == menuType);
        if (mapping == null || mapping.menuPrefab == null)
        {
            Debug.LogError($"[MenuController] Prefab for menu type '{menuType}' not found in menuMappings or prefab is null.");
            return null;
        }
        return mapping.menuPrefab;
    }

    private void TransitionToMenu(MenusList targetMenu, bool isNavigatingBack, bool isCompletingInitializationSequence = false)
    {
        if (actionInProgress) return;

        GameObject targetPrefab = GetMenuPrefab(targetMenu);
        if (targetPrefab == null)
        {
            Debug.LogError($"[MenuController] Cannot transition: Prefab for {targetMenu} is missing.");
            actionInProgress = false;
            return;
        }

        actionInProgress = true;
        // Sets the back button from the target menu's mapping right away, so it appears or hides
        // as the slide begins rather than after it.
        UpdateBackButtonStateForTransitionStart(targetMenu);

        GameObject newMenuInstance = Instantiate(targetPrefab, transform);
        GameObject oldActiveMenu = activeMenu;

        RectTransform newMenuRectTransform = newMenuInstance.GetComponent<RectTransform>();
        RectTransform oldMenuRectTransform = oldActiveMenu != null ? oldActiveMenu.GetComponent<RectTransform>() : null;

        // Going forward with the default offset, the new menu enters from x = +1800 and the old
        // one leaves to x = -1800; going back reverses both signs, so the new menu comes in from
        // the left.
        float newMenuStartX = isNavigatingBack ? -transitionXOffset : transitionXOffset;
        float oldMenuEndX = isNavigatingBack ? transitionXOffset : -transitionXOffset;

        newMenuRectTransform.anchoredPosition = new Vector2(newMenuStartX, 0f);

        if (oldMenuRectTransform != null)
        {
            LeanTween.move(oldMenuRectTransform, new Vector2(oldMenuEndX, 0f), transitionDuration).setEase(easeType);
        }
        LeanTween.move(newMenuRectTransform, Vector2.zero, transitionDuration).setEase(easeType)
            .setOnComplete(() =>
            {
                // The old menu is destroyed only after the slide, so both stay visible while
                // moving; the active-menu state is updated and the lock released last.
                if (oldActiveMenu != null) Destroy(oldActiveMenu);
                activeMenu = newMenuInstance;
                activeMenuEnum = targetMenu;
                CheckBackButton();
                actionInProgress = false;
            });

        if (menuAudioSource != null && menuTransitionSound != null)
        {
            menuAudioSource.PlayOneShot(menuTransitionSound);
        }
    }

    public void ButtonNextMenu(MenusList nextMenu)
    {
        if (activeMenuEnum == nextMenu || actionInProgress)
        {
            return;
        }

        bool isCompletingInitialization = (activeMenuEnum == MenusList.InitializationMaster && nextMenu == MenusList.Main);

        // Starting and Login show the large logo; every other menu shows the small one.
        if (nextMenu == MenusList.Starting || nextMenu == MenusList.Login)
        {
            MoveLogo(false);
        }
        else
        {
            MoveLogo(true);
        }

        TransitionToMenu(nextMenu, false, isCompletingInitialization);
    }

    public void ButtonPrevousMenu(bool logOut = false)
    {
        if (actionInProgress) return;

        MenusList targetMenuForBack;
        if (logOut)
        {
            // Logs out only if a session exists, then returns to the starting menu regardless of
            // the mappings.
            if (Main.DBManager.loggedIn) Main.DBManager.LogOut();
            targetMenuForBack = MenusList.Starting;
        }
        else
        {
            var currentMapping = menuMappings.FirstOrDefault(m => m.menuType == activeMenuEnum);
            // Without logOut, the back target comes only from the current menu's mapping; a menu
            // whose customBackTarget is None cannot go back.
            if (currentMapping != null && currentMapping.customBackTarget != MenusList.None)
            {
                targetMenuForBack = currentMapping.customBackTarget;
            }
            else
            {
                Debug.LogWarning($"[MenuController] No custom back target defined for menu '{activeMenuEnum}'. Cannot go back.");
                return;
            }
        }

        // In offline mode some back targets are redirected: Patients goes to Starting here, and
        // TherapyPrograms goes to Main further down.
        if (targetMenuForBack == MenusList.Patients && Main.DBManager.IsOfflineModeActive)
        {
            targetMenuForBack = MenusList.Starting;
        }

        if (targetMenuForBack == MenusList.Starting || targetMenuForBack == MenusList.Login)
        {
            MoveLogo(false);
        }
        else
        {
            MoveLogo(true);
        }

        // This redirect runs after the logo choice; neither TherapyPrograms nor Main is Starting
        // or Login, so the small logo applies either way.
        if (targetMenuForBack == MenusList.TherapyPrograms && Main.DBManager.IsOfflineModeActive)
        {
            targetMenuForBack = MenusList.Main;
        }

        TransitionToMenu(targetMenuForBack, true, false);
    }

    private void UpdateBackButtonStateForTransitionStart(MenusList targetMenu)
    {
        if (backButton == null) return;
        var targetMapping = menuMappings.FirstOrDefault(m => m.menuType == targetMenu);
        backButton.SetActive(targetMapping != null && targetMapping.customBackTarget != MenusList.None);
    }

    private void CheckBackButton()
    {
        if (backButton == null) return;
        var currentMapping = menuMappings.FirstOrDefault(m => m.menuType == activeMenuEnum);
        backButton.SetActive(currentMapping != null && currentMapping.customBackTarget != MenusList.None);
    }

    private void MoveLogo(bool scaleDown)
    {
        if (logoRectTransform == null)
        {
            Debug.LogWarning("[MenuController] Logo RectTransform is not assigned or found. Cannot animate logo.");
            return;
        }

        // Stops any logo tween still running, so the new move and scale don't compete with one
        // started by an earlier navigation.
        LeanTween.cancel(logoRectTransform.gameObject, true);

        float duration = transitionDuration;
        LeanTweenType ease = easeType;

        // With the default offsets, small is y = -51.5 at scale 0.6 and large is y = -305 at scale
        // 1, both animated over the menu transition duration.
        if (scaleDown)
        {
            LeanTween.move(logoRectTransform, new Vector2(0.0f, logoSmallYOffset), duration).setEase(ease);
            LeanTween.scale(logoRectTransform.gameObject, new Vector2(0.6f, 0.6f), duration).setEase(ease);
        }
        else
        {
            LeanTween.move(logoRectTransform, new Vector2(0.0f, logoLargeYOffset), duration).setEase(ease);
            LeanTween.scale(logoRectTransform.gameObject, new Vector2(1.0f, 1.0f), duration).setEase(ease);
        }
    }

    public void EnableCamera(bool enable)
    {
        // Shows or hides the whole menu hierarchy together with its camera and audio listener.
        gameObject.SetActive(enable);
        if (menuCamera != null) menuCamera.SetActive(enable);
        mainMenuAudioListener.enabled = enable;
    }

    public void EnableSounds()
    {
        float levelOfSound = PlayerPrefs.GetFloat("SoundLevel", 1.0f);
        _audioMixer.SetFloat("MasterVolume", LinearToDecibel(levelOfSound));
    }

    public void DisableSounds()
    {
        // Zero is clamped in LinearToDecibel, so this sets -80 dB rather than negative infinity.
        _audioMixer.SetFloat("MasterVolume", LinearToDecibel(0.0f));
    }

    public void ButtonExit()
    {
        Application.Quit();
    }

    private float LinearToDecibel(float linear)
    {
        // Converts amplitude to decibels as 20·log10(x): 1.0 gives 0 dB, 0.5 gives about -6 dB,
        // and any value at or below 0.0001 is clamped and gives -80 dB.
        return Mathf.Log10(Mathf.Max(linear, 0.0001f)) * 20;
    }
}

/// <summary>
/// Inspector entry linking a menu type to its prefab and to the menu its back button leads to; None
/// disables going back from that menu.
/// </summary>
[Serializable]
public class MenuMapping
{
    public MenusList menuType;
    public GameObject menuPrefab;
    [Tooltip("The menu that the Back button should lead to from this menu.")]
    public MenusList customBackTarget = MenusList.None;
}
