using UnityEngine;

public class ComponentUVScrolling : MonoBehaviour
{
    [SerializeField]private float xSpeed;
    [SerializeField]private float ySpeed;
    private Renderer ren;
    // Start is called before the first frame update
    void Start(){
        ren = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        float xOffset = ren.material.mainTextureOffset.x;
        float yOffset = ren.material.mainTextureOffset.y;
        // A zero speed keeps that axis at its current offset; otherwise the offset is absolute
        // from Time.time, e.g. speed 0.5 at 4 s gives 2.
        if(xSpeed != 0)
            xOffset = Time.time * xSpeed;
        if(ySpeed != 0)
            yOffset = Time.time * ySpeed;
        ren.material.mainTextureOffset = new Vector2(xOffset,yOffset);
    }
}
