/*
 * Closes the parent object, either by destroying it or by deactivating it.
 */
using UnityEngine;

public class SettingUnfocus : MonoBehaviour
{
    public void CallUnfocus()
    {
        Destroy(transform.parent.gameObject);
    }

    public void CallUnfocusDisable()
    {
        transform.parent.gameObject.SetActive(false);
    }
}
