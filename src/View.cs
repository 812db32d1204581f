using UnityEngine;

/// <summary>
/// A page or popup under ViewRoot. While ViewRoot.Preread is set the component removes itself, so the
/// loading screen's copy does no setup.
/// </summary>
public class View : MonoBehaviour
{
    protected void Awake()
    {
        if (ViewRoot.Preread)
        {
            Destroy(this);
            return;
        }
        Register();
    }

    protected void Start()
    {
    }

    protected void Update()
    {
    }

    protected void OnDestroy()
    {
        Unregister();
    }

    protected virtual void Register()
    {
    }

    protected virtual void Unregister()
    {
    }

    public virtual void Refresh()
    {
    }

    public virtual void OnCurrentViewESC()
    {
        ReturnLastView();
    }

    public void ReturnLastView()
    {
        ViewRoot.Main.ReturnLastView(1);
    }
}

public class View<T> : View where T : View<T>
{
    public static T Current;

    /// <summary>
    /// The prefab that shows this view is named after its class.
    /// </summary>
    public static string Info
    {
        get { return typeof(T).Name; }
    }

    /// <summary>
    /// The open popup of this kind, or a new one over the current page.
    /// </summary>
    public static T GetInstance()
    {
        if (Current != null)
        {
            return Current;
        }
        return (T)ViewRoot.Main.OpenPopup(Info);
    }

    protected override void Register()
    {
        Current = (T)this;
    }

    protected override void Unregister()
    {
        if (Current == this)
        {
            Current = null;
        }
    }
}
