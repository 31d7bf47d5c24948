/*
 * Shows a currency amount on a label. OnChangedCurrency sets the target and shows it at once,
 * while CountCoroutine, when a caller starts it, steps the shown count toward the target.
 */
using UnityEngine;
using System.Collections;

public class UICurrencyWidget : MonoBehaviour {
	public UILabel labelCurrency;
	private long countCurrency = 0L;
	private long countingCurrency = 0L;
	
	// Use this for initialization
	void Start () {
		this.labelCurrency.text = GHelper.TryStringFormat("{0}", countCurrency);
	}
	
	public IEnumerator CountCoroutine() {
		while(true) {
			long gapCount = countCurrency - countingCurrency;
			if(0 == gapCount) {
				yield return null;
			}
			else {
				// Each step moves a quarter of the gap, rounded away from zero so it never stalls.
				// A gap of 10 adds 3, a gap of 1 adds 1, and a gap of -1 subtracts 1.
				countingCurrency += (0 < gapCount) ? Mathf.CeilToInt(0.25f * gapCount) : Mathf.FloorToInt(0.25f * gapCount);
				this.labelCurrency.text = GHelper.TryStringFormat("{0}", countingCurrency);
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
	
	public void OnChangedCurrency(long thatCurrency) {			
		countCurrency = thatCurrency;
		this.labelCurrency.text = GHelper.TryStringFormat("{0}", countCurrency);
	}
}
