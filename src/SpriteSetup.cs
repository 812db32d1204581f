using UnityEngine;

/// <summary>
/// The RM prefab's setup: instantiating RM fills the sprite table from its SpriteManager's lists.
/// </summary>
public class SpriteSetup : MonoBehaviour
{
    void Awake()
    {
        GetComponent<SpriteManager>().Init();
    }
}
