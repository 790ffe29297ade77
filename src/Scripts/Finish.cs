/*
 * Passes each Player- or Enemy-tagged collider that enters the finish trigger to
 * GameManager.PlayerArrived.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag=="Player")
        {
            GameManager.instance.PlayerArrived(other.gameObject);
        }
        else if (other.tag == "Enemy")
        {
            GameManager.instance.PlayerArrived(other.gameObject);
        }
    }

}
