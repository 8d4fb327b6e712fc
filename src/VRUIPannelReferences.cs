/*
 * Holds public references to a panel's four corner and four bar transforms, its canvas
 * RectTransform, and its background and mask images.
 */
using UnityEngine;
using UnityEngine.UI;
using NorviMex.Tools.UI;

public class VRUIPannelReferences : MonoBehaviour
{
	public Transform cornerLU;
	public Transform cornerRU;
	public Transform cornerLD;
	public Transform cornerRD;

	public Transform barL;
	public Transform barR;
	public Transform barU;
	public Transform barD;

	public RectTransform canvas;
	public Image background;
	public Image mask;
}
