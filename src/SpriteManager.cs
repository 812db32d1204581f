/*
 * Maps path keys to sprites in a static dictionary shared by all instances. Init fills it from the
 * parallel keys and sprites arrays. Load instantiates the RM prefab when a key is missing, then
 * reads the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour
{
    public static SpriteManager Instance;
    private static Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

    public const string FileName = "SpriteList";
    public const string Filter = "jpg|png";

    public Sprite[] sprites;
    public string[] keys;

    private static bool isInit = false;

    private void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        for(int i = 0; i < sprites.Length; i++)
        {
            // keys needs at least sprites.Length entries, and a repeated key keeps the later
            // sprite.
            Sprites[keys[i]] = sprites[i];
        }
    }

    public static Sprite Load(string path)
    {
        if(!Sprites.ContainsKey(path))
            PrefabManager.New("RM");

        return Sprites[path];
    }
}
