using UnityEngine;

public class CloseTimeout : MonoBehaviour
{
    public float Timeout = 5f;
    /// <summary>
    /// Hides this object Timeout seconds later. Each call schedules its own deactivation.
    /// </summary>
    public void StartTimeout()
    {
        Invoke("Deactivate", Timeout);
    }

    void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
