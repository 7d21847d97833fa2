/*
 * Animates one coin per fixed step. With increase set, the coin flies toward coinsPos at speed
 * units per step; on arrival it spawns audioCoin, adds one point through buttonController and
 * destroys itself. Otherwise it drifts right and shrinks by 0.05 per step until its scale reaches
 * zero.
 */
using UnityEngine;

public class CoinMoveScript : MonoBehaviour
{
    public Transform coinsPos;
    public ButtonController buttonController;
    public GameObject audioCoin;
    public float speed = 3f;
    public bool increase = true;
    
    private void FixedUpdate()
    {
        if (increase)
        {
            transform.position =
                Vector3.MoveTowards(transform.position, coinsPos.position, speed);

            // MoveTowards lands on the target once it is within speed, so this equality check ends
            // the flight.
            if (transform.position == coinsPos.position)
            {
                Instantiate(audioCoin, new Vector3(0, 0, 0), Quaternion.identity);
                buttonController.scoreController(1);
                Destroy(gameObject);
            }
        }
        else
        {
            transform.Translate(0.08f, 0, 0);
            if (transform.localScale.x <= 0)
            {
                Destroy(gameObject);
            }
            else
            {
                transform.localScale =
                    new Vector3(transform.localScale.x - 0.05f, transform.localScale.y - 0.05f, transform.localScale.z);
            }
        }
    }
}
