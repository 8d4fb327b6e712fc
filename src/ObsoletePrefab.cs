/*
 * Stores, also in edit mode, candidate replacement GameObjects and a flag for showing a message.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ObsoletePrefab : MonoBehaviour
{

	[SerializeField]
	protected List<GameObject> _potentialReplacements;
	[SerializeField]
	protected bool _showMessage = true;
}
