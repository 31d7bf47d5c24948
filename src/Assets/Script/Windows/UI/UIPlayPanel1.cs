/*
 * Holds references to the play screen's widgets, input triggers and pause button, with no
 * behaviour of its own.
 */
using UnityEngine;

public class UIPlayPanel1 : MonoBehaviour 
{
	public UIZombieUIs zombieUIs;
	public UIReloadBar reloadBar;
    public UIEventTrigger triggerSwap;
    public UIEventTrigger triggerSwap2;
	public UIEventTrigger triggerLeft;
	public UIEventTrigger triggerRight;
	public UIEventTrigger triggerKick;
	public UIEventTrigger triggerReload;
	public UIEventTrigger triggerFire;
    public UIBtnGrenade grenadeElement;
	public UIButton btnPause;
}
