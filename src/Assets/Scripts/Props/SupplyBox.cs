/*
 * Holds a Ready entry point that takes a supply box ID and does nothing with it.
 */
using UnityEngine;

public class SupplyBox : MonoBehaviour
{
	public void Ready(int supplyBoxID) {}
}
