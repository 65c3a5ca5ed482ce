/*
 * Drives the Animator from raw input: a "movement" float from the horizontal axis, a "jump"
 * trigger on a button press, and a flip of the character's facing.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    public Transform character;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var movement = Input.GetAxisRaw("Horizontal");


        GetComponent<Animator>().SetFloat("movement", Mathf.Abs(movement));

        if (Input.GetButtonDown("Jump"))
        {
            GetComponent<Animator>().SetTrigger("jump");
        }

        SwapLookDirection(movement);
    }


    /// <summary>
    /// Facing flips by negating the x scale, and only when the input direction and the current sign
    /// disagree. With zero input, the last facing is kept.
    /// </summary>
    void SwapLookDirection(float movement)
    {
        Vector3 newScale = character.localScale;
        if (movement < 0)
        {
            if (character.localScale.x > 0)
            {
                newScale.x = -newScale.x;
                character.localScale = newScale;
            }
        }

        if (movement > 0)
        {
            if (character.localScale.x < 0)
            {
                newScale.x = -newScale.x;
                character.localScale = newScale;
            }
        }

    }


}
