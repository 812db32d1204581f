using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the root canvas and keeps the history of pages. One page is open at a time, made anew from
/// its prefab each time; popups open over it and close from the top.
/// </summary>
public class ViewRoot : MonoBehaviour
{
    public static ViewRoot Main;

    /// <summary>
    /// Set while the loading screen instantiates every prefab once; views and level parts skip their
    /// setup then.
    /// </summary>
    public static bool Preread;

    public static readonly Vector2 GameResolution = new Vector2(1080, 1920);
    public const float WorldScale = 100;

    List<string> history = new List<string>();
    View page;
    List<View> popups = new List<View>();

    public View CurrentView
    {
        get { return popups.Count > 0 ? popups[popups.Count - 1] : page; }
    }

    void Awake()
    {
        Main = this;
        PrefabManager.Init();
        // The saved sound switch sets the global volume from the start.
        AudioListener.volume = SoundManager.SoundValue;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CurrentView != null)
        {
            CurrentView.OnCurrentViewESC();
        }
    }

    public void IntoView(string info)
    {
        history.Add(info);
        Open(info);
    }

    /// <summary>
    /// Goes back to the latest page of that kind in the history.
    /// </summary>
    public void ReturnTo(string info)
    {
        int i = history.LastIndexOf(info);
        history.RemoveRange(i + 1, history.Count - i - 1);
        Open(info);
    }

    /// <summary>
    /// Goes n pages back; the first page has nothing to go back to.
    /// </summary>
    public void ReturnLastView(int n)
    {
        if (history.Count <= n)
        {
            return;
        }
        history.RemoveRange(history.Count - n, n);
        Open(history[history.Count - 1]);
    }

    void Open(string info)
    {
        foreach (var v in popups)
        {
            Destroy(v.gameObject);
        }
        popups.Clear();
        if (page != null)
        {
            Destroy(page.gameObject);
        }
        page = New(info);
    }

    public View OpenPopup(string info)
    {
        var v = New(info);
        popups.Add(v);
        return v;
    }

    View New(string info)
    {
        var go = PrefabManager.New(info);
        go.transform.SetParent(transform, false);
        return go.GetComponent<View>();
    }

    public void RemoveCurrentView()
    {
        if (popups.Count > 0)
        {
            Destroy(popups[popups.Count - 1].gameObject);
            popups.RemoveAt(popups.Count - 1);
        }
    }
}
