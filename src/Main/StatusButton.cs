/*
 * Toggles a status card created as a child of this button. The first click creates it, scales it
 * from zero to 1.5 and moves it up to local y 130; the next click shrinks it to zero, moves it
 * back to 0 and destroys it. Both animations last 0.5 s of unscaled time, and the button is
 * disabled for that time so a toggle cannot begin partway through an animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Main
{
    public class StatusButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject statusCard;
        private GameObject _statusInstance;
        /// <summary>
        /// Flipped at the start of each toggle, so it holds the state being animated toward.
        /// </summary>
        private bool _statusOpen = false;

        public void OpenStatusCard()
        {
            StartCoroutine("StatusCard");

        }

        // controls behaviour of statusCard Object
        private IEnumerator StatusCard()
        {
            if (_statusOpen)
            {
                _statusOpen = false;
                _statusInstance.transform.LeanScale(new Vector3(0, 0, 0), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                _statusInstance.transform.LeanMoveLocalY(0, 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                GetComponent<UnityEngine.UI.Button>().interactable = false;
                yield return new WaitForSecondsRealtime(0.5f);
                Destroy(_statusInstance);
                GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            else
            {
                _statusOpen = true;
                _statusInstance = Instantiate(statusCard, transform);
                // Every new instance starts at the button's centre, so the move to y 130 always
                // begins from the same point.
                _statusInstance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero; // Many problems with similar instances overlaping eachother
                _statusInstance.transform.localScale = new Vector3(0, 0, 0);
                _statusInstance.transform.LeanScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                _statusInstance.transform.LeanMoveLocalY(130f, 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                GetComponent<UnityEngine.UI.Button>().interactable = false;
                yield return new WaitForSecondsRealtime(0.5f);
                GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        }
    }
}
