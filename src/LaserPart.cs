/// <summary>
/// Holds one laser segment's fade group, its image rect and the length LaserTip assigns to it.
/// </summary>
public class LaserPart : UnityEngine.MonoBehaviour
{

	public UnityEngine.CanvasGroup partCG;

	public UnityEngine.RectTransform partImage;

	public float maxLength;
}
