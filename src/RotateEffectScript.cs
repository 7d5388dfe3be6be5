using UnityEngine;

public class RotateEffectScript : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Turns 5 degrees per second about z, whatever the frame rate.
		var currentEuler = this.transform.eulerAngles + new Vector3(0,0,5) * Time.deltaTime;
		this.transform.eulerAngles = currentEuler;
	}
}
