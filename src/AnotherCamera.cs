/*
 * Keeps its object switched off except for a short window after each Draw call.
 */
using UnityEngine;

public class AnotherCamera : MonoBehaviour
{
    public static AnotherCamera Instance;

    private int updateCount;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if(updateCount > 0)
            updateCount --;
        else
            gameObject.SetActive(false);
    }

    public void Draw()
    {
        gameObject.SetActive(true);
        // The first Update lowers the count to 0, and the next one deactivates the object.
        updateCount = 1;
    }
}
