using UnityEngine;

public class CloseTimeout : MonoBehaviour
{
    public float Timeout = 5f;
    /// <summary>
    /// Hides this object Timeout seconds later. A new call replaces the pending deactivation.
    /// </summary>
    public void StartTimeout()
    {
        CancelInvoke("Deactivate");
        Invoke("Deactivate", Timeout);
    }

    void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
