/*
 * Marks a scene transform that panels can move to, tagged with a PanelPosition set in the
 * Inspector.
 */
using UnityEngine;

public class AnchorPanel : MonoBehaviour
{
    [SerializeField] private PanelPosition position;


    public PanelPosition GetPosition () { return position; }
}
