/*
 * Base for screens: enabling calls ShowScreen and disabling calls HideScreen, and both do nothing
 * unless a subclass overrides them.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        ShowScreen();
    }

    protected virtual void OnDisable()
    {
        HideScreen();
    }

    protected virtual void ShowScreen()
    {

    }

    protected virtual void HideScreen()
    {

    }
}
