using UnityEngine;

public class Follower : MonoBehaviour
{
    public GameObject PoorGuy;
    public GameObject RichGuy;
    PlayerControl RichGuyControl;
    PlayerControl PoorGuyControl;
    Transform RichGuyTransform;
    Transform PoorGuyTransform;

    public float moveRightSpeed;
    
    public float smoothCam = 2f;   //determines the amount of lag (smoothness)

    // Start is called before the first frame update
    void Start()
    {
        RichGuyControl = RichGuy.GetComponent<PlayerControl>();
        PoorGuyControl = PoorGuy.GetComponent<PlayerControl>();
        RichGuyTransform = RichGuy.GetComponent<Transform>();
        PoorGuyTransform = PoorGuy.GetComponent<Transform>();
        PositionCamera();
    }

    void PositionCamera()
    {
        // where we are currently looking at in the scene
        Vector3 cameraTargetPos = transform.position;

        // middle of them
        Vector3 newCameraPos;

        // try to keep in the middle
        float amountOfPlayers = 0f;
        float proposedX = 0f;

        // Finished players drop out of the average, so the camera follows whoever is still
        // running.
        if(!RichGuyControl.finished)
        {
            amountOfPlayers++;
            proposedX += RichGuyTransform.position.x;
        }

        if (!PoorGuyControl.finished)
        {
            amountOfPlayers++;
            proposedX += PoorGuyTransform.position.x;
        }

        if (amountOfPlayers > 0)
        {
            // The target is the larger of the current x plus moveRightSpeed·dt and the players'
            // mean x, so the camera keeps advancing right even if both players lag. With both
            // players finished, x stays put.
            cameraTargetPos.x = Mathf.Max(cameraTargetPos.x + moveRightSpeed * Time.deltaTime, proposedX / amountOfPlayers);
        }

        // The lerp factor is dt·smoothCam: at dt 0.016 and smoothCam 2, about 3% of the gap is
        // closed per frame, so the camera eases toward the target.
        newCameraPos = Vector3.Lerp(transform.position, cameraTargetPos, Time.deltaTime * smoothCam);

        transform.position = newCameraPos; //sets the cameras position to the lerp
    }

    private void LateUpdate()
    {
        PositionCamera();
    }

}
