using UnityEngine;

public class RotateEffectScript : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Turns 5 degrees per second about z, whatever the frame rate.
		this.transform.eulerAngles = this.transform.eulerAngles + new Vector3(0,0,5) * Time.deltaTime;
	}
}
