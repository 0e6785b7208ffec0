/*
 * Pools death icons, one more than the AI count, and places them where characters die.
 * SetDeathIcon takes the first inactive icon, moves it and restarts its DeathIconAnim from the
 * beginning; with none left it does nothing. ResetIcons returns every active icon to the inactive
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathIconPool : MonoBehaviour
{
    private static DeathIconPool _instance;

    public static DeathIconPool Instance { get => _instance; }

    public GameObject DeathIcon;

    private List<GameObject> _deActiveIcons = new List<GameObject>();
    private List<GameObject> _activeIcons = new List<GameObject>();

    private Vector2 initScale = new Vector2(0.75f, 0.75f);

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        CreateDeathIcons();
    }

    private void CreateDeathIcons()
    {
        for(int i = 0; i < Values.Instance.AiCount + 1; i++)
        {
            CreateIcon();
        }
    }

    public void SetDeathIcon(Vector3 pos)
    {
        if(_deActiveIcons.Count > 0)
        {
            GameObject icon = _deActiveIcons[0];

            icon.transform.localPosition = pos;
            icon.SetActive(true);
            icon.GetComponent<Animator>().Play("DeathIconAnim", -1, 0);

            _deActiveIcons.Remove(icon);
            _activeIcons.Add(icon);
        }
    }

    public void ResetIcons()
    {
        if(_activeIcons.Count > 0)
        {
            // The count is read once and index 0 is always used, since each pass removes the first
            // active icon.
            for(int i = 0, l = _activeIcons.Count; i < l; i++)
            {
                // An icon whose scale no longer equals 0.75 is destroyed and replaced by a fresh
                // inactive one, so the pool keeps its size.
                if (((Vector2)_activeIcons[0].transform.localScale != initScale))
                {
                    GameObject sc = _activeIcons[0];
                    _activeIcons.RemoveAt(0);
                    DestroyImmediate(sc);
                    CreateIcon();
                }
                else
                {
                    _activeIcons[0].SetActive(false);
                    _activeIcons[0].transform.localPosition = Vector3.zero;
                    _deActiveIcons.Add(_activeIcons[0]);
                    _activeIcons.RemoveAt(0);
                }
            }
        }
    }

    private void CreateIcon()
    {
        GameObject icon = Instantiate(DeathIcon, transform.localPosition, Quaternion.identity, transform);
        icon.SetActive(false);
        _deActiveIcons.Add(icon);
    }
}
