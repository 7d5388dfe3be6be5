/*
 * Moves a particle trail to follow the first touch: when the touch begins it places the trail and
 * plays a one-shot touch effect, while dragging it eases the trail toward the finger, and on
 * release it stops emission. Screen positions go to world space through the camera on this
 * GameObject, then into that camera's local space with depth fixed at 2.
 */
using UnityEngine;

public class TouchBehaviour : MonoBehaviour
{
    public ParticleSystem TouchTrail;
    private Camera touchEffectCamera;

    void Start()
    {
        touchEffectCamera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Began:
                    Vector3 touchPosition = touchEffectCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                    touchPosition = touchEffectCamera.transform.InverseTransformPoint(touchPosition);
                    touchPosition.z = 2f;
                    TouchTrail.transform.localPosition = touchPosition;
					ParticleManager.Instance.PlayParticle(TouchTrail.transform.position, "VFX_Touch");
                    break;
                case TouchPhase.Moved:
                    Vector3 end = touchEffectCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                    end = touchEffectCamera.transform.InverseTransformPoint(end);
                    end.z = 2f;
                    Vector3 start = TouchTrail.transform.localPosition;
                    // The velocity is rebuilt every frame from the gap times 30 rather than kept
                    // between frames, so SmoothDamp with a 10 s smooth time moves the trail only a
                    // step per frame.
                    Vector3 velocity = (end - start) * 30f;
                    TouchTrail.transform.localPosition = Vector3.SmoothDamp(start, end, ref velocity, 10f, 200f, Time.smoothDeltaTime);
                    if (!TouchTrail.isPlaying)
                    {
                        TouchTrail.Play();
                    }
                    break;
                case TouchPhase.Ended:
                    TouchTrail.Stop();
                    break;
            }
        }
    }
}
