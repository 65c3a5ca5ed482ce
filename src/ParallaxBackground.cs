/*
 * Scrolls each background's texture in proportion to the camera's x position, with a separate
 * factor for each layer. speedModifiers must have at least as many entries as backgrounds.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    public MeshRenderer[] backgrounds;

    [SerializeField]
    private float[] speedModifiers;


    private float camSpeed;

    private Camera cam;
    // Start is called before the first frame update
    void Start()
    {
        cam = Camera.main;
        camSpeed = cam.GetComponent<Follower>().moveRightSpeed;
    }

    void FixedUpdate()
    {
        
        for (int i = 0; i < backgrounds.Length; i++)
        {
            var textureOffset = backgrounds[i].material.mainTextureOffset;
            // The offset is set outright, not accumulated, so it depends only on where the camera
            // is.
            textureOffset.x = -cam.transform.position.x * Time.fixedDeltaTime * speedModifiers[i];
            backgrounds[i].material.mainTextureOffset = textureOffset;
        }

    }
}
