using UnityEngine;

public class TutoClimb : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {

        if (Input.GetButton("Jump") || Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            gameObject.SetActive(false);

        }

    }

}
